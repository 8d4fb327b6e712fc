/*
 * Binds a Slider to a float setting stored in UIPlayerPrefs under the Parametter's parametterID,
 * with sliderValue as the default. The value is mirrored, rounded to one decimal, into an optional
 * Text and an optional InputField. UpdateSlider lets typed text drive the slider: spaces are
 * stripped and commas read as decimal points before parsing. savedValue keeps the last saved value
 * for SoftResetValue, while ResetValue returns to the default.
 */
using NorviMex.Tools.Core;
using UnityEngine.UI;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class UISliderBehaviour : UIParametterBehaviour
    {
        public Slider slider;

        public Text number;

        public InputField numberInputField;

        public float savedValue;

        public override void UpdateValue()
        {
            // Unlike LoadValue, GetFloat gets no default here, so a missing key compares against
            // whatever UIPlayerPrefs returns without one.
            if (UIPlayerPrefs.GetFloat(parametter.parametterID) != slider.value)
            {
                UIMainMenuManager.changed = true;
            }
            UIPlayerPrefs.SetFloat(parametter.parametterID, slider.value);
            if (number != null)
            {
                // Rounded to one decimal for display only: 0.46 shows as 0.5, while the stored
                // value keeps full precision. ToString uses the current culture, so a comma
                // separator is possible, and UpdateSlider accepts that back.
                number.text = (Mathf.Round(slider.value * 10f) / 10f).ToString();
            }
            if (numberInputField != null)
            {
                // Without notify, so this update does not fire the field's own change events.
                numberInputField.SetTextWithoutNotify((Mathf.Round(slider.value * 10f) / 10f).ToString());
            }
        }

        public override void LoadValue()
        {
            slider.value = UIPlayerPrefs.GetFloat(parametter.parametterID, parametter.sliderValue);
            if (number != null)
            {
                number.text = (Mathf.Round(slider.value * 10f) / 10f).ToString();
            }
            if (numberInputField != null)
            {
                numberInputField.SetTextWithoutNotify((Mathf.Round(slider.value * 10f) / 10f).ToString());
            }
        }

        public override void SaveValue()
        {
            savedValue = slider.value;
            UIPlayerPrefs.SetFloat(parametter.parametterID, savedValue);
        }

        public override void SoftResetValue()
        {
            UIPlayerPrefs.SetFloat(parametter.parametterID, savedValue);
            if (number != null)
            {
                number.text = (Mathf.Round(slider.value * 10f) / 10f).ToString();
            }
            if (numberInputField != null)
            {
                numberInputField.SetTextWithoutNotify((Mathf.Round(slider.value * 10f) / 10f).ToString());
            }
            // LoadValue then puts the restored value on the slider and refreshes both labels from
            // it.
            LoadValue();
        }

        public override void ResetValue()
        {
            UIPlayerPrefs.SetFloat(parametter.parametterID, parametter.sliderValue);
            if (number != null)
            {
                number.text = (Mathf.Round(slider.value * 10f) / 10f).ToString();
            }
            if (numberInputField != null)
            {
                numberInputField.SetTextWithoutNotify((Mathf.Round(slider.value * 10f) / 10f).ToString());
            }
            LoadValue();
        }

        public void UpdateSlider(string value)
        {
            // For example, "1 234,5" becomes "1234.5" and parses to 1234.5 under the invariant
            // culture.
            value = value.Replace(" ", "");
            value = value.Replace(',', '.');
            float newValue;
            if(float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out newValue))
            {
                // Sets the value without firing the slider's events; the slider clamps it to its
                // range. UpdateValue then stores and displays it.
                slider.SetValueWithoutNotify(newValue);
                UpdateValue();
            }
            else
            {
                // Text that cannot be parsed leaves the slider and the stored value untouched.
                Debug.LogError("Failed to parse value into float : " + value);
            }
        }
    }
}
