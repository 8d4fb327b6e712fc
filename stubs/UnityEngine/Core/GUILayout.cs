// Stand-in for Unity's immediate-mode GUI layout (IMGUI): the player loop sends no OnGUI and nothing is drawn.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void Label(string text) { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
    }
}
