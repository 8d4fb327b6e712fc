/*
 * Sends a GET to a serialized address and reports error EX-001 when the request does not succeed;
 * the class carries ErrorCheckerMultiInstance. After a failure, its dynamic values fill %msg% with
 * the request's error text and %Website% with the address.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace NorviMex.Tools.Errors
{
    [ErrorCheckerMultiInstance]
    public class ErrorCheckWebsite : ErrorInstanceCheckable
    {
        private const string DYN_MESSAGE_KEY = "%msg%";
        private const string DYN_WEBSITE_KEY = "%Website%";
        [SerializeField]
        private string website = "https://www.example.com";
        /// <summary>
        /// Timeout in seconds, limited to 10 to 30 by the Inspector slider.
        /// </summary>
        [Range(10, 30)]
        [SerializeField]
        private int timeout = 20;

        private string runtimeErrorMessage;

        public ErrorCheckWebsite()
        {
            onAppStartCheck = false;
            onAppStartPriority = 0;
            runtimeErrorMessage = "";
            data = new ErrorData()
            {
                externalLink = "https://www.example.com/support",
                message = "Could not reach website "+'"'+DYN_WEBSITE_KEY+'"'+". ("+DYN_MESSAGE_KEY+")",
                code = "EX-001",
                forceExit = false,
            };
        }

        public override void IsErrorExisting(Action<bool> Callback)
        {
            CallRequest(Callback);
        }

        private async void CallRequest(Action<bool> Callback)
        {
            var request = UnityWebRequest.Get(website);
            request.timeout = timeout;
            var _operation = request.SendWebRequest();

            do
                await Task.Yield();
            while (!_operation.isDone);

            if (request.result != UnityWebRequest.Result.Success)
            {
                // Set before the callback, since HasError reads it through GetDynamicValue inside
                // that callback.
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
            if (string.IsNullOrWhiteSpace(runtimeErrorMessage))
            {
                // The fallback is written into the field, so it stays until the next failure
                // replaces it.
                runtimeErrorMessage = "Can't reach website";
            }
            var dyn = new DynamicValue(DYN_MESSAGE_KEY, runtimeErrorMessage);
            dyn.Push(DYN_WEBSITE_KEY, website);
            return dyn;
        }
    }
}
