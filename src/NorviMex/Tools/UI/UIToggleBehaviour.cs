/*
 * Binds a Toggle to a bool setting stored in UIPlayerPrefs under parametterID, with toggleValue as
 * the default. UpdateValue sets UIMainMenuManager.changed when the toggle differs from the stored
 * value. SaveValue snapshots the toggle into savedValue for SoftResetValue, and ResetValue
 * restores the default.
 */
using NorviMex.Tools.Core;
using UnityEngine.UI;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class UIToggleBehaviour : UIParametterBehaviour
    {
        public Toggle toggle;

        public bool savedValue;

        public override void UpdateValue()
        {
            // Read without a default, unlike LoadValue.
            if (UIPlayerPrefs.GetBool(parametter.parametterID) != toggle.isOn)
            {
                UIMainMenuManager.changed = true;
            }
            UIPlayerPrefs.SetBool(parametter.parametterID, toggle.isOn);
        }

        public override void LoadValue()
        {
            toggle.isOn = UIPlayerPrefs.GetBool(parametter.parametterID, parametter.toggleValue);
        }

        public override void SaveValue()
        {
            savedValue = toggle.isOn;
            UIPlayerPrefs.SetBool(parametter.parametterID, savedValue);
        }

        public override void SoftResetValue()
        {
            UIPlayerPrefs.SetBool(parametter.parametterID, savedValue);
            LoadValue();
        }

        public override void ResetValue()
        {
            UIPlayerPrefs.SetBool(parametter.parametterID, parametter.toggleValue);
            LoadValue();
        }
    }
}
