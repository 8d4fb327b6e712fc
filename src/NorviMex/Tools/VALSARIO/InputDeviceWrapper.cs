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

        public string name => _inputDevice.name;

        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value)
        {
            return _inputDevice.TryGetFeatureValue(usage, out value);
        }

        public bool SendHapticImpulse(uint channel, float amplitude, float duration)
        {
            return _inputDevice.SendHapticImpulse(channel, amplitude, duration);
        }
    }
}
