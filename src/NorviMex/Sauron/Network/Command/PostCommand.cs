/*
 * Adds a request body to a GET-style command. inputData is serialized to JSON with null members
 * omitted, encoded as UTF-8 bytes and sent through the post path of HttpsNetwork or LocalDatabase,
 * with no caching step chained.
 */
using NorviMex.Sauron.Database;
using System;
using System.Text;

namespace NorviMex.Sauron.Network.Command
{
    public abstract class PostCommand<I, O> : GetCommand<O>
    {
        protected I inputData { get; set; }

        public PostCommand(I input)
        {
            inputData = input;
        }

        public PostCommand() {}

        protected virtual string GetJsonToSend()
        {
            // A null input gives an empty string, and so a zero-length body.
            if (inputData != null)
                return ToJSON(inputData);
            return "";
        }

        public virtual string GetJsonForDebug()
        {
            return GetJsonToSend();
        }

        public virtual byte[] GetBytesToSend()
        {
            return Encoding.UTF8.GetBytes(GetJsonToSend());
        }

        public override void SendOnline(Action OnRequestFinished)
        {
            HttpsNetwork.SendCommandPost(this, OnRequestFinished);
        }

        public override void SendOffline(Action OnRequestFinished)
        {
            LocalDatabase.SendCommandPost(this, OnRequestFinished);
        }
    }
}
