using System;

namespace NorviMex.Sauron.IFWebSocket
{
    /// <summary>
    /// This class is used to setup connection parameters in order to connect to an automation studio instance
    /// </summary>
    [Serializable]
    public class WebSocketData
    {
        public int port = 15006;
        public string address = "127.0.0.1";

        public string FullAddress => "ws://" + address + ":" + port;

    }
}
