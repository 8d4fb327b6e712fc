/*
 * Exercises the client library end to end against the local test server and database that the
 * SauronTest base provides. It covers data kept in the sqlite file, HTTP commands online and
 * offline, how errors are mapped, argument parsing, device-ID hashing, log filtering and upload,
 * downloads, and the websocket channel. Asynchronous work is driven through the base helpers:
 * StartWith sets the arguments, Run awaits a routine, and RunUntil pumps until a condition holds.
 * Send and StartOnline wrap the common sequences. Several tests call Server.Dispose partway
 * through to stop the backend, so that refused connections can be observed.
 */
using System;
using System.IO;
using NorviMex.Sauron;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.IFWebSocket;
using NorviMex.Sauron.Launcher;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using NorviMex.Sauron.Network.Command;
using NorviMex.Tools.Localization;
using UnityEngine;
using Xunit;

namespace NorviMex.Tests
{
    public class SauronClientTests : SauronTest
    {
        /// <summary>
        /// Test-only command built on DeleteCommand&lt;bool&gt; that takes the mail as a URL
        /// variable of the "logs" request; outputData holds the server's boolean reply.
        /// </summary>
        private class DELETE_UserLogs : DeleteCommand<bool>
        {
            public DELETE_UserLogs(string mail) { AddUrlVariable(mail); }
            public override string RequestURL => "logs";
        }

        /// <summary>
        /// An address the local server accepts logs for; other tests use a different address to get
        /// the 404 reply.
        /// </summary>
        private const string Mail = "alice@norvimex.example";

        /// <summary>
        /// Blocks until the command's completion callback runs, by capturing a flag in the lambda
        /// and polling it with RunUntil, so the assertions that follow see outputData or the error
        /// already filled in.
        /// </summary>
        private static void Send(Command command)
        {
            bool done = false;
            command.Send(() => done = true);
            RunUntil(() => done);
        }

        /// <summary>
        /// Sets the arguments first, then connects the local database, then initialises the HTTPS
        /// layer, awaiting each through Run, so that later commands go to the backend chosen by the
        /// arguments.
        /// </summary>
        private void StartOnline(params string[] args)
        {
            StartWith(args);
            Run(LocalDatabase.Connect());
            Run(HttpsNetwork.Initialise());
        }

        [Fact]
        public void LocalDataIsKeptInTheSqliteFileAcrossARestart()
        {
            // One value is written into each store: a shared property, two user rows, product data
            // and two reports. The database is then reconnected to show that the values came from
            // the file.
            Run(LocalDatabase.Connect());
            SharedData.SetPropertyInt("launches", 3, null);
            var user = new UserData("7");
            user.SetData("token", "abc", null);
            user.SetData("accountData", "{}", null);
            ProductLocalData.GetCurrent().SetData("OD_lastUsedDate", "123");
            ReportsData.AddReport("r1", "crash", null);
            ReportsData.AddReport("r2", "freeze", null);

            // The second Connect stands in for a restart, and the sqlite file must exist in the
            // database folder afterwards.
            Run(LocalDatabase.Connect());
            Assert.True(File.Exists(Path.Combine(DatabaseFolder, "sauron_prod.s3db")));
            int launches = 0;
            string token = null, date = null;
            string[] userRows = null, reports = null;
            // Nothing is pumped between these reads and the asserts, so the assertions only pass
            // if the getters call back before they return.
            SharedData.GetPropertyInt("launches", v => launches = v);
            // A fresh UserData with the same id "7" reads the rows stored under it, which are
            // token and accountData, hence the two rows below.
            user = new UserData("7");
            user.GetData("token", v => token = v);
            user.GetAllData(v => userRows = v);
            ProductLocalData.GetCurrent().GetData("OD_lastUsedDate", v => date = v);
            // r1 is deleted before listing, so only the second report remains; the list holds
            // report contents, not ids.
            ReportsData.DeleteReport("r1", null);
            ReportsData.GetAllReports(v => reports = v);
            Assert.Equal(3, launches);
            Assert.Equal("abc", token);
            Assert.Equal(2, userRows.Length);
            Assert.Equal("123", date);
            Assert.Equal(new[] { "freeze" }, reports);

            // Once deleted, a user key reads back as an empty string, and an integer property
            // falls back to the default passed as the third argument, -1 here.
            user.DeleteData("token", null);
            SharedData.DeleteProperty("launches", null);
            user.GetData("token", v => token = v);
            SharedData.GetPropertyInt("launches", v => launches = v, -1);
            Assert.Equal("", token);
            Assert.Equal(-1, launches);
        }

        [Fact]
        public void CommandsReturnTheServersDataOnlineAndTheCacheOffline()
        {
            // The online pass fetches product 50's version and posts one log; the local server
            // records logs per mail in order of arrival.
            StartOnline("--backendweb=local");
            var version = new GET_ProductVersion(50);
            var post = new POST_UserLogs(Mail, "first log");
            Send(version);
            Send(post);
            Assert.Equal("1.2.0.7", version.outputData.lastVersion);
            Assert.True(post.outputData);
            Assert.Equal(new[] { "first log" }, Server.Logs[Mail]);

            // Deleting the logs returns true with no error and removes the mail's entry from the
            // server.
            var delete = new DELETE_UserLogs(Mail);
            Send(delete);
            Assert.False(delete.HasError);
            Assert.True(delete.outputData);
            Assert.False(Server.Logs.ContainsKey(Mail));

            // Restarting with --offline makes IsOnline false, and commands are answered from the
            // cache filled during the online pass. Product 50, fetched above, returns the same
            // version, while 51, never fetched, comes back as an error.
            StartWith("--backendweb=local", "--offline");
            Run(HttpsNetwork.Initialise());
            Assert.False(HttpsNetwork.IsOnline());
            var cached = new GET_ProductVersion(50);
            var notCached = new GET_ProductVersion(51);
            Send(cached);
            Send(notCached);
            Assert.Equal("1.2.0.7", cached.outputData.lastVersion);
            Assert.True(notCached.HasError);
        }

        [Fact]
        public void ServerErrorsAndRefusedConnectionsComeBackAsRequestErrors()
        {
            // A rejection by the server is reported as a server error carrying the HTTP code and
            // the body's message key. Once the server is stopped, the same kind of request is
            // flagged as a network error instead.
            StartOnline("--backendweb=local");
            var unknownUser = new POST_UserLogs("nobody@norvimex.example", "log");
            var unknownProduct = new GET_ProductData(999);
            Send(unknownUser);
            Send(unknownProduct);
            Assert.True(unknownUser.RequestErrorData.IsServerError);
            Assert.Equal(404, unknownUser.RequestErrorData.Code);
            Assert.Equal("user.not.found", unknownUser.RequestErrorData.Message);
            Assert.Equal(404, unknownProduct.RequestErrorData.Code);

            Server.Dispose();
            var refused = new GET_ProductVersion(50);
            Send(refused);
            Assert.True(refused.RequestErrorData.IsNetworkError);
        }

        [Fact]
        public void OnlineCheckAsksTheChosenBackend()
        {
            // IsOnline reflects the last Initialise: it is true while the local backend answers,
            // and false after the server is disposed and the layer is initialised again.
            StartOnline("--backendweb=local");
            Assert.Equal(BackendType.Local, NetworkData.LocalData.Backend);
            Assert.True(HttpsNetwork.IsOnline());

            Server.Dispose();
            Run(HttpsNetwork.Initialise());
            Assert.False(HttpsNetwork.IsOnline());
        }

        [Fact]
        public void ArgumentsAreReadFromTheCommandLine()
        {
            // Valued arguments are read from --name=value, yet dirname=/opt/app is found as
            // IF_LAUNCHER_DIR without leading dashes. --factoryreset maps to RESET, --lang sets
            // the current language, and a bare --room with no value is not reported as present.
            StartWith("--token=abc", "--backendweb=dev", "--lang=french", "--offline", "dirname=/opt/app", "--room", "--factoryreset", "--space=12", "--photonappid=app1");
            Assert.True(ArgumentManager.IsArgumentPresent(ArgumentManager.ArgumentValued.TOKEN, out string token));
            Assert.True(ArgumentManager.IsArgumentPresent(ArgumentManager.ArgumentValued.BACKEND, out string backend));
            Assert.True(ArgumentManager.IsArgumentPresent(ArgumentManager.ArgumentValued.IF_LAUNCHER_DIR, out string dir));
            Assert.Equal(("abc", "dev", "/opt/app"), (token, backend, dir));
            Assert.Equal("french", LanguageManager.CurrentLanguage);
            Assert.True(ArgumentManager.IsArgumentPresent(ArgumentManager.Argument.OFFLINE));
            Assert.True(ArgumentManager.IsArgumentPresent(ArgumentManager.Argument.RESET));
            Assert.False(ArgumentManager.IsArgumentPresent(ArgumentManager.Argument.DATABASE));
            Assert.False(ArgumentManager.IsArgumentPresent(ArgumentManager.ArgumentValued.ROOM, out _));
            Assert.True(ArgumentManager.IsArgumentPresent(ArgumentManager.ArgumentValued.SPACE, out string space));
            Assert.True(ArgumentManager.IsArgumentPresent(ArgumentManager.ArgumentValued.PHOTON, out string photon));
            Assert.Equal(("12", "app1"), (space, photon));
        }

        [Fact]
        public void DeviceIdentityComesFromTheDatabaseAndIsHashed()
        {
            // The ID is stored under DeviceID and the database is reconnected. The cached raw ID
            // is then cleared by reflection, so LoadDeviceIDFromDB has to read the value back from
            // the file.
            Run(LocalDatabase.Connect());
            SharedData.SetPropertyString("DeviceID", "quest 2/42", null);

            Run(LocalDatabase.Connect());
            typeof(SystemApp).GetField("RAW_DEVICE_ID", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, ""); // a new run
            string loaded = null;
            SystemApp.LoadDeviceIDFromDB(v => loaded = v);
            Assert.Equal("quest 2/42", loaded);
            Assert.Equal("quest 2/42", SystemApp.GetRawDeviceID());
            // The backend form URL-escapes the raw ID, turning the space into %20 and the slash
            // into %2F; the three digests that follow are fixed expected values for this raw ID.
            Assert.Equal("quest%202%2F42", SystemApp.GetDeviceIDForBackend());
            Assert.Equal("857ac0f82bf1601a7f249c1509db5cba", SystemApp.GetDeviceID_MD5());
            Assert.Equal("d57b231d7052e000098d13cb9965f5a6e8c24dec", SystemApp.GetDeviceID_SHA1());
            Assert.Equal("94d257a5322847972e1f05d5c905f035ca8d1124206e3893c29f94b2846b6737", SystemApp.GetDeviceID_SHA256());
            // DateNow is Unix time in milliseconds, and one second of drift from the system clock
            // is allowed.
            Assert.InRange(SystemApp.DateNow - DateTimeOffset.Now.ToUnixTimeMilliseconds(), -1000, 1000);
        }

        [Fact]
        public void LogsAreFilteredByLevelAndUploaded()
        {
            StartOnline("--backendweb=local");
            // The history is cleared first so only this test's lines count; with the filter at
            // Warning, the Info line must not be recorded.
            IFLog.ClearHistory();
            IFLog.currentLogLevel = IFLog.FilterLevel.Warning;
            IFLog.Info = "hidden";
            IFLog.Warning = "careful";
            IFLog.Error = "broken";
            IFLog.currentLogLevel = IFLog.FilterLevel.Info;
            Assert.DoesNotContain("hidden", IFLog.History);
            // The snapshot is taken before uploading, and the server's first log for the mail must
            // equal it exactly, so the upload sends the whole history as one entry.
            string history = IFLog.History;

            bool uploaded = false;
            RequestError error = null;
            IFLog.UploadLogs(Mail, () => uploaded = true);
            // Both uploads run at once, and the unknown mail's 404 arrives through the error
            // callback; RunUntil waits for both outcomes.
            IFLog.UploadLogs("nobody@norvimex.example", null, e => error = e);
            RunUntil(() => uploaded && error != null);
            Assert.Equal(history, Server.Logs[Mail][0]);
            Assert.Equal(404, error.Code);
        }

        [Fact]
        public void FilesAndImagesAreDownloadedFromTheMediaUrl()
        {
            StartOnline("--backendweb=local");
            // missingImage starts as a real texture, so the null assertion below only passes if
            // the callback actually ran with null. The known file is byte-compared with the
            // server's copy.
            string saved = Path.Combine(DataPath, "downloads", "product-50.zip");
            bool? fileOk = null, missingOk = null;
            Texture2D image = null;
            bool imageDone = false, missingImageDone = false;
            Texture2D missingImage = new Texture2D(1, 1);
            HttpsNetwork.DownloadFile(NetworkData.MediaURL + "product-50.zip", saved, ok => fileOk = ok);
            HttpsNetwork.DownloadFile(NetworkData.MediaURL + "none.zip", Path.Combine(DataPath, "none.zip"), ok => missingOk = ok);
            HttpsNetwork.LoadImage(NetworkData.MediaURL + "product-50.png", t => { image = t; imageDone = true; });
            HttpsNetwork.LoadImage(NetworkData.MediaURL + "none.png", t => { missingImage = t; missingImageDone = true; });
            RunUntil(() => fileOk.HasValue && missingOk.HasValue && imageDone && missingImageDone);

            Assert.True(fileOk);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Server.DataFolder, "files", "product-50.zip")), File.ReadAllBytes(saved));
            Assert.Equal((16, 16), (image.width, image.height));
            Assert.False(missingOk);
            Assert.Null(missingImage);
        }

        [Fact]
        public void WebSocketCommandsReachTheirCallbacks()
        {
            string reply = null, error = null;
            bool closed = false;
            // The callback appends every reply, so both echoes can be checked in one string; the
            // second command is sent before the connection is up and must still arrive.
            Action<string> callback = json => reply += json;
            WebSocketNetwork.RegisterCallback("Echo", callback);
            WebSocketNetwork.SendCommand("{\"action\":\"echo\",\"n\":1}");
            WebSocketNetwork.SendCommand("{\"action\":\"echo\",\"n\":2}"); // while the first one connects
            RunUntil(() => reply != null && reply.Contains("\"n\":2"));
            Assert.True(WebSocketNetwork.IsConnected);
            Assert.Contains("\"status\":\"successful\"", reply);
            Assert.Contains("\"n\":1", reply);

            // The socket is closed and the test waits for the close callback before the callback
            // is unregistered.
            WebSocketNetwork.Close(code => closed = true);
            RunUntil(() => closed);
            WebSocketNetwork.UnregisterCallback("echo", callback);

            // With the server gone, Connect reports failure through its error callback and
            // IsConnected stays false.
            Server.Dispose();
            WebSocketNetwork.Connect(() => { }, e => error = e);
            RunUntil(() => error != null);
            Assert.False(WebSocketNetwork.IsConnected);
        }
    }
}
