namespace Immersive.RightsManagement.Internal
{
    // The namespace is imported by LicenseManagerUI; none of its types is used.
    internal static class InternalNamespace
    {
    }
}
