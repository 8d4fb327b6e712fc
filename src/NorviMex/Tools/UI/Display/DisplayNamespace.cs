namespace NorviMex.Tools.UI.Display
{
    // The namespace is imported by DeviceInfoUI; none of its types is used.
    internal static class DisplayNamespace
    {
    }
}
