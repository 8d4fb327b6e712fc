/*
 * Keeps an in-memory list of logged errors together with product and device details, optionally
 * seeded from the private save, and serializes it to JSON for a private save, a dated public file
 * or a POST to a server. Rows are added by ErrorTool.Log through Push, and nothing here removes
 * them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace NorviMex.Tools.Errors
{
    public class ErrorHistory
    {
        [Serializable]
        struct HistoryRow
        {
            public string date;
            public string errorNumber;
            public string errorMessage;
            public string errorDetails;
        }

        [Serializable]
        struct PackedData
        {
            public int productId;
            public string deviceType;
            public string productVersion;
            public List<HistoryRow> logs;
        };

        private const string ERROR_FILE_LOCAL_NAME = "errors_log";
        private PackedData data;

        /// <summary>
        /// Starts with fresh data, so a missing or rejected save still leaves a usable history with
        /// productId -1.
        /// </summary>
        public ErrorHistory(bool loadLocalSave)
        {
            data = new PackedData()
            {
                productId = -1,
                productVersion = Application.version,
                deviceType = SystemInfo.deviceType.ToString(),
                logs = new List<HistoryRow>()
            };

            if (loadLocalSave)
            {
                string content = ErrorFileUtility.LoadFromPrivate(ERROR_FILE_LOCAL_NAME);
                if (!string.IsNullOrWhiteSpace(content))
                {
                    // check content is correct
                    PackedData tryData = JsonUtility.FromJson<PackedData>(content);
                    // A parse that yields no productVersion is treated as not a history and
                    // ignored.
                    if (!string.IsNullOrWhiteSpace(tryData.productVersion))
                    {
                        this.data = tryData;
                    }
                }
            }
        }

        public void SetProductID(int productID)
        {
            data.productId = productID;
        }


        public void Push(ErrorData errdata)
        {
            HistoryRow row = new HistoryRow() 
            {
                date = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString(),
                errorNumber = errdata.code.ToString(),
                errorMessage = errdata.message,
                errorDetails = "",
            };
            data.logs.Add(row);
        }

        public bool LocalSave()
        {
            // Compact JSON goes to errors_log.json under persistentDataPath on Windows and Linux,
            // or to PlayerPrefs elsewhere.
            return ErrorFileUtility.SaveToPrivate(ERROR_FILE_LOCAL_NAME, GetJSon(false));
        }

        public bool PublicSave()
        {
            // The file name joins the local date as yyyy_MM_dd, the product name and "_logs", and
            // the JSON is indented for reading.
            return ErrorFileUtility.SaveToPublic(DateTime.Now.ToString("yyyy_MM_dd") + "_" + Application.productName + "_logs", GetJSon(true));
        }


        /// <summary>
        /// Posts the compact JSON and reports true only when the request succeeds; it returns
        /// before the request finishes, so the result comes only through the callback.
        /// </summary>
        public async void SendToBackend(string url, Action<bool> Callback)
        {
            // the JSON as it is, not URL-encoded as a form
            var request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(GetJSon(false))));
            request.SetRequestHeader("content-type", "application/json");
            var _operation = request.SendWebRequest();

            do
                await Task.Yield();
            while (!_operation.isDone);

            if (request.result != UnityWebRequest.Result.Success)
            {
                Callback?.Invoke(false);
            }
            else
            {
                Callback?.Invoke(true);
            }
            request.Dispose();
        }

        public string GetJSon(bool beautiful)
        {
            return JsonUtility.ToJson(data, beautiful);
        }
    }
}
