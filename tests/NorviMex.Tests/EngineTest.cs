/*
 * Base class for tests that run the engine. Its constructor points the persistent data path at a
 * new temporary folder and relaunches: the player loop is reset, the product's static fields are
 * set back by reflection, and the example's scenes are registered. Helpers drive the player loop
 * until a task or condition is met, assert positions and boot a scene. Dispose resets the loop and
 * deletes the folder. Parallel runs are turned off for the whole assembly because every test
 * shares the loop and these statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using NorviMex.Example;
using NorviMex.Sauron.Launcher;
using NorviMex.Sauron.Network;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Errors;
using NorviMex.Tools.Hands;
using NorviMex.Tools.UI;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorviMex.Tests
{
    /// <summary>Each test starts from a fresh engine, with its own persistent data folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own GUID-named folder.
        /// </summary>
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "norvimex-tests", Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            // The variable is set before Relaunch, so anything that reads the persistent path
            // during start-up sees this folder. ErrorToolTests expects errors_log.json to be saved
            // here.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Relaunch();
        }

        /// <summary>What a start of the program does first: a fresh loop, fresh statics, the example's scenes.</summary>
        protected static void Relaunch()
        {
            PlayerLoopStandIn.Reset();
            ReloadDomain();
            Scenes.RegisterAll();
        }

        // Unity reloads the scripts at each play: the product's statics start afresh.
        protected static void ReloadDomain()
        {
            // Each field is looked up by its exact name. After a rename, GetField gives null and
            // SetValue throws, which breaks the constructor of every test.
            Fresh(typeof(NorviMex.Tools.Localization.LanguageManager), ("_currentLanguage", null), ("LanguageChanged", null));
            // ErrorHistory(true) reads the saved log (see
            // HistorySavesLoadsExportsAndSendsForReal), so the history starts from the current
            // data folder.
            Fresh(typeof(ErrorTool), ("<History>k__BackingField", new ErrorHistory(true)), ("<IsErrorDisplayed>k__BackingField", false),
                ("errorQueue", new List<ErrorData>()), ("_settings", null), ("uiInterface", null), ("sceneInterface", null), ("eventSystem", null));
            Fresh(typeof(ErrorProvider), ("IsLoaded", false));
            Fresh(typeof(NorviMex.Sauron.Sauron), ("<IsInitialised>k__BackingField", false), ("<ImmersiveDRM>k__BackingField", null),
                ("<EnableLocalUpdate>k__BackingField", false), ("<_coroutineRunner>k__BackingField", null));
            Fresh(typeof(ImmersiveDRM), ("<USER_DATABASE>k__BackingField", null), ("<LICENSE_DATABASE>k__BackingField", null), ("<MAIL>k__BackingField", null));
            Fresh(typeof(DRMManager), ("_instance", null));
            Fresh(typeof(ProductLauncher), ("<launcherData>k__BackingField", null), ("currentProduct", null), ("selfUpdater", null));
            Fresh(typeof(HttpsNetwork), ("PRIVATE_AUTHORIZATION_KEY", ""));
            Fresh(typeof(NorviMex.Sauron.SystemApp), ("RAW_DEVICE_ID", ""), ("<RAW_SAVED_DB_DEVICE_ID>k__BackingField", null));
            Fresh(typeof(CYDATOBeacon), ("CurrentBeaconType", BeaconType.Launcher));
            Fresh(typeof(CYDATO_InGameEvent), ("InGameEvents", new List<CYDATO_InGameEvent>()), ("ActiveEvents", new List<int>()));
            Fresh(typeof(UIMainMenuManager), ("changed", false));
            // The VR error panel turns this off. Setting it back keeps a test that ended with a
            // panel open from muting the controllers in the next one.
            VALSARIO_ControllerEvents.InputsEnabled = true;
            Fresh(typeof(HandsManager), ("_localController", null), ("_networkControllers", new Dictionary<int, HandsController>()));
            ((System.Collections.IList)typeof(HandsManager).GetField("_handCommands", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            Fresh(typeof(AppLicense), ("OnAccountChanged", null), ("OnDeviceIDChanged", null), ("<IS_DEVELOPER_MODE>k__BackingField", false),
                ("<DEVICE_ID>k__BackingField", null), ("<USER_MAIL>k__BackingField", null), ("<IsConnected>k__BackingField", false));
            NetworkData.LocalData.backend = Resources.Load<ScriptableNetworkData>("Sauron/NetworkData").backend; // the licence app switches it
        }

        /// <summary>
        /// Sets each named static field, public or not. Null values are passed as they are.
        /// </summary>
        protected static void Fresh(Type type, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields)
                type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
        }

        // The back end's ping at start is not part of the rig's jobs (its error panel would mute the controllers).
        protected static void SkipBackendPingAtStart()
        {
            JsonUtility.FromJsonOverwrite("{\"onAppStartCheck\":false}", Resources.Load<ErrorInstanceCheckable>("ErrorTool/ErrorsCheckable/ImmersiveBackend"));
        }

        /// <summary>Runs frames until the task ends (its continuations resume inside the loop).</summary>
        protected static void Run(Task task)
        {
            // On timeout RunUntil returns false and the assertion fails. Otherwise GetResult
            // rethrows the task's own exception, not an AggregateException.
            Assert.True(PlayerLoopStandIn.RunUntil(() => task.IsCompleted), "the task did not end");
            task.GetAwaiter().GetResult();
        }

        protected static void RunUntil(Func<bool> condition) => Assert.True(PlayerLoopStandIn.RunUntil(condition), "timed out");

        /// <summary>
        /// With the default tolerance, (0, 1.6, 0) against (0, 1.6005, 0) is at distance 0.0005 and
        /// passes.
        /// </summary>
        protected static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
            => Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);

        /// <summary>The vector seen from above.</summary>
        protected static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        /// <summary>Starts a scene of the example, as the program does, and runs its first frame.</summary>
        protected static void Start(string scene)
        {
            PlayerLoopStandIn.Boot(scene);
            // The single frame runs the scene's first updates before the test looks at it.
            PlayerLoopStandIn.Frame();
        }

        public void Dispose()
        {
            // The loop is reset before the folder is deleted.
            PlayerLoopStandIn.Reset();
            // A missing folder throws DirectoryNotFoundException, which is an IOException. A
            // folder that cannot be removed is therefore left behind instead of failing the test.
            try { Directory.Delete(DataPath, true); }
            catch (IOException) { }
        }
    }
}
