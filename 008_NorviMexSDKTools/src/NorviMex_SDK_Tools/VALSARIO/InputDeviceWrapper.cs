using UnityEngine.XR;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// The XR device at a node (a controller, the headset). A default wrapper is not valid.
    /// </summary>
    public struct InputDeviceWrapper
    {
        private InputDevice _inputDevice;

        public InputDeviceWrapper(XRNode node)
        {
            _inputDevice = InputDevices.GetDeviceAtXRNode(node);
        }

        public bool isValid => _inputDevice.isValid;

        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value)
        {
            return _inputDevice.TryGetFeatureValue(usage, out value);
        }
    }
}
