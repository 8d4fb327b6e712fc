// Stand-in for Unity's UnityEngine.TextCore: the scripts only import the namespace, so it holds one internal type.
namespace UnityEngine.TextCore
{
    internal static class TextCoreNamespace
    {
    }
}
