/*
 * Bit flags naming the platforms an in-game menu entry allows.
 */
namespace NorviMex.Tools.UI
{
    [System.Flags]
    public enum ImmersiveUI_PlatformType
    {
        None = 0,
        Desktop = 1 << 0,
        Android = 1 << 1,
        FPS = 1 << 2,
        WebXR = 1 << 3,
        Everything = ~0
    }
}
