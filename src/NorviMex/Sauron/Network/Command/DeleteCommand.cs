/*
 * Sends a delete request through HttpsNetwork when online or LocalDatabase when offline. It
 * inherits GetCommand's URL building and parsing members, and chains no caching step.
 */
using System;
using NorviMex.Sauron.Database;

namespace NorviMex.Sauron.Network.Command
{
    public abstract class DeleteCommand<O> : GetCommand<O>
    {
        public override void SendOnline(Action OnRequestFinished)
        {
            HttpsNetwork.SendCommandDelete(this, OnRequestFinished);
        }

        public override void SendOffline(Action OnRequestFinished)
        {
            LocalDatabase.SendCommandDelete(this, OnRequestFinished);
        }
    }
}
