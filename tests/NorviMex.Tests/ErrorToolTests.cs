/*
 * Exercises the error tool end to end in the running engine. It covers logging with placeholder
 * filling, the queued 2D panel with its Continue and Quit buttons, checkable error assets and
 * their callbacks, catalogue lookups in ErrorProvider, the VR panel driven by controller commands,
 * and saving, exporting and sending the error history. Network checks run against LocalServer
 * instances on free local ports, so their results come from real HTTP answers. Assets loaded
 * through Checkable are edited in place, and scenes started afterwards see those edits.
 * Asynchronous answers are awaited by advancing PlayerLoopStandIn until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using NorviMex.Example;
using NorviMex.Tools.Errors;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace NorviMex.Tests
{
    public class ErrorToolTests : EngineTest
    {
        /// <summary>A page on this machine: answers every request with the status and keeps the last body it received.</summary>
        private sealed class LocalServer : IDisposable
        {
            /// <summary>
            /// Listens only on Url; the loop below stops when Dispose closes it.
            /// </summary>
            private readonly HttpListener m_Listener = new HttpListener();
            /// <summary>
            /// A free port for each instance lets several servers run at once, as the tests with a
            /// 200 and a 404 server do.
            /// </summary>
            public readonly string Url = "http://localhost:" + NorviMex.Backend.BackendServer.FreePort() + "/";
            /// <summary>
            /// Written by the background loop and read by the test after it has waited for the
            /// client's callback, so it holds the body of the latest finished request.
            /// </summary>
            public string LastBody;

            public LocalServer(int status)
            {
                m_Listener.Prefixes.Add(Url);
                m_Listener.Start();
                // Serves requests one at a time on a pool thread until the listener is closed.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        HttpListenerContext context;
                        // Closing the listener makes the pending GetContextAsync throw, and
                        // catching that is the loop's only way out.
                        try { context = await m_Listener.GetContextAsync(); }
                        catch (Exception) { return; }
                        // The body is read before the status is set and the response closed, so
                        // LastBody is already in place when the client sees the answer.
                        LastBody = new StreamReader(context.Request.InputStream).ReadToEnd();
                        context.Response.StatusCode = status;
                        context.Response.Close();
                    }
                });
            }

            public void Dispose() => m_Listener.Close();
        }

        /// <summary>
        /// Holds the text of every Unity log message seen since this test object was built, filled
        /// by the handler added in the constructor.
        /// </summary>
        private readonly List<string> m_Logs = new List<string>();

        public ErrorToolTests()
        {
            Application.logMessageReceived += (text, stack, type) => m_Logs.Add(text);
        }

        private static T Checkable<T>(string name, string inspector = null) where T : ErrorInstanceCheckable
        {
            var asset = Resources.Load<T>("ErrorTool/ErrorsCheckable/" + name);
            // FromJsonOverwrite changes only the fields named in the JSON, and it changes the
            // loaded asset itself. The new values are therefore seen by anything else that uses
            // this asset during the run, including checks run by scenes started later.
            if (inspector != null) JsonUtility.FromJsonOverwrite(inspector, asset);
            return asset;
        }

        /// <summary>The text the 2D error panel shows in one of its fields (null when the panel is not shown).</summary>
        private static string Panel(string field) => Host.Find<Text>("PB_DISPLAY_UI(Clone)/Panel/" + field)?.text;

        private static bool Check(ErrorInstanceCheckable checkable)
        {
            bool? result = null;
            // The checkable answers through a callback that may arrive on a later frame. RunUntil
            // advances the player loop until it has answered, with 20f as the limit passed in, and
            // the assertion fails with the asset's name if it never does.
            checkable.IsErrorExisting(r => result = r);
            Assert.True(PlayerLoopStandIn.RunUntil(() => result.HasValue, 20f), checkable.name + " never answered");
            return result.Value;
        }

        [Fact]
        public void LogFillsKeysShowsQueuesContinuesAndQuitsOnForcedExit()
        {
            // The interface mode set on these settings later in this test is put back to
            // Everything before the forced-exit part.
            ErrorTool.Settings = Resources.Load<ErrorGlobalSettings>("ErrorTool/ErrorGlobalSettings");
            // Keys match whatever their case or surrounding percent signs: "name" fills %NAME% and
            // "%N%" fills %n%. This gives "Hello Ann, 3 left", as the message assertion shows.
            var dyn = new DynamicValue("name", "Ann");
            dyn.Push("%N%", "3");
            ErrorTool.Log(new ErrorData { code = "T-1", message = "Hello %NAME%, %n% left", externalLink = "https://help" }, dyn);
            // A second error logged while the first is shown is queued behind it rather than
            // replacing it. It is already in the history JSON checked below.
            ErrorTool.Log(new ErrorData { code = "T-2", message = "Second" });
            // One frame lets the panel appear before its fields are read.
            PlayerLoopStandIn.Frame();

            Assert.Equal("T-1", Panel("Title"));
            Assert.Equal("Hello Ann, 3 left", Panel("Message"));
            Assert.Equal("https://help", Panel("Link/Text"));
            Assert.Contains(m_Logs, l => l.StartsWith("T-1 - Hello Ann, 3 left"));
            Assert.Contains("\"errorNumber\":\"T-2\"", ErrorTool.History.GetJSon(false));

            // Continue brings up the queued T-2, which has no link, so no link text is found.
            Host.Click("PB_DISPLAY_UI(Clone)/Panel/Continue");
            Assert.Equal("T-2", Panel("Title"));
            Assert.Null(Panel("Link/Text"));
            // The last Continue, plus one frame, closes the panel and clears IsErrorDisplayed.
            Host.Click("PB_DISPLAY_UI(Clone)/Panel/Continue");
            PlayerLoopStandIn.Frame();
            Assert.Null(Panel("Title"));
            Assert.False(ErrorTool.IsErrorDisplayed);

            ErrorTool.Settings.InterfaceMode = ErrorTool.UIMode.None; // no panel: each error is logged at once
            ErrorTool.Log(new ErrorData { code = "T-4", message = "First" });
            ErrorTool.Log(new ErrorData { code = "T-5", message = "Next" });
            // Only the later log is checked, since both are written at once without waiting for a
            // panel.
            Assert.Contains(m_Logs, l => l.StartsWith("T-5 - Next"));
            Assert.False(ErrorTool.IsErrorDisplayed);
            ErrorTool.Settings.InterfaceMode = ErrorTool.UIMode.Everything;

            var prefab = Resources.Load<ErrorInterface>("PB_DISPLAY_UI"); // a panel whose root child is what shows
            // Reflection sets the prefab's private root field to its Panel child. The change is
            // made on the loaded prefab, so the instance created for T-3 carries it.
            typeof(ErrorInterface).GetField("root", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prefab, prefab.transform.Find("Panel").gameObject);
            ErrorTool.Log(new ErrorData { code = "T-3", message = "Fatal", forceExit = true });
            Assert.Equal("T-3", Panel("Title"));
            // A forced-exit error offers no Continue button, so Quit is the only button used, and
            // it sets QuitRequested.
            Assert.Null(Host.Find<Button>("PB_DISPLAY_UI(Clone)/Panel/Continue"));
            Host.Click("PB_DISPLAY_UI(Clone)/Panel/Quit");
            Assert.True(PlayerLoopStandIn.QuitRequested);
        }

        [Fact]
        public void HasErrorLogsOnlyWhatItsFormSaysIsAnError()
        {
            var checkResults = new List<bool>();
            // With a checkable, the callback gets true when the error exists and false for a null
            // checkable. The Boolean asset reports an error, so the list reads true, then false.
            ErrorTool.HasError(Checkable<ErrorCheckBoolean>("Boolean"), checkResults.Add);
            ErrorTool.HasError((ErrorInstanceCheckable)null, checkResults.Add);
            Assert.Equal(new[] { true, false }, checkResults);

            // The Func form treats true as success and logs nothing for it, while false and a null
            // delegate both count as an error and are logged under the given code.
            Assert.False(ErrorTool.HasError(() => true, new ErrorData { code = "F-OK", message = "" }));
            Assert.True(ErrorTool.HasError(() => false, new ErrorData { code = "F-FALSE", message = "" }));
            Assert.True(ErrorTool.HasError((Func<bool>)null, new ErrorData { code = "F-NULL", message = "" }));
            // The Action form counts an error only when the action throws.
            Assert.False(ErrorTool.HasError(() => { }, new ErrorData { code = "A-OK", message = "" }));
            Assert.True(ErrorTool.HasError((Action)(() => throw new InvalidOperationException()), new ErrorData { code = "A-THROW", message = "" }));

            string history = ErrorTool.History.GetJSon(false);
            // Only the failures reach the history, plus ex-001, which the Boolean checkable logged
            // above.
            foreach (string code in new[] { "ex-001", "F-FALSE", "F-NULL", "A-THROW" }) Assert.Contains("\"" + code + "\"", history);
            foreach (string code in new[] { "F-OK", "A-OK" }) Assert.DoesNotContain("\"" + code + "\"", history);
            // The first logged error is the one on screen; the others wait in the queue.
            Assert.Equal("ex-001", Panel("Title"));
        }

        [Fact]
        public void ProviderFindsCatalogueEntriesByCodeOrNameAndIgnoresUnknownOnes()
        {
            // Codes are looked up without regard to case: sr-003 and SR-003 find the same entry,
            // and MSG fills its placeholder.
            Assert.True(ErrorProvider.TriggerErrorByCode("sr-003", new DynamicValue("MSG", "timeout")));
            Assert.Equal("Could not check the product licence (timeout).", Panel("Message"));
            // The panel must be dismissed before the next error can be read from it.
            Host.Click("Continue");
            Assert.True(ErrorProvider.TriggerErrorByCode("SR-003", new DynamicValue("MSG", "refused")));
            Assert.Equal("Could not check the product licence (refused).", Panel("Message"));
            Host.Click("Continue");

            Assert.True(ErrorProvider.TriggerErrorByName("SR-004", new DynamicValue("MSG", "Product 7")));
            Assert.Equal("No valid licence for Product 7. Get support from NorviMex.", Panel("Message"));
            Host.Click("Continue");

            bool? silent = null, unknown = null, shown = null;
            // The silent check returns true because the code is known, and it hands the check's
            // own result to the callback without showing a panel.
            Assert.True(ErrorProvider.CheckErrorByCodeSilent("ex-001", r => silent = r));
            Assert.True(silent);
            Assert.False(ErrorTool.IsErrorDisplayed);
            // An unknown code returns false and the callback gets false. Triggering by an unknown
            // code or name also returns false and shows nothing.
            Assert.False(ErrorProvider.CheckErrorByCode("XX-999", r => unknown = r));
            Assert.False(unknown);
            Assert.False(ErrorProvider.TriggerErrorByCode("XX-999"));
            Assert.False(ErrorProvider.TriggerErrorByName("Nothing"));
            Assert.False(ErrorTool.IsErrorDisplayed);

            // The non-silent check of the same entry shows its panel with the Boolean asset's
            // message.
            Assert.True(ErrorProvider.CheckErrorByCode("ex-001", r => shown = r));
            Assert.True(shown);
            Assert.Equal("[TEST] boolean is checked (true)", Panel("Message"));
        }

        [Fact]
        public void StartChecksRunAfterTheFirstSceneLoads()
        {
            using (var backend = new LocalServer(500))
            {
                // Points the asset's WEBSITE field at the 500 server before the scene starts, so
                // the check run at start-up fails with that status.
                Checkable<ErrorCheckImmersiveBackend>("ImmersiveBackend", "{\"WEBSITE\":\"" + backend.Url + "backend/ping?TIMESTAMP=\"}");
                Start("events");
                // Waits for the NET-001 panel produced by the failed start-up check; its message
                // carries the HTTP status line.
                Assert.True(PlayerLoopStandIn.RunUntil(() => Panel("Title") == "NET-001"));
                Assert.StartsWith("Could not reach norvimex.example (HTTP/1.1 500", Panel("Message"));
            }
        }

        [Fact]
        public void BuiltInChecksReportFromTheirRealInput()
        {
            float battery = SystemInfo.batteryLevel;
            // The battery check is an error only for a level from 0 to 0.2.
            // SystemInfo.batteryLevel is -1 when the level is unknown, which counts as no error.
            Assert.Equal(battery >= 0f && battery <= 0.2f, Check(Checkable<ErrorCheckBattery>("Battery")));
            // The internet check reports an error only when the engine says the network is not
            // reachable.
            Assert.Equal(Application.internetReachability == NetworkReachability.NotReachable, Check(Checkable<ErrorCheckInternet>("Internet")));
            Assert.False(Check(Checkable<ErrorCheckPermission>("Permission")));
            var boolean = Checkable<ErrorCheckBoolean>("Boolean");
            Assert.True(Check(boolean));
            // The first dynamic value holds the checked boolean as text.
            Assert.Equal("true", boolean.GetDynamicValue().GetArray()[0].value);

            using (var site = new LocalServer(200))
            using (var missing = new LocalServer(404))
            {
                // A 200 answer means no error.
                var website = Checkable<ErrorCheckWebsite>("Website", "{\"website\":\"" + site.Url + "\"}");
                Assert.False(Check(website));
                // Pointing the same asset at a path on the 404 server makes the check report an
                // error. Its two dynamic values are the status line and the requested URL.
                JsonUtility.FromJsonOverwrite("{\"website\":\"" + missing.Url + "page\"}", website);
                Assert.True(Check(website));
                DynamicValue.Double[] values = website.GetDynamicValue().GetArray();
                Assert.Equal("HTTP/1.1 404 Not Found", values[0].value);
                Assert.Equal(missing.Url + "page", values[1].value);

                // The back-end check passes when the ping URL answers 200.
                var backend = Checkable<ErrorCheckImmersiveBackend>("ImmersiveBackend", "{\"WEBSITE\":\"" + site.Url + "backend/ping?TIMESTAMP=\"}");
                Assert.False(Check(backend));
                // A fresh free port with nothing listening gives a connection failure, and that
                // failure's message becomes the first dynamic value.
                JsonUtility.FromJsonOverwrite("{\"WEBSITE\":\"http://localhost:" + NorviMex.Backend.BackendServer.FreePort() + "/ping?TIMESTAMP=\"}", backend);
                Assert.True(Check(backend));
                Assert.Equal("Cannot connect to destination host", backend.GetDynamicValue().GetArray()[0].value);
            }
        }

        [Fact]
        public void ErrorCheckerChecksItsErrorOnStartAndTheWebsiteIsTheBackEndsPing()
        {
            using (var site = new LocalServer(200))
            using (var backend = new NorviMex.Backend.BackendServer(NorviMex.Backend.BackendServer.FreePort()))
            {
                backend.Start();
                // The back-end check is pointed at the 200 server so it passes during start-up,
                // while the website asset is moved onto the running BackendServer's port.
                Checkable<ErrorCheckImmersiveBackend>("ImmersiveBackend", "{\"WEBSITE\":\"" + site.Url + "\"}");
                var website = Checkable<ErrorCheckWebsite>("Website");
                JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(website).Replace(":5080/", ":" + backend.Port + "/"), website); // the asset's route on this back end
                // The errors scene checks its error on start, and ex-001 is what appears.
                Start("errors");
                Assert.Equal("ex-001", Panel("Title"));

                // While the back end runs, its ping answers and the website check finds no error.
                Assert.False(Check(website));
                backend.Dispose();
                // The CheckWebsite checker is asked again after the back end is stopped. Continue
                // then clears ex-001, and RunUntil waits for the EX-001 panel.
                Host.Find<ErrorChecker>("CheckWebsite").IsErrorExisting();
                Host.Click("Continue");
                RunUntil(() => Panel("Title") == "EX-001");
            }
        }

        [Fact]
        public void VrPanelMutesControllersAndClosesOnTheFirstRelease()
        {
            var host = new Host();
            // The grip is pressed before the error appears, so its later release belongs to a
            // press made before the panel.
            host.Execute("press left grip");
            ErrorTool.Log(new ErrorData { code = "VR-1", message = "In VR" });
            // While the VR panel is shown, controller inputs are disabled and ErrorShownInVR is
            // set.
            Assert.False(VALSARIO_ControllerEvents.InputsEnabled);
            Assert.True(ErrorInterfaceVR.ErrorShownInVR);
            PlayerLoopStandIn.RunFrames(6);

            // Releasing that earlier grip leaves the panel open. The trigger press and release
            // made while the panel is shown is what closes it and turns inputs back on.
            host.Execute("release left grip");
            PlayerLoopStandIn.RunFrames(2);
            Assert.Equal("VR-1", Panel("Title"));
            host.Execute("press right trigger");
            PlayerLoopStandIn.RunFrames(2);
            host.Execute("release right trigger");
            PlayerLoopStandIn.RunFrames(2);
            Assert.Null(Panel("Title"));
            Assert.True(VALSARIO_ControllerEvents.InputsEnabled);
            Assert.False(ErrorInterfaceVR.ErrorShownInVR);

            // For a forced-exit error, pressing and releasing the right primary button requests
            // quit.
            ErrorTool.Log(new ErrorData { code = "VR-2", message = "Fatal", forceExit = true });
            PlayerLoopStandIn.RunFrames(6);
            host.Execute("press right primary");
            PlayerLoopStandIn.RunFrames(2);
            host.Execute("release right primary");
            PlayerLoopStandIn.RunFrames(2);
            Assert.True(PlayerLoopStandIn.QuitRequested);
        }

        [Fact]
        public void HistorySavesLoadsExportsAndSendsForReal()
        {
            string desktop = Path.Combine(DataPath, "Desktop");
            Directory.CreateDirectory(desktop);
            // Points the desktop folder at a folder under DataPath so the exported file can be
            // read back; the finally block clears the variable again.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
            try
            {
                // Passing false builds a history without loading. Passing true, below, loads the
                // one saved to the private folder, which is why it contains product 42 and H-1.
                var history = new ErrorHistory(false);
                history.SetProductID(42);
                history.Push(new ErrorData { code = "H-1", message = "Saved" });
                // LocalSave writes errors_log.json under DataPath, and LoadFromPrivate reads the
                // same text back by that name without the extension.
                Assert.True(history.LocalSave());
                Assert.True(File.Exists(Path.Combine(DataPath, "errors_log.json")));
                string loaded = new ErrorHistory(true).GetJSon(false);
                Assert.Contains("\"productId\":42", loaded);
                Assert.Contains("\"errorNumber\":\"H-1\"", loaded);
                Assert.Equal(history.GetJSon(false), ErrorFileUtility.LoadFromPrivate("errors_log"));

                // PublicSave exports GetJSon(true) to the desktop. The file is named from today's
                // date in yyyy_MM_dd form, the product name and _logs.json.
                Assert.True(history.PublicSave());
                string exported = Path.Combine(desktop, DateTime.Now.ToString("yyyy_MM_dd") + "_" + Application.productName + "_logs.json");
                Assert.Equal(history.GetJSon(true), File.ReadAllText(exported));

                using (var backend = new LocalServer(200))
                {
                    var sent = new List<bool>();
                    // One send goes to the live server and one to a free port with nothing on it.
                    // The callbacks can come in either order, so the test waits for both, then
                    // checks for one true and one false.
                    history.SendToBackend(backend.Url + "logs", sent.Add);
                    history.SendToBackend("http://localhost:" + NorviMex.Backend.BackendServer.FreePort() + "/logs", sent.Add);
                    Assert.True(PlayerLoopStandIn.RunUntil(() => sent.Count == 2));
                    Assert.Contains(true, sent);
                    Assert.Contains(false, sent);
                    // The live server received GetJSon(false) as the request body.
                    Assert.Equal(history.GetJSon(false), backend.LastBody);
                }
            }
            finally { Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null); }
        }
    }
}
