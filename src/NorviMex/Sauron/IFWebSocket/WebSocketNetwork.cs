/*
 * Holds one shared WebSocket connection and routes incoming messages by action name. Connect
 * creates the socket for the address in NetworkData and starts connecting without waiting.
 * SendCommand sends at once when the socket is open; otherwise it connects first and sends from
 * the open handler. Each received message is decoded as UTF-8, its action field is read with
 * Json.NET, and the whole text goes to every callback registered for that action. Action names are
 * lower-cased on registration and on dispatch, so matching ignores case.
 */
using NorviMex.Sauron.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NativeWebSocket;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;
using System.Threading.Tasks;

namespace NorviMex.Sauron.IFWebSocket
{
    /// <summary>
    /// This manager is responsible to hold the Socket Web connection.
    /// </summary>
		public static class WebSocketNetwork
    {
        public const string WEB_SOCKET_PROTOCOL = "ws";
        public const string STATUS_ERROR = "error";

        /// <summary>
        /// The Web Socket Object.
        /// </summary>
        public static WebSocket webSocket { get; private set; }
        public static bool IsConnected => webSocket != null && webSocket.State == WebSocketState.Open;

        /// <summary>
        /// Created on the first Connect and reused afterwards; deserialize errors are logged
        /// through OnDeserializeError.
        /// </summary>
        private static JsonSerializerSettings fromJsonSettings;
        /// <summary>
        /// Maps each lower-cased action name to its callbacks. Connect creates it before any socket
        /// exists, so MessageReceived never sees it null.
        /// </summary>
        private static Dictionary<string, List<Action<string>>> processCommands;

        private static string address;

        private static void OnDeserializeError(System.Object sender, Newtonsoft.Json.Serialization.ErrorEventArgs e)
        {
            IFLog.Error = "Deserialize error : " + e.ErrorContext.Error
                + "\n -Path : " + e.ErrorContext.Path
                + "\n -Member : " + e.ErrorContext.Member
                + "\n -OriginObject : " + e.ErrorContext.OriginalObject.GetType();
        }
        private static bool isConnected()
        {
            return webSocket != null && webSocket.State == WebSocketState.Open;
        }

        /// <summary>
        /// Establish a websocket connection to the configured local webSocket address
        /// </summary>
        /// <param name="OnConnected">Function called when connection is established</param>
        /// <param name="OnError">Function called when connection is refused</param>
        public static void Connect
        (
            WebSocketOpenEventHandler OnConnected,
            WebSocketErrorEventHandler OnError
        )
        {
            UnityEngine.Debug.Log("Connect websocket");

            // Any socket that is not yet Closed blocks a new one: a connecting socket receives the
            // extra handlers, while any other state logs an error and neither handler is attached.
            if (webSocket != null && webSocket.State != WebSocketState.Closed)
            {
                if (webSocket.State == WebSocketState.Connecting)
                {
                    // The pending connection calls these too when it ends
                    webSocket.OnOpen += OnConnected;
                    webSocket.OnError += OnError;
                    return;
                }
                IFLog.Error = "Can't connect when already connected";
                return;
            }

            if(fromJsonSettings == null)
            {
                fromJsonSettings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Include
                };
                fromJsonSettings.Error += OnDeserializeError;
            }

            if (processCommands == null)
            {
                processCommands = new Dictionary<string, List<Action<string>>>();
            }

            // A new socket replaces the old closed one; its handlers are attached before
            // connecting starts.
            webSocket = new WebSocket(Network.NetworkData.LocalData.webSocketData.FullAddress);
            webSocket.OnMessage += MessageReceived;
            IFLog.Info = "** WEBSOCKET CREATED **";

            webSocket.OnOpen += OnConnected;
            webSocket.OnError += OnError;

            // Not awaited: Connect returns while the connection is still being established, and
            // the OnOpen handler signals when it is up.
            ConnectAsync();
        }

        public static async void Close(WebSocketCloseEventHandler OnClosed)
        {
            // OnClosed stays attached to this socket; webSocket must already exist when this is
            // called.
            webSocket.OnClose += OnClosed;
            await webSocket.Close();
        }

        private static async Task ConnectAsync()
        {

            UnityEngine.Debug.Log("webSocket.State : " + webSocket.State);
            // Only a socket in the Closed state starts connecting.
            if (webSocket.State == WebSocketState.Closed)
            {
                await webSocket.Connect();
            }
        }

        public static void RegisterCallback(string action, Action<string> callback)
        {
            // Lower-casing here and in ProcessResponse makes action names case-insensitive, and
            // the Contains check stores each callback at most once per action.
            action = action.ToLower();
            if (processCommands == null)
            {
                processCommands = new Dictionary<string, List<Action<string>>>();
            }
            if (!processCommands.ContainsKey(action))
            {
                processCommands.Add(action, new List<Action<string>>());
                processCommands[action].Add(callback);
            }
            else if (!processCommands[action].Contains(callback))
            {
                processCommands[action].Add(callback);
            }
        }
        public static void UnregisterCallback(string action, Action<string> callback)
        {
            action = action.ToLower();
            if (processCommands != null && processCommands.ContainsKey(action))
            {
                // Removing an unregistered callback or action does nothing, and the action's list
                // stays in place even when it becomes empty.
                processCommands[action].Remove(callback);
            }
        }

        /// <summary>
        /// Send a message via websocket, connecting first if needed.
        /// </summary>
        /// <param name="json">json</param>
        public static void SendCommand(string json)
        {
            if (isConnected())
            {
                SendAsyncCommand(json);
            }
            else
            {
                // The message is sent from the open handler once the connection is up. If a
                // connection is already pending, the handler joins it; if the socket is in any
                // other state that is not closed, Connect logs an error and the message is not
                // sent.
                Connect(() => //In case of disconnection ,retry the connection before sending
                {
                    SendAsyncCommand(json);
                },
                (string err) =>
                {
                    IFLog.Error = "WebSocket could not connect : " + err;
                });
            }
        }
        private static async void SendAsyncCommand(string json)
        {
            IFLog.Info = "[WS] Send command : " + json;
            await webSocket.SendText(json);
        }

        /// <summary>
        /// Triggered automatically when a message is received via websocket.
        /// </summary>
        /// <param name="data"></param>
        private static void MessageReceived(byte[] data)
        {
            // The raw frame is decoded as UTF-8 text. Only the action field is deserialized here,
            // and the full text goes to the callbacks for their own parsing.
            using (MemoryStream ms = new MemoryStream(data))
            using (StreamReader r = new StreamReader(ms, Encoding.UTF8))
            {
                string dataString = r.ReadToEnd();
                IFLog.Info = "[WS] Message reception : " + dataString;
                ProcessResponse(JsonConvert.DeserializeObject<HeaderAction>(dataString, fromJsonSettings), dataString);
            }
        }

        /// <summary>
        /// Dispatch the received message to the callbacks registered for its action.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="json"></param>
        private static void ProcessResponse(HeaderAction header, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                IFLog.Error = "[WS] Response from MicroLauncher is empty";
                return;
            }

            // A message without an action is logged and dropped.
            if (string.IsNullOrEmpty(header.action))
            {
                IFLog.Error = "[WS] Response from MicroLauncher has no action";
                return;
            }

            header.action = header.action.ToLower();

            // Keys are unique, so at most one entry matches, and the method returns after running
            // that entry's callbacks.
            foreach (var processCommandKV in processCommands)
            {
                if (processCommandKV.Key == header.action)
                {
                    for (int i = 0; i < processCommandKV.Value.Count; i++)
                    {
                        int countBefore = processCommandKV.Value.Count;
                        processCommandKV.Value[i].Invoke(json);
                        int countAfter = processCommandKV.Value.Count;
                        // A callback that unregisters itself shrinks the list, and stepping i back
                        // stops the next callback from being skipped. Example: with [a, b, c], if
                        // a removes itself the count drops from 3 to 2, i goes back to -1 and then
                        // to 0, so b, now at index 0, runs next.
                        if (countBefore > countAfter) i--;

                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Only the action field is read from each message; Json.NET ignores the message's other
        /// fields here.
        /// </summary>
        public struct HeaderAction
        {
            public string action;
        }
    }
}
