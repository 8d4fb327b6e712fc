// Stand-in for Unity's XRSettings: whether the XR display is on (the stand-in headset is always there).
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; } = true;
    }
}
