namespace NorviMex.Tools.UI.Display.Ping
{
    // The namespace is imported by DeviceInfoUI; none of its types is used.
    internal static class PingNamespace
    {
    }
}
