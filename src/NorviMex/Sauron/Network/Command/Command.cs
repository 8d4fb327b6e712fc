using System;

using NorviMex.Sauron.Log;
using Newtonsoft.Json;

namespace NorviMex.Sauron.Network.Command
{
    public abstract class Command
    {
        /// <summary>
        /// Send the command to the server or the local database depending on the current network statue
        /// </summary>
        /// <param name="OnRequestFinished">Callback of the result</param>
        public void Send(Action OnRequestFinished)
        {
            if (HttpsNetwork.IsOnline())
                SendOnline(OnRequestFinished);
            else
                SendOffline(OnRequestFinished);
        }

        /// <summary>
        /// Send the command to the server
        /// </summary>
        /// <param name="OnRequestFinished">Callback of the result</param>
        public abstract void SendOnline(Action OnRequestFinished);
        /// <summary>
        /// Send the command to the local database
        /// </summary>
        /// <param name="OnRequestFinished">Callback of the result</param>
        public abstract void SendOffline(Action OnRequestFinished);

        public RequestError RequestErrorData { get; protected set; }
        public bool HasError { get { return RequestErrorData != null; } }

        protected static JsonSerializerSettings fromJsonSettings
        {
            get
            {
                if(_jsonSettings == null)
                {
                    _jsonSettings = new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };
                    _jsonSettings.Error += OnDeserializeError;
                }
                return _jsonSettings;
            }
        }

        protected static void OnDeserializeError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs e)
        {
            IFLog.Error = "[CMD] Deserialize error : " + e.ErrorContext.Error?.ToString()
                + '\n' + " -Path : " + e.ErrorContext.Path
                + '\n' + " -Member : " + e.ErrorContext.Member;
        }
        private static JsonSerializerSettings _jsonSettings = null;

        public static CommandEvent OnInvalidSession;

        public delegate void CommandEvent(RequestError error);

        public void RegisterError(RequestError error)
        {
            RequestErrorData = error;
            if(error.Code==403 && error.Message == "bad.session.id")
                OnInvalidSession?.Invoke(error);
        }
    }
}
