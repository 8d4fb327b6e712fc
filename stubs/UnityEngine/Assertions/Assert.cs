// Stand-in for Unity's UnityEngine.Assertions: the project only imports the namespace.
namespace UnityEngine.Assertions
{
    internal static class Assert
    {
    }
}
