/*
 * Pings a fixed backend URL and reports an error when the request does not succeed. It is set to
 * run at app start with priority 2000, and the request's error text later fills the %netmessage%
 * key.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace NorviMex.Tools.Errors
{
    public class ErrorCheckImmersiveBackend : ErrorInstanceCheckable
    {
        public string WEBSITE = @"https://norvimex.example/backend/ping?TIMESTAMP=";
        private const string DYN_MESSAGE_KEY = "%netmessage%";
        private string runtimeErrorMessage;
        public int TIMEOUT = 30;

        public ErrorCheckImmersiveBackend()
        {
            this.onAppStartCheck = true;
            this.onAppStartPriority = 2000;
            data = new ErrorData()
            {
                externalLink = "https://www.norvimex.example",
                message = "Could not reach norvimex.example ("+DYN_MESSAGE_KEY+")",
                code = "NET-001",
                forceExit = false,
            };
        }

        public override void IsErrorExisting(Action<bool> Callback)
        {
            CallRequest(Callback);
        }

        private async void CallRequest(Action<bool> Callback)
        {
            runtimeErrorMessage = "";

            // Appending the current Unix time in milliseconds makes each request URL different.
            var request = UnityWebRequest.Get(WEBSITE+DateTimeOffset.Now.ToUnixTimeMilliseconds());
            request.timeout = TIMEOUT;
            var _operation = request.SendWebRequest();

            // Yields until the request finishes or its TIMEOUT, in seconds, runs out.
            do
                await Task.Yield();
            while (!_operation.isDone);

            if (request.result != UnityWebRequest.Result.Success)
            {
                // Stored before the callback runs, because ErrorTool.HasError calls
                // GetDynamicValue from inside that callback.
                this.runtimeErrorMessage = request.error;
                Callback?.Invoke(true);
            }
            else
            {
                Callback?.Invoke(false);
            }
            request.Dispose();
        }

        public override DynamicValue GetDynamicValue()
        {
            // An empty message, such as a failure with no error text, is shown as "Unknown Error".
            if(string.IsNullOrWhiteSpace(runtimeErrorMessage))
            {
                runtimeErrorMessage = "Unknown Error";
            }
            return new DynamicValue(DYN_MESSAGE_KEY, runtimeErrorMessage);
        }


    }
}
