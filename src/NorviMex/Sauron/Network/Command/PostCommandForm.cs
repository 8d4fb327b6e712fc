using System;
using NorviMex.Sauron.Database;

namespace NorviMex.Sauron.Network.Command
{
    /// <summary>
    /// A command that uploads a file as a multipart form ("file" section)
    /// </summary>
    public abstract class PostCommandForm<O> : GetCommand<O>
    {
        public abstract byte[] GetBytesToSend();

        public override void SendOnline(Action OnRequestFinished)
        {
            HttpsNetwork.SendCommandPostForm(this, OnRequestFinished);
        }

        public override void SendOffline(Action OnRequestFinished)
        {
            LocalDatabase.SendCommandPostForm(this, OnRequestFinished);
        }
    }
}
