// Stand-in for Unity's Screen: the size of the player's window, in pixels.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }
}
