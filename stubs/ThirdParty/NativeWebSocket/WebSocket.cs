// Stand-in for the NativeWebSocket package: a WebSocket over System.Net.WebSockets.ClientWebSocket.
// Connect opens the socket, raises OnOpen, then receives until it closes; each message is raised on
// OnMessage where the receive resumes, which is inside the player loop (its main-thread context).
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NativeWebSocket
{
    public delegate void WebSocketOpenEventHandler();
    public delegate void WebSocketMessageEventHandler(byte[] data);
    public delegate void WebSocketErrorEventHandler(string errorMsg);
    public delegate void WebSocketCloseEventHandler(WebSocketCloseCode closeCode);

    public enum WebSocketState
    {
        Connecting,
        Open,
        Closing,
        Closed
    }

    /// <summary>
    /// Only two close codes are named here, while the NativeWebSocket package names the other
    /// standard codes as well, so any other status the server sends comes back from Receive as an
    /// unnamed number.
    /// </summary>
    public enum WebSocketCloseCode
    {
        Normal = 1000,
        Abnormal = 1006
    }

    public class WebSocket
    {
        private readonly Uri uri;
        private ClientWebSocket socket;

        public event WebSocketOpenEventHandler OnOpen;
        public event WebSocketMessageEventHandler OnMessage;
        public event WebSocketErrorEventHandler OnError;
        public event WebSocketCloseEventHandler OnClose;

        public WebSocket(string url)
        {
            uri = new Uri(url);
        }

        // What the socket has raised so far: Open from OnOpen on, not from when the socket's own state turns
        // open on a thread-pool thread, so the state changes only inside the player loop.
        public WebSocketState State { get; private set; } = WebSocketState.Closed;

        public async Task Connect()
        {
            WebSocketCloseCode closeCode = WebSocketCloseCode.Abnormal;
            try
            {
                State = WebSocketState.Connecting;
                socket = new ClientWebSocket();
                await socket.ConnectAsync(uri, CancellationToken.None);
                State = WebSocketState.Open;
                OnOpen?.Invoke();
                closeCode = await Receive();
            }
            catch (Exception e)
            {
                OnError?.Invoke(e.Message);
            }
            State = WebSocketState.Closed;
            OnClose?.Invoke(closeCode);
        }

        private async Task<WebSocketCloseCode> Receive()
        {
            byte[] buffer = new byte[8192];
            while (socket.State == System.Net.WebSockets.WebSocketState.Open || socket.State == System.Net.WebSockets.WebSocketState.CloseSent)
            {
                using (MemoryStream message = new MemoryStream())
                {
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        message.Write(buffer, 0, result.Count);
                    }
                    while (!result.EndOfMessage);

                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        State = WebSocketState.Closing;
                        if (socket.State == System.Net.WebSockets.WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        return (WebSocketCloseCode)(int)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
                    }
                    // Messages are raised directly as each receive completes, unlike the
                    // NativeWebSocket package, where on platforms other than WebGL messages are
                    // queued and raised only when DispatchMessageQueue is called, usually from
                    // Update.
                    OnMessage?.Invoke(message.ToArray());
                }
            }
            return WebSocketCloseCode.Normal;
        }

        public Task SendText(string message)
        {
            return socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        public async Task Close()
        {
            if (State == WebSocketState.Open)
            {
                State = WebSocketState.Closing;
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
        }
    }
}
