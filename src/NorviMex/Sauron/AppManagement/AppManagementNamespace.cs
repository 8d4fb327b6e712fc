namespace NorviMex.Sauron.AppManagement
{
    // The namespace is imported by the licence manager's LicenseManagerUI; none of its types is used.
    internal static class AppManagementNamespace
    {
    }
}
