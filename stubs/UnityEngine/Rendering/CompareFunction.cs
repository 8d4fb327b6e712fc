// Stand-in for Unity's rendering comparison enum (kept on materials; nothing is drawn).
namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8
    }
}

namespace UnityEngine.Playables
{
    // The namespace is only imported by the scripts.
    internal static class PlayablesNamespace { }
}
