// Stand-in for the NorviMex back-end server (the platform's REST back end and the local websocket service).
// It listens on http://localhost:<port>/: REST under /backend, answering in the back end's envelope
// {err, message, data} (err 0 = ok), and a websocket at the root. Its data comes from its own folder
// (backend-data beside the program): users.json (sign-in), products.json, files/ (the products' files) and drm-version.json (the licence app's last release).
// Sign-in gives a session token made from the user's credentials; requests send it as "Authorization: JWT <token>".
// Licence, licence-link and product-authorisation answers always refuse. Each endpoint is one line of the route table in the constructor.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace NorviMex.Backend
{
    public sealed class BackendServer : IDisposable
    {
        public const int DefaultPort = 5080;

        private readonly HttpListener listener = new HttpListener();
        private readonly List<(string method, string[] pattern, Func<Call, Answer> handler)> routes = new List<(string, string[], Func<Call, Answer>)>();
        private readonly JsonArray users;
        private readonly JsonArray products;

        public int Port { get; }
        public string DataFolder { get; }
        public string Url => "http://localhost:" + Port + "/backend";

        /// <summary>The logs users uploaded, by mail.</summary>
        public ConcurrentDictionary<string, List<string>> Logs { get; } = new ConcurrentDictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The monitoring reports received, as sent.</summary>
        public ConcurrentQueue<string> Monitoring { get; } = new ConcurrentQueue<string>();

        public BackendServer(int port = DefaultPort, string dataFolder = null)
        {
            Port = port;
            DataFolder = dataFolder ?? Path.Combine(AppContext.BaseDirectory, "backend-data");
            users = (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(DataFolder, "users.json")));
            products = (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(DataFolder, "products.json")));

            Route("GET", "ping", c => Answer.Wrapped(DateTimeOffset.Now.ToUnixTimeMilliseconds(), "pong"));
            Route("GET", "product/last-version/{id}", c => FindProduct(c["id"]) is JsonNode p ? Answer.Plain(new JsonObject { ["lastVersion"] = p["lastVersion"]?.GetValue<string>() }) : Answer.NotFound("product.not.found"));
            Route("GET", "product/{id}", c => FindProduct(c["id"]) is JsonNode p ? Answer.Plain(p.DeepClone()) : Answer.NotFound("product.not.found"));
            Route("GET", "download/{file}", c => DownloadFile(c["file"]));
            Route("POST", "logs/{mail}", c => FindUser(c["mail"]) == null ? Answer.Error(404, "user.not.found") : StoreLogs(c["mail"], c.Body));
            Route("DELETE", "logs/{mail}", c => Answer.Wrapped(Logs.TryRemove(c["mail"], out _)));
            Route("GET", "drm/product-authorized/{id}/{activate}", c => RefuseLicence());
            Route("POST", "drm/login", c => SignIn(c.Body));
            Route("GET", "drm/account", c => users.FirstOrDefault(u => "JWT " + Token(u) == c.Authorization) is JsonNode u ? Answer.Wrapped(Account(u)) : Answer.Error(401, "bad.token"));
            Route("POST", "drm/product-auth", c => RefuseLicence());
            Route("POST", "drm/monitoring", c => { Monitoring.Enqueue(c.Body); return Answer.Wrapped(true); });
            Route("GET", "drm/licences/{device}/{type}", c => RefuseLicence());
            Route("POST", "drm/licence-link", c => RefuseLicence());
            Route("GET", "drm/version", c => Answer.Wrapped(JsonNode.Parse(File.ReadAllText(Path.Combine(DataFolder, "drm-version.json")))));
            Route("POST", "drm/forgot-password", c => ForgotPassword(c.Body));
        }

        private void Route(string method, string pattern, Func<Call, Answer> handler) => routes.Add((method, pattern.Split('/'), handler));

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            listener.Prefixes.Add("http://localhost:" + Port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            try
            {
                if (context.Request.IsWebSocketRequest)
                {
                    await ServeWebSocket(context);
                    return;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                Answer answer = Dispatch(context.Request.HttpMethod, context.Request.Url.AbsolutePath, body, context.Request.Headers["Authorization"]);
                Console.WriteLine("[backend] " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> " + answer.Status);
                context.Response.KeepAlive = false;
                context.Response.StatusCode = answer.Status;
                context.Response.ContentType = answer.ContentType;
                context.Response.ContentLength64 = answer.Body.Length;
                await context.Response.OutputStream.WriteAsync(answer.Body, 0, answer.Body.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("[backend] " + e.Message);
                context.Response.Abort();
            }
        }

        private Answer Dispatch(string method, string path, string body, string authorization)
        {
            const string root = "/backend/";
            if (!path.StartsWith(root)) return Answer.NotFound("not.found");
            string[] segments = path.Substring(root.Length).TrimEnd('/').Split('/').Select(WebUtility.UrlDecode).ToArray();
            foreach (var route in routes)
            {
                if (route.method != method || route.pattern.Length != segments.Length) continue;
                var values = new Dictionary<string, string>();
                bool match = true;
                for (int i = 0; i < segments.Length && match; i++)
                {
                    if (route.pattern[i].StartsWith("{")) values[route.pattern[i].Trim('{', '}')] = segments[i];
                    else match = route.pattern[i] == segments[i];
                }
                if (match) return route.handler(new Call(values, body, authorization));
            }
            return Answer.NotFound("not.found");
        }

        private JsonNode FindProduct(string id) => products.FirstOrDefault(p => p["id"].ToString() == id);

        private JsonNode FindUser(string mail) => users.FirstOrDefault(u => string.Equals(u["mail"].GetValue<string>(), mail, StringComparison.OrdinalIgnoreCase));

        private Answer DownloadFile(string file)
        {
            string path = Path.Combine(DataFolder, "files", file);
            if (Path.GetFileName(file) != file || !File.Exists(path)) return Answer.NotFound("file.not.found");
            return new Answer(200, File.ReadAllBytes(path), file.EndsWith(".png") ? "image/png" : "application/octet-stream");
        }

        // The body is the history as a JSON string.
        private Answer StoreLogs(string mail, string body)
        {
            string logs;
            try { logs = JsonSerializer.Deserialize<string>(body); }
            catch (JsonException) { return Answer.Error(400, "logs.not.a.string"); }
            Logs.AddOrUpdate(mail, _ => new List<string> { logs }, (_, list) => { lock (list) list.Add(logs); return list; });
            return Answer.Wrapped(true);
        }

        private static Answer RefuseLicence() => Answer.Error(403, "licence.refused");

        // The body is {mail, password}; a user of users.json gets {token, account}.
        private Answer SignIn(string body)
        {
            JsonNode input;
            try { input = JsonNode.Parse(body); }
            catch (JsonException) { return Answer.Error(400, "login.not.json"); }
            JsonNode user = FindUser(input?["mail"]?.ToString() ?? "");
            if (user == null || user["password"].GetValue<string>() != input["password"]?.ToString()) return Answer.Error(401, "Wrong mail or password.");
            return Answer.Wrapped(new JsonObject { ["token"] = Token(user), ["account"] = Account(user) });
        }

        // The body is {mail}; a user of users.json is sent a new-password mail.
        private Answer ForgotPassword(string body)
        {
            JsonNode input;
            try { input = JsonNode.Parse(body); }
            catch (JsonException) { return Answer.Error(400, "forgot.not.json"); }
            return FindUser(input?["mail"]?.ToString() ?? "") == null ? Answer.Error(404, "No account for this mail.") : Answer.Wrapped(true);
        }

        private static string Token(JsonNode user) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(user["mail"] + ":" + user["password"])));

        private static JsonObject Account(JsonNode user) => new JsonObject { ["id"] = user["id"].GetValue<int>(), ["mail"] = user["mail"].GetValue<string>(), ["groupBundleName"] = user["groupBundleName"].GetValue<string>() };

        // ---- websocket: each message {action, …} is answered {action, status: "successful", received: message} ----

        private async Task ServeWebSocket(HttpListenerContext context)
        {
            WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            Console.WriteLine("[backend] websocket opened");
            byte[] buffer = new byte[8192];
            while (socket.State == WebSocketState.Open)
            {
                var message = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    message.Write(buffer, 0, result.Count);
                }
                while (!result.EndOfMessage);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    break;
                }
                byte[] reply = Encoding.UTF8.GetBytes(AnswerSocket(Encoding.UTF8.GetString(message.ToArray())));
                await socket.SendAsync(new ArraySegment<byte>(reply), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            Console.WriteLine("[backend] websocket closed");
        }

        private static string AnswerSocket(string text)
        {
            JsonNode received = null;
            try { received = JsonNode.Parse(text); }
            catch (JsonException) { }
            if (received is JsonObject request && request["action"] is JsonValue action && action.TryGetValue(out string name))
                return new JsonObject { ["action"] = name, ["status"] = "successful", ["received"] = request.DeepClone() }.ToJsonString();
            return new JsonObject { ["action"] = "error", ["status"] = "error", ["message"] = "the message names no action" }.ToJsonString();
        }

        // ---- a request and its answer ----

        private sealed class Call
        {
            private readonly Dictionary<string, string> values;

            public Call(Dictionary<string, string> values, string body, string authorization)
            {
                this.values = values;
                Body = body;
                Authorization = authorization;
            }

            public string this[string name] => values[name];
            public string Body { get; }
            public string Authorization { get; }
        }

        private sealed class Answer
        {
            public Answer(int status, byte[] body, string contentType)
            {
                Status = status;
                Body = body;
                ContentType = contentType;
            }

            public int Status { get; }
            public byte[] Body { get; }
            public string ContentType { get; }

            private static Answer Json(int status, JsonNode node) => new Answer(status, Encoding.UTF8.GetBytes(node.ToJsonString()), "application/json");

            public static Answer Plain(JsonNode data) => Json(200, data);

            public static Answer Wrapped<T>(T data, string message = "") => Json(200, new JsonObject { ["err"] = 0, ["message"] = message, ["data"] = data as JsonNode ?? JsonValue.Create(data) });

            public static Answer Error(int err, string message) => Json(200, new JsonObject { ["err"] = err, ["message"] = message, ["data"] = null });

            public static Answer NotFound(string message) => Json(404, new JsonObject { ["err"] = 404, ["message"] = message, ["data"] = null });
        }
    }
}
