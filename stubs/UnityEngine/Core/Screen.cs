// Stand-in for Unity's Screen: the size of the player's window (no window here: a full-HD screen).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
