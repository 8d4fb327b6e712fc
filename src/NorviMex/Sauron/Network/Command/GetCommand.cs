/*
 * Builds a request URL from the configured site address, the subclass's RequestURL and any
 * appended segments. It sends the request through HttpsNetwork when online or LocalDatabase when
 * offline, then turns the returned text into outputData or an error. Responses are either an
 * envelope holding err, message and data, or the bare O object when isWrapped is false.
 */
using System;
using Newtonsoft.Json;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Database;

namespace NorviMex.Sauron.Network.Command
{
    public abstract class GetCommand<O> : Command
    {
        public abstract string RequestURL { get; }

        public O outputData { get; protected set; }
        public WrappedResponse serverWrappedResponse { get; protected set; }
        public string json { get; protected set; }
        public string urlVariables { get; private set; } = "";

        public bool isWrapped { get; protected set; } = true;


        public override void SendOnline(Action OnRequestFinished)
        {
            // The caller's callback is handed to the cache step, so it fires only after
            // LocalDatabase.CacheCommand finishes with the online result.
            HttpsNetwork.SendCommandGet(this, () => {
                LocalDatabase.CacheCommand(this, OnRequestFinished);
            });
        }

        public override void SendOffline(Action OnRequestFinished)
        {
            LocalDatabase.SendCommandGet(this, OnRequestFinished);
        }

        public string GetCompleteURL()
        {
            return NetworkData.WebsiteURL +'/' + RequestURL + (urlVariables.Length == 0 ? "" : urlVariables);
        }

        /// <summary>
        /// Segments accumulate across calls and are never cleared: AddUrlVariable("12") followed by
        /// AddUrlVariable("a") yields "/12/a" after RequestURL.
        /// </summary>
        public void AddUrlVariable(params string[] vars)
        {
            if (vars == null || vars.Length == 0)
                return;

            foreach(string var in vars)
                urlVariables += '/' + var;
        }

        public void SetOutputDataFromJSON(string str)
        {
            json = str;
            // The raw text is kept in json even when it is then rejected. The html check is a
            // case-sensitive prefix match, so other casings fall through to the parser.
            if(string.IsNullOrEmpty(str))
            {
                RequestErrorData = new RequestErrorServer(204, "JSON is empty");
            }
            else if(str.StartsWith("<!doctype html>"))
            {
                RequestErrorData = new RequestErrorServer(ErrorCode.Unkown, "Data received is an html document and not JSON");
            }
            else
            {
                try
                {
                    if (isWrapped)
                    {
                        serverWrappedResponse = FromJSON(str);
                        // Only a non-zero err goes through RegisterError, which can raise
                        // OnInvalidSession for a 403 with "bad.session.id". The other error
                        // branches set RequestErrorData directly.
                        if (serverWrappedResponse.err == 0)
                            outputData = serverWrappedResponse.data;
                        else
                            RegisterError(new RequestErrorServer(serverWrappedResponse.err, serverWrappedResponse.message));                           
                    }
                    else
                    {
                        outputData = JsonConvert.DeserializeObject<O>(json, fromJsonSettings);
                    }
                }
                catch (Exception e)
                {
                    // The shared settings' error handler only logs, so parse failures still land
                    // here.
                    RequestErrorData = new RequestErrorLocal(ErrorCode.Deserializing, "Could not parse JSON\n" + e.Message);
                }
            }
        }

        protected static string ToJSON<R>(R obj)
        {
            return JsonConvert.SerializeObject(obj, fromJsonSettings);
        }

        protected static WrappedResponse FromJSON(string json)
        {
            return JsonConvert.DeserializeObject<WrappedResponse>(json, fromJsonSettings);
        }

        public struct WrappedResponse
        {
            public int err;
            public string message;
            [Obsolete] public string token;
            public O data;
        }
    }
}
