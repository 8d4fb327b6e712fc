/*
 * Sends HTTP requests through UnityWebRequest for images, file downloads and GET, POST, multipart
 * POST and DELETE commands, and keeps the online state. Initialise applies the offline and backend
 * arguments, or may ask SharedData for the dev flag, then pings the website once to set the flag
 * that IsOnline reports. Each request adds a JWT authorization header and a session-id header when
 * those values are set. Apart from GET, each request polls its operation frame by frame until it
 * finishes or SetForceStopRequests(true) aborts it. For commands, ProcessResponse stores either
 * the output data or an error before the callback runs and the request is disposed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network.Command;
using NorviMex.Sauron.RightsManagement;
using UnityEngine;
using UnityEngine.Networking;

namespace NorviMex.Sauron.Network
{
    public static class HttpsNetwork
    {
        #region Variables

        /// <summary>
        /// Overrides the ping result in IsOnline; Initialise sets it from the offline argument, and
        /// callers can also set it.
        /// </summary>
        public static bool ForceOffline { get; set; } = false;

        /// <summary>
        /// Timeout in seconds for UnityWebRequest. SetTimeout changes it; the ping, image, GET,
        /// POST and DELETE requests use it, file downloads use 0 (no limit) and form posts use at
        /// least 360.
        /// </summary>
        private static int TIMEOUT = 30;

        /// <summary>
        /// Checked by the polling loops after each yield. It stays set until it is cleared, so
        /// every polled request started in the meantime aborts after its first frame.
        /// </summary>
        private static bool forceStopRequests = false;

        /// <summary>
        /// Result of the last DoOnlineCheck; false until that check completes.
        /// </summary>
        private static bool _IsOnline { get; set; } = false;

        private const string AUTORIZATION_NAME = "Authorization";

        /// <summary>
        /// Followed by SystemApp.DateNow when the ping URL is built.
        /// </summary>
        private const string ONLINE_CHECK_URL = "/ping?TIMESTAMP=";

        /// <summary>
        /// Reads through AUTHORIZATION_KEY, so the first check may load the key from PlayerPrefs.
        /// </summary>
        public static bool HasAuthorizationKey 
        {
            get
            {
                return !string.IsNullOrEmpty(AUTHORIZATION_KEY);
            }
        }

        private static bool HasPrivateAuthorizationKey
        {
            get
            {
                return !string.IsNullOrEmpty(PRIVATE_AUTHORIZATION_KEY);
            }
        }

        /// <summary>
        /// URL-escaped form of the key; for example a + or / in the key becomes %2B or %2F.
        /// </summary>
        public static string AUTHORIZATION_KEY_URI
        {
            get
            {
                return Uri.EscapeDataString(AUTHORIZATION_KEY);
            }
        }

        public static bool HasSessionId
        {
            get
            {
                return !string.IsNullOrEmpty(SESSION_ID);
            }
        }

        /// <summary>
        /// Sent as a header only when non-empty.
        /// </summary>
        public static string SESSION_ID { get; set; }

        /// <summary>
        /// Cached in memory. While the cache is empty, each read refills it from PlayerPrefs. The
        /// setter writes through to PlayerPrefs, so assigning an empty string clears both the cache
        /// and the stored key.
        /// </summary>
        public static string AUTHORIZATION_KEY
        {
            get
            {
                if (HasPrivateAuthorizationKey)
                {
                    return PRIVATE_AUTHORIZATION_KEY;
                }

                PRIVATE_AUTHORIZATION_KEY = PlayerPrefs.GetString(PLAYER_PREF_AUTHORIZATION_KEY, "");

                return PRIVATE_AUTHORIZATION_KEY;
            }
            set
            {
                PRIVATE_AUTHORIZATION_KEY = value;

                PlayerPrefs.SetString(PLAYER_PREF_AUTHORIZATION_KEY, PRIVATE_AUTHORIZATION_KEY);
            }
        }

        private static string PRIVATE_AUTHORIZATION_KEY = "";

        private const string URL_AUTHORIZATION_KEY_NAME = "authorization";

        private const string PLAYER_PREF_AUTHORIZATION_KEY = "AUTHORIZATION_KEY";

        private const string SESSION_ID_NAME = "X-Immersive-SessionId";

        #endregion

        #region Public Methods

        #region General

        /// <summary>
        /// A backend argument takes priority over SharedData, and an unrecognised value leaves the
        /// backend unchanged. Without the argument, SharedData is asked only when the launcher's
        /// DRM setting needs database access, and only a true answer changes the backend. The
        /// online check always runs last and receives Callback.
        /// </summary>
        public static async Task Initialise(Action Callback = null)
        {
            if (ArgumentManager.IsArgumentPresent(ArgumentManager.Argument.OFFLINE))
            {
                ForceOffline = true;
            }

            #region Backend

            if (ArgumentManager.IsArgumentPresent(ArgumentManager.ArgumentValued.BACKEND, out string backendType))
            {
                // Lower-cased first, so "DEV" or "Dev" also select the dev backend.
                backendType = backendType.ToLower();

                switch (backendType)
                {
                    case "dev":

                        IFLog.Info = "[BACKEND] Force dev backend by arg";
                        NetworkData.LocalData.Backend = BackendType.Dev;

                        break;
                    case "local":

                        IFLog.Info = "[BACKEND] Force local backend by arg";
                        NetworkData.LocalData.Backend = BackendType.Local;

                        break;
                    case "prod":

                        IFLog.Info = "[BACKEND] Force prod backend by arg";
                        NetworkData.LocalData.Backend = BackendType.Prod;

                        break;
                }
            }
            else
            {
                if(Launcher.ProductLauncher.GetLauncherData().DRMSettings.DRMToUse.NeedDataBaseAccess())
                {
                    // Turns SharedData's callback into an awaitable task, so Initialise does not
                    // reach the ping until SharedData has answered.
                    TaskCompletionSource<bool> waitResponse = new TaskCompletionSource<bool>();
                    SharedData.GetPropertyBool("isDevBackend", (isDev) =>
                    {
                        if (isDev)
                        {
                            IFLog.Info = "[BACKEND] Force dev backend by content provider database";
                            NetworkData.LocalData.backend = BackendType.Dev;
                        }

                        waitResponse.SetResult(true);
                    });

                    await waitResponse.Task;
                }                                                                   
            }

            #endregion

            await DoOnlineCheck(Callback);
        }

        /// <summary>
        /// Affects only requests created after the call, because each request reads TIMEOUT when it
        /// is built.
        /// </summary>
        public static void SetTimeout(int value)
        {
            TIMEOUT = value;
        }

        #endregion

        #region Online State

        /// <summary>
        /// Sends no authorization or session header and ignores the stop flag. Only a Success
        /// result counts as online, so an HTTP error status also marks the app offline. Callback
        /// runs after the request is disposed.
        /// </summary>
        private static async Task DoOnlineCheck(Action Callback)
        {
            UnityWebRequest unityWebRequest = UnityWebRequest.Get(NetworkData.WebsiteURL + ONLINE_CHECK_URL + SystemApp.DateNow);

            unityWebRequest.useHttpContinue = false;
            unityWebRequest.timeout = TIMEOUT;

            UnityWebRequestAsyncOperation operation = unityWebRequest.SendWebRequest();

            do
            {
                await Task.Yield();
            }
            while (!operation.isDone);

            _IsOnline = unityWebRequest.result == UnityWebRequest.Result.Success;

            IFLog.Info = "[HN] IS ONLINE : " + _IsOnline;

            if (!_IsOnline)
            {
                IFLog.Info = "[HN] Offline error : " + unityWebRequest.responseCode + " - " + unityWebRequest.error;
            }

            unityWebRequest.Dispose();
            Callback?.Invoke();
        }

        public static bool IsOnline()
        {
            // ForceOffline takes priority over a successful ping.
            if (ForceOffline)
            {
                return false;
            }

            return _IsOnline;
        }

        #endregion

        #region Download

        public static void SetForceStopRequests(bool value)
        {
            forceStopRequests = value;
        }

        public static void LoadImage(string completeURL, Action<Texture2D> callback)
        {
            ProcessLoadImage(completeURL, callback);
        }

        /// <summary>
        /// Declared async void, so LoadImage returns at once and the texture or null reaches
        /// callback later. If the stop flag is set, the loop breaks before completion and the
        /// result is read from the aborted request.
        /// </summary>
        private static async void ProcessLoadImage(string completeURL, Action<Texture2D> callback)
        {
            UnityWebRequest unityWebRequest = UnityWebRequestTexture.GetTexture(completeURL);

            unityWebRequest.timeout = TIMEOUT;

            if (HasAuthorizationKey)
            {
                unityWebRequest.SetRequestHeader(AUTORIZATION_NAME, "JWT " + AUTHORIZATION_KEY);
            }

            if (HasSessionId)
            {
                unityWebRequest.SetRequestHeader(SESSION_ID_NAME, SESSION_ID);
            }

            unityWebRequest.SetRequestHeader("content-type", "application/json");

            IFLog.Info = "[HN] Send Texture Request [" + completeURL + "]";

            UnityWebRequestAsyncOperation operation = unityWebRequest.SendWebRequest();

            do
            {
                await Task.Yield();

                if (forceStopRequests)
                {
                    unityWebRequest.Abort();
                    break;
                }
            }
            while (!operation.isDone);

            // Connection failures and HTTP error codes both lead to a null texture, and the
            // response body is logged.
            if (unityWebRequest.isNetworkError || unityWebRequest.isHttpError)
            {
                Log.IFLog.Error = "[HN] Network error on request Texture : " + unityWebRequest.responseCode + "\n" + unityWebRequest.error + "\n" + unityWebRequest.downloadHandler.text;

                callback?.Invoke(null);
            }
            else
            {
                callback?.Invoke(DownloadHandlerTexture.GetContent(unityWebRequest));
            }

            unityWebRequest.Dispose();
        }

        public static void DownloadFile(string completeURL, string savePath, Action<bool> callback)
        {
            ProcessDownloadFile(completeURL, savePath, callback);
        }

        /// <summary>
        /// Writes the body straight to savePath through DownloadHandlerFile. With timeout 0 there
        /// is no time limit, so apart from network failure only the stop flag cuts a long download
        /// short.
        /// </summary>
        private static async void ProcessDownloadFile(string completeURL, string savePath, Action<bool> callback)
        {
            UnityWebRequest unityWebRequest = UnityWebRequest.Get(completeURL);

            unityWebRequest.timeout = 0;

            if (HasAuthorizationKey)
            {
                unityWebRequest.SetRequestHeader(AUTORIZATION_NAME, "JWT " + AUTHORIZATION_KEY);
            }

            if (HasSessionId)
            {
                unityWebRequest.SetRequestHeader(SESSION_ID_NAME, SESSION_ID);
            }

            unityWebRequest.SetRequestHeader("content-type", "application/byte");

            unityWebRequest.downloadHandler = new DownloadHandlerFile(savePath);

            IFLog.Info = "[HN] Send File Request [" + completeURL + "]"+"\nsaveto:"+ savePath;

            UnityWebRequestAsyncOperation operation = unityWebRequest.SendWebRequest();

            do
            {
                await Task.Yield();

                if (forceStopRequests)
                {
                    unityWebRequest.Abort();
                    break;
                }
            }
            while (!operation.isDone);

            if (unityWebRequest.isNetworkError || unityWebRequest.isHttpError)
            {
                Log.IFLog.Error = "[HN] Network error on request : " + unityWebRequest.responseCode + "\n" + unityWebRequest.error;

                callback?.Invoke(false);
            }
            else
            {
                // On success the callback receives whether the file handler reports itself done,
                // rather than a plain true.
                callback?.Invoke(unityWebRequest.downloadHandler.isDone);
            }

            unityWebRequest.Dispose();
        }

        #endregion

        #region Commands

        #region GET

        public static void SendCommandGet<T>(GetCommand<T> cmd, Action callback)
        {
            ProcessGetCommand(cmd, callback);
        }

        /// <summary>
        /// Does not poll, so the stop flag never aborts a GET. The response is handled in the
        /// completed event. It also sends X-App-Version with Application.version.
        /// </summary>
        private static async void ProcessGetCommand<T>(GetCommand<T> cmd, Action callback)
        {
            UnityWebRequest request = new UnityWebRequest();

            request.url = cmd.GetCompleteURL();
            request.method = "GET";

            request.downloadHandler = new DownloadHandlerBuffer();

            request.timeout = TIMEOUT;

            if (HasAuthorizationKey)
            {
                request.SetRequestHeader(AUTORIZATION_NAME, "JWT " + AUTHORIZATION_KEY);
            }

            if (HasSessionId)
            {
                request.SetRequestHeader(SESSION_ID_NAME, SESSION_ID);
            }

            request.SetRequestHeader("content-type", "application/json");
            request.SetRequestHeader("X-App-Version", Application.version);

            IFLog.Info = "[HN] Send GET [" + cmd.RequestURL + "]" + "\n" + cmd.GetCompleteURL();

            // Response handling, the callback and disposal run inside the completion handler in
            // that order, so the command already holds its output or error when the callback reads
            // it.
            request.SendWebRequest().completed += (ao) =>
            {
                ProcessResponse(request, cmd);

                callback?.Invoke();

                request.Dispose();
            };
        }

        #endregion

        #region Post

        public static void SendCommandPost<I, T>(PostCommand<I, T> cmd, Action callback)
        {
            ProcessPostCommand(cmd, callback);
        }

        /// <summary>
        /// Waits one frame before building the request and two more before sending it.
        /// </summary>
        private static async void ProcessPostCommand<I, T>(PostCommand<I, T> cmd, Action callback)
        {
            await Task.Yield(); //Wait one frame

            UnityWebRequest request = new UnityWebRequest(cmd.GetCompleteURL(), "POST");

            byte[] bytes = cmd.GetBytesToSend();

            // The body is attached only when GetBytesToSend returns bytes; a null or empty array
            // sends a POST with no upload handler.
            if (bytes != null && bytes.Length > 0)
            {
                request.uploadHandler = new UploadHandlerRaw(bytes);
            }

            request.downloadHandler = new DownloadHandlerBuffer();

            request.timeout = TIMEOUT;

            if (HasAuthorizationKey)
            {
                request.SetRequestHeader(AUTORIZATION_NAME, "JWT " + AUTHORIZATION_KEY);
            }

            if (HasSessionId)
            {
                request.SetRequestHeader(SESSION_ID_NAME, SESSION_ID);
            }

            request.SetRequestHeader("content-type", "application/json");
            request.SetRequestHeader("X-App-Version", Application.version);

            IFLog.Info = "[HN] Send POST [" + cmd.RequestURL + "]" + "\n" + cmd.GetCompleteURL();

            await Task.Yield(); //Wait one frame
            await Task.Yield(); //Wait one frame

            UnityWebRequestAsyncOperation operation = request.SendWebRequest();

            do
            {
                await Task.Yield();

                if (forceStopRequests)
                {
                    request.Abort();
                    break;
                }
            }
            while (!operation.isDone);

            ProcessResponse(request, cmd);

            callback?.Invoke();

            request.Dispose();
        }

        #endregion

        #region Post Form

        public static void SendCommandPostForm<T>(PostCommandForm<T> cmd, Action callback)
        {
            ProcessPostCommandForm(cmd, callback);
        }

        /// <summary>
        /// Sends the bytes as a single multipart file part named file, with a PDF file name and
        /// content type; with no bytes the form is empty. UnityWebRequest.Post supplies the
        /// multipart body and its content type, so only the auth and session headers are added
        /// here.
        /// </summary>
        private static async void ProcessPostCommandForm<T>(PostCommandForm<T> cmd, Action callback)
        {
            await Task.Yield(); //Wait one frame

            var formData = new List<IMultipartFormSection>();

            byte[] bytes = cmd.GetBytesToSend();

            if (bytes != null && bytes.Length > 0)
            {
                formData.Add(new MultipartFormFileSection("file", bytes, "pdffile.pdf", "application/pdf"));
            }

            UnityWebRequest request = UnityWebRequest.Post(cmd.GetCompleteURL(), formData);

            // Form uploads get at least 360 seconds; a TIMEOUT of 30 becomes 360, while 600 stays
            // 600.
            request.timeout = Mathf.Max(TIMEOUT, 360);

            if (HasAuthorizationKey)
            {
                request.SetRequestHeader(AUTORIZATION_NAME, "JWT " + AUTHORIZATION_KEY);
            }

            if (HasSessionId)
            {
                request.SetRequestHeader(SESSION_ID_NAME, SESSION_ID);
            }

            IFLog.Info = "[HN] Send POST FORM[" + cmd.RequestURL + "]" + "\n" + cmd.GetCompleteURL();

            await Task.Yield(); //Wait one frame

            UnityWebRequestAsyncOperation operation = request.SendWebRequest();

            do
            {
                await Task.Yield();

                if (forceStopRequests)
                {
                    request.Abort();
                    break;
                }
            }
            while (!operation.isDone);

            ProcessResponse(request, cmd);

            callback?.Invoke();

            request.Dispose();
        }

        #endregion

        #region Common

        /// <summary>
        /// Every command kind reaches this method in its GetCommand&lt;I&gt; form. A network or
        /// HTTP error registers a network error with the status code. A 200 passes the body to the
        /// command's JSON setter. Any other status, such as 204, which is not an HTTP error,
        /// registers a server error.
        /// </summary>
        private static void ProcessResponse<I>(UnityWebRequest request, GetCommand<I> cmd)
        {
            if (request.isNetworkError || request.isHttpError)
            {
                cmd.RegisterError(new RequestErrorNetwork((int)request.responseCode, request.error));
                return;
            }
            else if (request.responseCode == 200)
            {
                // Without a download handler, a 200 leaves the command's output untouched and only
                // logs the code.
                if (request.downloadHandler != null)
                {
                    IFLog.Info = "[HN] Response data :\n" + request.downloadHandler.text;
                    cmd.SetOutputDataFromJSON(request.downloadHandler.text);
                }
                else
                {
                    IFLog.Info = "[HN] Response empty with code :\n" + request.responseCode;
                }
            }
            else
            {
                cmd.RegisterError(new RequestErrorServer((int)request.responseCode, "No data available"));
            }
        }

        public static void SendCommandDelete<T>(DeleteCommand<T> cmd, Action callback)
        {
            ProcessDeleteCommand(cmd, callback);
        }

        /// <summary>
        /// UnityWebRequest.Delete creates no download handler, so a buffer is added to let
        /// ProcessResponse read a body. Otherwise it follows the polled POST pattern, without the
        /// extra frame delays.
        /// </summary>
        private static async void ProcessDeleteCommand<T>(DeleteCommand<T> cmd, Action callback)
        {
            UnityWebRequest request = UnityWebRequest.Delete(cmd.GetCompleteURL());
            request.downloadHandler = new DownloadHandlerBuffer();
            request.timeout = TIMEOUT;

            if (HasAuthorizationKey)
            {
                request.SetRequestHeader(AUTORIZATION_NAME, "JWT " + AUTHORIZATION_KEY);
            }

            if (HasSessionId)
            {
                request.SetRequestHeader(SESSION_ID_NAME, SESSION_ID);
            }

            request.SetRequestHeader("content-type", "application/json");

            IFLog.Info = "[HN] Send Delete [" + cmd.RequestURL + "]" + "\n" + cmd.GetCompleteURL();

            UnityWebRequestAsyncOperation operation = request.SendWebRequest();

            do
            {
                await Task.Yield();

                if (forceStopRequests)
                {
                    request.Abort();
                    break;
                }
            }
            while (!operation.isDone);

            ProcessResponse(request, cmd);

            callback?.Invoke();

            request.Dispose();
        }

        #endregion

        #endregion

        #endregion
    }
}
