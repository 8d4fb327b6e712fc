// Stand-in for the HTC Viveport SDK's Viveport.Core.Logger: writes the SDK's log lines to standard output.
namespace Viveport.Core
{
    public static class Logger
    {
        public static void Log(string message) => System.Console.WriteLine("[Viveport] " + message);
    }
}
