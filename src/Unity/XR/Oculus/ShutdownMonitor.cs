/*
 * Both static methods have empty bodies, so calling either has no effect.
 */
namespace Unity.XR.Oculus
{
    static class ShutdownMonitor
    {
        internal static void Initialize()
        {
        }

        internal static void Deinitialize()
        {
        }
    }
}
