namespace NorviMex.Tools.Extension
{
    // The namespace is imported by DeviceInfoUI; none of its types is used.
    internal static class ExtensionNamespace
    {
    }
}
