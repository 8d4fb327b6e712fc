/*
 * Supplies the backend and media base URLs from a settings asset that is loaded on first access.
 * Every read rebuilds the URL from the current Backend, so a backend switch applies to the next
 * request.
 */
using UnityEngine;

namespace NorviMex.Sauron.Network
{
    public static class NetworkData
    {
        private static ScriptableNetworkData _data;

        public const string TEMP_DATA_FILE_NAME = "NetworkData";

        public static ScriptableNetworkData LocalData
        {
            get
            {
                if (_data == null)
                    LoadLocalData();
                return _data;
            }
        }

        private static void LoadLocalData()
        {
            ScriptableNetworkData asset = Resources.Load<ScriptableNetworkData>("Sauron/NetworkData");
            // Instantiate makes a runtime copy, so changing Backend while running leaves the
            // project asset untouched. If the asset is missing, an instance with the field
            // defaults is used instead.
            if (asset != null)
                _data = GameObject.Instantiate(asset);
            if(_data == null)
                _data = ScriptableObject.CreateInstance<ScriptableNetworkData>();
        }

        /// <summary>
        /// Indexed by the Backend value cast to int; the empty entries add no subdomain.
        /// </summary>
        private static string[] backendString = new string[] { "", "dev", "preprod", "" };

        private static string CurrentBackend { get { return backendString[(int)LocalData.Backend]; } }

        public static string WebsiteURL
        {
            get
            {
                if (LocalData.Backend == BackendType.Local)
                {
                    string port = LocalData.LOCAL_PORT;
                    // An empty port is left out entirely, while "3000" becomes ":3000".
                    if (!string.IsNullOrEmpty(port))
                        port = ":" + port;
                    return LocalData.LOCAL_PROTOCOL + "://" + LocalData.LOCAL_ADDRESS + port + '/' + LocalData.WEBSITE_ADD;
                }
                string backend = CurrentBackend;
                if (!string.IsNullOrEmpty(backend))
                    backend += '.';
                return LocalData.WEBSITE_PROTOCOL + "://" + backend + LocalData.WEBSITE_ADDRESS + '/' + LocalData.WEBSITE_ADD;
            }
        }

        public static string MediaURL
        {
            get
            {
                if (LocalData.Backend == BackendType.Local)
                {
                    string port = LocalData.LOCAL_PORT;
                    if (!string.IsNullOrEmpty(port))
                        port = ":" + port;
                    return LocalData.LOCAL_PROTOCOL + "://" + LocalData.LOCAL_ADDRESS + port + '/' + LocalData.WEBSITE_ADD +"/download/";
                }
                string backend = CurrentBackend;
                if (!string.IsNullOrEmpty(backend))
                    backend += '.';

                // Remote media uses MEDIA_ADDRESS alone, without WEBSITE_ADD, while the local case
                // reuses the site path plus /download/.
                return LocalData.WEBSITE_PROTOCOL + "://" + backend + LocalData.MEDIA_ADDRESS;
            }
        }

        public static System.Uri WebsiteURI
        {
            get
            {
                // Throws UriFormatException when the assembled string is not a valid absolute URI.
                return new System.Uri(WebsiteURL);
            }
        }

    }
}
