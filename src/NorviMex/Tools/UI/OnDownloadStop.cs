/*
 * A core event that carries nothing beyond its key string.
 */
using NorviMex.Tools.Core.Event;

namespace NorviMex.Tools.UI
{
    public class OnDownloadStop : CoreEvent
    {
        private const string _key = "OnDownloadStop";

        public override string GetKey()
        {
            return _key;
        }
    }
}
