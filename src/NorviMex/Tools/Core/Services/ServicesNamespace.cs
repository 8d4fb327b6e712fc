namespace NorviMex.Tools.Core.Services
{
    // The namespace is imported by the licence manager's OnLoggedInWithCredential (013); none of its types is used.
    internal static class ServicesNamespace
    {
    }
}
