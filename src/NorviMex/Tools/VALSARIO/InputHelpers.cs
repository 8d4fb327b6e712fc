/*
 * Maps a button to the XR common usage for it and reads that usage's bool value from a wrapped
 * device; the return value tells whether the device could give a value at all.
 */
using System;
using UnityEngine.XR;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Reads the controllers' buttons.
    /// </summary>
    public static class InputHelpers
    {
        /// <summary>
        /// None has no usage, so asking for it throws in GetUsage.
        /// </summary>
        public enum Button
        {
            None = 0,
            MenuButton,
            TriggerPressed,
            GripPressed,
            PrimaryButton,
            SecondaryButton,
            Primary2DAxisClick,
            Secondary2DAxisClick,
        }

        /// <summary>
        /// Tells if the button is pressed on the device. Returns false when the device can't tell.
        /// </summary>
        public static bool IsPressed(InputDeviceWrapper device, Button button, out bool isPressed, float pressThreshold = -1f)
        {
            // Set first, so callers see "not pressed" whenever false is returned.
            isPressed = false;
            if (!device.isValid)
            {
                return false;
            }
            // The device decides, through the bool usage, whether the button counts as pressed.
            return device.TryGetFeatureValue(GetUsage(button), out isPressed);
        }

        private static InputFeatureUsage<bool> GetUsage(Button button)
        {
            switch (button)
            {
                case Button.MenuButton: return CommonUsages.menuButton;
                case Button.TriggerPressed: return CommonUsages.triggerButton;
                case Button.GripPressed: return CommonUsages.gripButton;
                case Button.PrimaryButton: return CommonUsages.primaryButton;
                case Button.SecondaryButton: return CommonUsages.secondaryButton;
                case Button.Primary2DAxisClick: return CommonUsages.primary2DAxisClick;
                case Button.Secondary2DAxisClick: return CommonUsages.secondary2DAxisClick;
                // Reached by None or any value outside the enum; IsPressed throws only for a valid
                // device, since an invalid one returns before the lookup.
                default: throw new ArgumentException("No usage for button " + button, nameof(button));
            }
        }
    }
}
