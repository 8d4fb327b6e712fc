/*
 * Holds the editable network settings: the target backend, the address parts that NetworkData
 * joins into URLs, the local server values, web socket data and real-time app identifiers for each
 * environment.
 */
using System;
using NorviMex.Sauron.IFWebSocket;
using UnityEngine;

namespace NorviMex.Sauron.Network
{
    public class ScriptableNetworkData : ScriptableObject
    {
        [Header("SETTINGS")]
        [SerializeField] public BackendType backend;

        public BackendType Backend
        {
            get { return backend; }
            // The event fires only on a real change, after the field is updated. Writing the
            // public backend field directly skips it.
            set
            {
                if (backend != value)
                {
                    backend = value;
                    OnBackendChanged?.Invoke(backend);
                }
            }
        }
        
        public Action<BackendType> OnBackendChanged;
        
        public WebSocketData webSocketData;
        
        [Header("WEBSITE")]
        public string WEBSITE_PROTOCOL = "https";
        public string WEBSITE_ADDRESS = "platform.example";
        public string WEBSITE_ADD = "backend";

        public string MEDIA_ADDRESS = "media.platform.example/archives/";

        public string LOCAL_PROTOCOL = "http";
        public string LOCAL_ADDRESS = "127.0.0.1";
        public string LOCAL_PORT = "3000";

        [Header("PHOTON")] 
        public string devAppIdRealTime;
        public string prodAppIdRealTime;
        public string preProdAppIdRealTime;
    }
}
