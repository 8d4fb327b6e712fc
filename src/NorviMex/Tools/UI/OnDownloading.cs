/*
 * Core event carrying a message and a progress value, optionally with byte counts. Each longer
 * constructor chains to the shorter one, so the fields that are not passed keep their defaults.
 */
using NorviMex.Tools.Core.Event;

namespace NorviMex.Tools.UI
{
    /// <summary>The progress (0 to 1) of a download, with the bytes when they are known.</summary>
    public class OnDownloading : CoreEvent
    {
        private const string _key = "OnDownloading";
        public string message;
        public float progress;
        public long downloadedBytes;
        public long totalBytes;

        /// <summary>
        /// Leaves the message null and all the numbers zero.
        /// </summary>
        public OnDownloading() : base() { }

        public OnDownloading(string message, float progress) : base()
        {
            this.message = message;
            this.progress = progress;
        }

        /// <summary>
        /// Chains to the two-argument constructor first, so the message and progress are set before
        /// the byte counts.
        /// </summary>
        public OnDownloading(string message, float progress, long downloadedBytes, long totalBytes) : this(message, progress)
        {
            this.downloadedBytes = downloadedBytes;
            this.totalBytes = totalBytes;
        }

        public override string GetKey()
        {
            return _key;
        }
    }
}
