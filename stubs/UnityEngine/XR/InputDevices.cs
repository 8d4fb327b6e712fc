// Stand-in for Unity's XR input devices (UnityEngine.XR): the headset and the two controllers of the host's
// player, always connected; their buttons hold what the host sets (the example's "press" and "release"), their
// tracked poses where the host puts them (the example's "move"), and they keep the last haptic impulse sent.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public enum XRNode
    {
        LeftEye = 0, RightEye = 1, CenterEye = 2, Head = 3, LeftHand = 4, RightHand = 5,
        GameController = 6, TrackingReference = 7, HardwareTracker = 8
    }

    public struct InputFeatureUsage<T>
    {
        public InputFeatureUsage(string usageName) { name = usageName; }

        public string name { get; }
    }

    public static class CommonUsages
    {
        public static InputFeatureUsage<bool> triggerButton = new InputFeatureUsage<bool>("TriggerButton");
        public static InputFeatureUsage<bool> gripButton = new InputFeatureUsage<bool>("GripButton");
        public static InputFeatureUsage<bool> primaryButton = new InputFeatureUsage<bool>("PrimaryButton");
        public static InputFeatureUsage<bool> secondaryButton = new InputFeatureUsage<bool>("SecondaryButton");
        public static InputFeatureUsage<bool> menuButton = new InputFeatureUsage<bool>("MenuButton");
        public static InputFeatureUsage<bool> primary2DAxisClick = new InputFeatureUsage<bool>("Primary2DAxisClick");
        public static InputFeatureUsage<bool> secondary2DAxisClick = new InputFeatureUsage<bool>("Secondary2DAxisClick");
        public static InputFeatureUsage<Vector3> devicePosition = new InputFeatureUsage<Vector3>("DevicePosition");
        public static InputFeatureUsage<Quaternion> deviceRotation = new InputFeatureUsage<Quaternion>("DeviceRotation");
    }

    public struct InputDevice
    {
        private readonly XRNode m_Node;

        internal InputDevice(XRNode node)
        {
            m_Node = node;
        }

        public bool isValid => InputDevices.s_Devices.ContainsKey(m_Node);

        public string name => isValid ? "StandIn " + m_Node : null;

        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value)
        {
            value = false;
            if (!InputDevices.s_Devices.TryGetValue(m_Node, out InputDevices.DeviceState device)) return false;
            device.buttons.TryGetValue(usage.name, out value);
            return true;
        }

        /// <summary>The pose in the tracking space (the play area's own space).</summary>
        public bool TryGetFeatureValue(InputFeatureUsage<Vector3> usage, out Vector3 value)
        {
            bool found = InputDevices.s_Devices.TryGetValue(m_Node, out InputDevices.DeviceState device);
            value = found ? device.position : Vector3.zero;
            return found;
        }

        public bool TryGetFeatureValue(InputFeatureUsage<Quaternion> usage, out Quaternion value)
        {
            bool found = InputDevices.s_Devices.TryGetValue(m_Node, out InputDevices.DeviceState device);
            value = found ? device.rotation : Quaternion.identity;
            return found;
        }

        public bool SendHapticImpulse(uint channel, float amplitude, float duration = 1f)
        {
            if (!InputDevices.s_Devices.TryGetValue(m_Node, out InputDevices.DeviceState device)) return false;
            device.haptic = (amplitude, Time.time + duration);
            return true;
        }
    }

    public static class InputDevices
    {
        /// <summary>What the host's player does with one device.</summary>
        internal class DeviceState
        {
            public readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            public Vector3 position;
            public Quaternion rotation = Quaternion.identity;
            public (float amplitude, float until) haptic;
        }

        internal static readonly Dictionary<XRNode, DeviceState> s_Devices = new Dictionary<XRNode, DeviceState>();

        static InputDevices() => Reset();

        public static InputDevice GetDeviceAtXRNode(XRNode node) => new InputDevice(node);

        /// <summary>The host presses or releases a controller button (a CommonUsages name, e.g. "TriggerButton").</summary>
        public static void SetButton(XRNode node, string usage, bool pressed) => s_Devices[node].buttons[usage] = pressed;

        /// <summary>The host moves a device: its position and rotation in the tracking space.</summary>
        public static void SetPose(XRNode node, Vector3 position, Quaternion rotation)
        {
            s_Devices[node].position = position;
            s_Devices[node].rotation = rotation;
        }

        /// <summary>The strength the device is buzzing at now (0 when still).</summary>
        public static float GetHapticAmplitude(XRNode node)
            => s_Devices[node].haptic.until > Time.time ? s_Devices[node].haptic.amplitude : 0f;

        internal static void Reset()
        {
            s_Devices.Clear();
            foreach (XRNode node in new[] { XRNode.Head, XRNode.LeftHand, XRNode.RightHand }) s_Devices[node] = new DeviceState();
            // A player standing at the centre of the play area, the hands a little ahead.
            SetPose(XRNode.Head, new Vector3(0f, 1.6f, 0f), Quaternion.identity);
            SetPose(XRNode.LeftHand, new Vector3(-0.2f, 1.1f, 0.3f), Quaternion.identity);
            SetPose(XRNode.RightHand, new Vector3(0.2f, 1.1f, 0.3f), Quaternion.identity);
            XRSettings.enabled = true;
        }
    }
}
