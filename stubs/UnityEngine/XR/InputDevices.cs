// Stand-in for Unity's XR input devices (UnityEngine.XR): the headset and the two controllers of the host's
// player, always connected; their buttons hold what the host sets (the example's "press" and "release").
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
    }

    public struct InputDevice
    {
        private readonly XRNode m_Node;
        private readonly bool m_Found;

        internal InputDevice(XRNode node)
        {
            m_Node = node;
            m_Found = true;
        }

        public bool isValid => m_Found && InputDevices.s_Devices.ContainsKey(m_Node);

        public string name => isValid ? "StandIn " + m_Node : null;

        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value)
        {
            value = false;
            if (!isValid) return false;
            InputDevices.s_Devices[m_Node].buttons.TryGetValue(usage.name, out value);
            return true;
        }
    }

    public static class InputDevices
    {
        /// <summary>What the host's player does with one device.</summary>
        internal class DeviceState
        {
            public readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        }

        internal static readonly Dictionary<XRNode, DeviceState> s_Devices = new Dictionary<XRNode, DeviceState>();

        static InputDevices() => Reset();

        public static InputDevice GetDeviceAtXRNode(XRNode node) => new InputDevice(node);

        /// <summary>The host presses or releases a controller button (a CommonUsages name, e.g. "TriggerButton").</summary>
        public static void SetButton(XRNode node, string usage, bool pressed) => s_Devices[node].buttons[usage] = pressed;

        internal static void Reset()
        {
            s_Devices.Clear();
            foreach (XRNode node in new[] { XRNode.Head, XRNode.LeftHand, XRNode.RightHand }) s_Devices[node] = new DeviceState();
        }
    }
}
