using UnityEngine.XR;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// The controllers of an SDK setup: the kinds of controller, hands and buttons, and which controller is in use.
    /// </summary>
    public class SDK_BaseController
    {
        public enum ControllerHand
        {
            None,
            Left,
            Right
        }

        public enum ControllerType
        {
            Undefined,
            Custom,
            OculusTouch,
            ViveWand,
            WindowsMR,
            Pico
        }

        public enum ButtonTypes
        {
            Trigger,
            Grip,
            TouchpadJoystick,
            Menu,
            A,
            B
        }

        /// <summary>
        /// The kind of the controller (of either hand when none is given), told by the device's name.
        /// </summary>
        public virtual ControllerType GetCurrentControllerType(VALSARIO_ControllerReference controllerReference)
        {
            InputDeviceWrapper device = VALSARIO_ControllerReference.IsValid(controllerReference) ? controllerReference.device
                : new InputDeviceWrapper(XRNode.LeftHand);
            if (!device.isValid)
            {
                device = new InputDeviceWrapper(XRNode.RightHand);
            }
            if (!device.isValid)
            {
                return ControllerType.Undefined;
            }

            string deviceName = device.name.ToLowerInvariant();
            if (deviceName.Contains("oculus") || deviceName.Contains("quest"))
            {
                return ControllerType.OculusTouch;
            }
            if (deviceName.Contains("vive") || deviceName.Contains("openvr"))
            {
                return ControllerType.ViveWand;
            }
            if (deviceName.Contains("windows"))
            {
                return ControllerType.WindowsMR;
            }
            if (deviceName.Contains("pico"))
            {
                return ControllerType.Pico;
            }
            return ControllerType.Custom;
        }
    }
}
