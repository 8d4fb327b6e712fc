// Stand-in for Unity's UnityWebRequest: real HTTP through HttpClient (method, headers, upload, download to
// a buffer, a file or a texture, timeout); the request finishes inside the player loop, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4
        }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbDELETE = "DELETE";

        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private static readonly List<UnityWebRequest> s_InFlight = new List<UnityWebRequest>();

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private UnityWebRequestAsyncOperation m_Operation;
        private Task<(long code, byte[] body, string error, Result result)> m_Task;
        private CancellationTokenSource m_Cancel;
        private Result m_Result = Result.InProgress;

        public UnityWebRequest() { }

        public UnityWebRequest(string url) { this.url = url; }

        public UnityWebRequest(string url, string method) : this(url) { this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        /// <summary>
        /// Nothing in this stub reads this flag, so no Expect: 100-Continue header is ever sent,
        /// whereas Unity adds that header while the flag is true.
        /// </summary>
        public bool useHttpContinue { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public long responseCode { get; private set; }
        public string error { get; private set; }

        public bool isDone
        {
            get
            {
                Poll();
                return m_Result != Result.InProgress;
            }
        }

        public Result result
        {
            get
            {
                Poll();
                return m_Result;
            }
        }

        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public void SetRequestHeader(string name, string value) => m_RequestHeaders[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            m_Operation = new UnityWebRequestAsyncOperation();
            m_Cancel = new CancellationTokenSource();
            if (timeout > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            HttpRequestMessage message;
            try { message = BuildMessage(); }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is InvalidOperationException)
            {
                m_Task = Task.FromResult((0L, (byte[])null, "Cannot resolve destination host", Result.ConnectionError));
                s_InFlight.Add(this);
                return m_Operation;
            }
            m_Task = Send(message, m_Cancel.Token);
            s_InFlight.Add(this);
            return m_Operation;
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), new Uri(url));
            byte[] body = uploadHandler?.data;
            if (body != null)
            {
                message.Content = new ByteArrayContent(body);
                if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (KeyValuePair<string, string> header in m_RequestHeaders)
            {
                if (message.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
                if (message.Content == null) continue;
                message.Content.Headers.Remove(header.Key);
                message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return message;
        }

        private static async Task<(long, byte[], string, Result)> Send(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(message, token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    long code = (long)response.StatusCode;
                    if (code >= 400)
                        return (code, body, "HTTP/1.1 " + code + " " + response.ReasonPhrase, Result.ProtocolError);
                    return (code, body, null, Result.Success);
                }
            }
            catch (OperationCanceledException)
            {
                return (0L, null, "Request timeout", Result.ConnectionError);
            }
            catch (HttpRequestException e)
            {
                string error = e.InnerException is System.Net.Sockets.SocketException socket && socket.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
                return (0L, null, error, Result.ConnectionError);
            }
        }

        // Finishes the request on the main thread once its answer has come.
        private void Poll()
        {
            if (m_Result != Result.InProgress || m_Task == null || !m_Task.IsCompleted) return;
            var answer = m_Task.Result;
            s_InFlight.Remove(this);
            responseCode = answer.code;
            error = answer.error;
            if (answer.body != null)
            {
                if (downloadHandler != null && !downloadHandler.Receive(answer.body, answer.result == Result.Success))
                {
                    error = downloadHandler.error;
                    m_Result = Result.DataProcessingError;
                    m_Operation.Complete();
                    return;
                }
            }
            m_Result = answer.result;
            m_Operation.Complete();
        }

        internal static void PollAll()
        {
            foreach (UnityWebRequest request in s_InFlight.ToArray()) request.Poll();
        }

        internal static void AbortAll()
        {
            foreach (UnityWebRequest request in s_InFlight.ToArray()) request.m_Cancel?.Cancel();
            s_InFlight.Clear();
        }

        public void Abort()
        {
            m_Cancel?.Cancel();
            if (m_Result != Result.InProgress || m_Operation == null) return;
            s_InFlight.Remove(this);
            error = "Request aborted";
            m_Result = Result.ConnectionError;
            m_Operation.Complete();
        }

        public void Dispose()
        {
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

        // As Unity does, the string is URL-escaped and sent as a form.
        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] data = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(data) { contentType = "application/x-www-form-urlencoded" });
        }

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            byte[] boundary = GenerateBoundary();
            byte[] data = SerializeFormSections(multipartFormSections, boundary);
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(data) { contentType = "multipart/form-data; boundary=" + Encoding.UTF8.GetString(boundary) });
        }

        /// <summary>
        /// The boundary is 36 ASCII bytes: four dashes and then 32 hex digits from a new Guid.
        /// Unity's own boundary is 40 random bytes.
        /// </summary>
        public static byte[] GenerateBoundary() => Encoding.ASCII.GetBytes("----" + Guid.NewGuid().ToString("N"));

        public static byte[] SerializeFormSections(List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            string b = Encoding.UTF8.GetString(boundary);
            var stream = new MemoryStream();
            void Write(string s) { byte[] bytes = Encoding.UTF8.GetBytes(s); stream.Write(bytes, 0, bytes.Length); }
            foreach (IMultipartFormSection section in multipartFormSections)
            {
                Write("--" + b + "\r\nContent-Disposition: form-data; name=\"" + section.sectionName + "\"");
                if (section.fileName != null) Write("; filename=\"" + section.fileName + "\"");
                Write("\r\n");
                if (section.contentType != null) Write("Content-Type: " + section.contentType + "\r\n");
                Write("\r\n");
                byte[] data = section.sectionData ?? new byte[0];
                stream.Write(data, 0, data.Length);
                Write("\r\n");
            }
            Write("--" + b + "--\r\n");
            return stream.ToArray();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }
    }

    public class DownloadHandler : IDisposable
    {
        protected byte[] m_Data;

        public bool isDone { get; private set; }
        public string error { get; protected set; }
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);

        // Takes the body of the answer; false when it cannot be processed.
        internal bool Receive(byte[] body, bool success)
        {
            m_Data = body;
            bool ok = Process(body, success);
            isDone = true;
            return ok;
        }

        protected virtual bool Process(byte[] body, bool success) => true;

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string m_Path;

        public DownloadHandlerFile(string path) { m_Path = path; }

        protected override bool Process(byte[] body, bool success)
        {
            string dir = Path.GetDirectoryName(m_Path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllBytes(m_Path, body);
            m_Data = null;
            return true;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D m_Texture;

        public DownloadHandlerTexture() { }

        /// <summary>
        /// The flag is ignored here. In Unity, passing false makes the downloaded texture
        /// unreadable from scripts.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture => m_Texture;

        protected override bool Process(byte[] body, bool success)
        {
            if (!success) return true;
            m_Texture = new Texture2D(2, 2);
            if (m_Texture.LoadImage(body)) return true;
            error = "Failed to decode texture";
            m_Texture = null;
            return false;
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (!(www.downloadHandler is DownloadHandlerTexture handler)) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            return handler.texture;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);

        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        /// <summary>
        /// This is fixed at 1 here, whereas Unity's value reports the upload's progress from 0 to
        /// 1.
        /// </summary>
        public float progress => 1f;

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name;
            sectionData = data;
            this.fileName = fileName;
            this.contentType = contentType ?? "application/octet-stream";
        }

        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }
}
