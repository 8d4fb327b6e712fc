namespace NorviMex.Sauron.Network.Request
{
    // The namespace is imported by the database and rights-management scripts; none of its types is used.
    internal static class RequestNamespace
    {
    }
}
