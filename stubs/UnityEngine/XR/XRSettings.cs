// Stand-in for Unity's XRSettings (UnityEngine.XR): whether the player renders to the headset; it keeps what is set.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; } = true;
    }
}
