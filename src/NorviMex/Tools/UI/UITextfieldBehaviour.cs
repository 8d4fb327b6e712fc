/*
 * Binds an InputField to a string setting. Ordinary fields store their text in UIPlayerPrefs under
 * parametterID, with textValue as the default. Password fields never write to UIPlayerPrefs.
 * Instead they pass the text and acceptedPasswords to CYDATO.Instance.EnteredPassword and keep the
 * last saved text only in savedValue.
 */
using NorviMex.Tools.Core;
using UnityEngine.UI;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class UITextfieldBehaviour : UIParametterBehaviour
    {
        public InputField field;

        public string savedValue;

        public override void UpdateValue()
        {
            if (parametter.textIsPassword)
            {
                CYDATO.Instance.EnteredPassword(parametter.parametterID, field.text, parametter.acceptedPasswords);
            }
            else
            {
                if (UIPlayerPrefs.GetString(parametter.parametterID) != field.text)
                {
                    UIMainMenuManager.changed = true;
                }
                UIPlayerPrefs.SetString(parametter.parametterID, field.text);
            }
        }

        public override void LoadValue()
        {
            if (parametter.textIsPassword)
            {
                // Password fields restore from savedValue in memory and submit it again through
                // EnteredPassword.
                field.text = savedValue;
                CYDATO.Instance.EnteredPassword(parametter.parametterID, field.text, parametter.acceptedPasswords);
            }
            else
            {
                field.text = UIPlayerPrefs.GetString(parametter.parametterID, parametter.textValue);
            }
        }

        public override void SaveValue()
        {
            savedValue = field.text;
            if (!parametter.textIsPassword)
            {
                UIPlayerPrefs.SetString(parametter.parametterID, savedValue);
            }
        }

        public override void SoftResetValue()
        {
            if (!parametter.textIsPassword)
            {
                UIPlayerPrefs.SetString(parametter.parametterID, savedValue);
            }
            // For password fields only the reload runs, which re-submits savedValue.
            LoadValue();
        }

        public override void ResetValue()
        {
            if (!parametter.textIsPassword)
            {
                UIPlayerPrefs.SetString(parametter.parametterID, parametter.textValue);
            }
            // For password fields this restores savedValue, not textValue.
            LoadValue();
        }
    }
}
