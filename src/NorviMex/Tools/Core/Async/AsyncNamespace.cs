namespace NorviMex.Tools.Core.Async
{
    // The namespace is imported by Sauron's utility and launcher scripts; none of its types is used.
    internal static class AsyncNamespace
    {
    }
}
