// Stand-in for Unity's LayoutRebuilder: layouts are not computed here, so there is nothing to rebuild.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
