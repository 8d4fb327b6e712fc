/*
 * Binds a Dropdown to an integer setting stored in UIPlayerPrefs under the Parametter's
 * parametterID, with dropdownValue as the default. While enabled, it relabels the options from the
 * Parametter's LanguageCode list whenever LanguageManager reports a language change. savedValue
 * holds the last saved choice for SoftResetValue, while ResetValue returns to the default.
 */
using NorviMex.Tools.Core;
using NorviMex.Tools.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    public class UIDropdownBehaviour : UIParametterBehaviour
    {
        public Dropdown dropdown;

        public int savedValue;

        private void OnEnable()
        {
            LanguageManager.LanguageChanged += UpdateContentStrings;
            // Called once directly so the labels are current even if the language changed while
            // this component was disabled.
            UpdateContentStrings();
        }
        private void OnDisable()
        {
            LanguageManager.LanguageChanged -= UpdateContentStrings;
        }

        public void UpdateContentStrings()
        {
            for (int i = 0; i < parametter.dropdownOptions.Count; i++)
            {
                dropdown.options[i].text = parametter.dropdownOptions[i];
            }
            // Refreshes the caption so it shows the relabelled text of the selected option, then
            // closes any open list.
            dropdown.RefreshShownValue();
            dropdown.Hide();
        }

        public override void UpdateValue()
        {
            // Sets UIMainMenuManager.changed only when the stored value differs from the
            // selection, then stores the selection either way.
            if (UIPlayerPrefs.GetInt(parametter.parametterID, parametter.dropdownValue) != dropdown.value)
            {
                UIMainMenuManager.changed = true;
            }
            UIPlayerPrefs.SetInt(parametter.parametterID, dropdown.value);
        }

        public override void LoadValue()
        {
            dropdown.value = UIPlayerPrefs.GetInt(parametter.parametterID, parametter.dropdownValue);
        }

        public override void SaveValue()
        {
            savedValue = dropdown.value;
            UIPlayerPrefs.SetInt(parametter.parametterID, savedValue);
        }

        /// <summary>
        /// Writes savedValue back to storage and reloads it into the Dropdown.
        /// </summary>
        public override void SoftResetValue()
        {
            UIPlayerPrefs.SetInt(parametter.parametterID, savedValue);
            LoadValue();
        }

        public override void ResetValue()
        {
            UIPlayerPrefs.SetInt(parametter.parametterID, parametter.dropdownValue);
            LoadValue();
        }
    }
}
