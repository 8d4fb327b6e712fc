/*
 * Drives the launcher start-up and the DRM layer against the local test server. It covers the boot
 * events, sign-in through the credentials form and the stored token, licence checks against the
 * backend and local licence rows, DRM selection from serialized launcher settings, monitoring, and
 * product queries. The helpers chain in order: StoreDeviceID writes the ID before StartLauncher
 * boots the scene, SignIn fills the form once it appears, and Connected waits for sign-in and the
 * licence request that follows. Check turns callback-style DRM calls into an int for comparison
 * with error codes, and Use rebuilds DRMManager from a LauncherData built from JSON.
 */
using System;
using System.IO;
using NorviMex.Example;
using NorviMex.Sauron;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Launcher;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Errors;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>012's start (the launcher scene: CYDATO starts Sauron, and the credentials UI), its DRMs and product launcher.</summary>
    public class SauronLauncherTests : SauronTest
    {
        /// <summary>
        /// Set by the initialisation-done listener and reset on each StartLauncher, so a restart
        /// waits for its own event.
        /// </summary>
        private bool initialised;
        /// <summary>
        /// Error code from the failure event; -1 means no failure yet, which is why the wait tests
        /// failure &gt;= 0.
        /// </summary>
        private int failure = -1;

        /// <summary>Starts the launcher scene (with --backendweb=local) and waits for Sauron's start to end.</summary>
        private void StartLauncher()
        {
            StartWith("--backendweb=local");
            initialised = false;
            // Listeners are added before Boot so that events raised during the boot reach them.
            Get.Event.AddListener(new OnSauronInitialisationDone(), e => initialised = true);
            Get.Event.AddListener(new OnSauronInitialisationFailed(), e => failure = e.errorCode);
            PlayerLoopStandIn.Boot("launcher");
            // Returns on either outcome, and each test then asserts which one happened.
            RunUntil(() => initialised || failure >= 0);
        }

        /// <summary>Quits and starts the program again (same database and preferences).</summary>
        private void Restart()
        {
            Relaunch();
            StartLauncher();
        }

        private static void SignIn(string password)
        {
            // The Mail field only exists once the credentials UI is up, so the wait comes first;
            // the form controls are found and driven by object name.
            RunUntil(() => Host.Find<InputField>("Mail") != null);
            Host.Type("Mail", "alice@norvimex.example");
            Host.Type("Password", password);
            Host.Click("SignIn");
        }

        /// <summary>
        /// The device ID as the licence app (013) stores it on the device. Without it, the monitoring CYDATO sends after its
        /// licence check throws on a PC, inside the licence database's reader, which then stays open and locks the database.
        /// </summary>
        private void StoreDeviceID()
        {
            Run(LocalDatabase.Connect());
            SharedData.SetPropertyString("DeviceID", "quest-7");
        }

        /// <summary>Waits for the sign-in, then for the licence check that CYDATO runs after it.</summary>
        private static void Connected() => RunUntil(() => NorviMex.Sauron.Sauron.IsConnected() && !NorviMex.Sauron.Sauron.IsRequestRunning());

        /// <summary>Runs a DRM check: int.MaxValue when it lets through, otherwise the error's code.</summary>
        private static int Check(Action<Action, Action<RequestError>> check)
        {
            int code = -1;
            // Success stores int.MaxValue, kept apart from the codes asserted here, and failure
            // stores the error's code; -1 means no answer yet.
            check(() => code = int.MaxValue, e => code = e.Code);
            RunUntil(() => code != -1);
            return code;
        }

        [Fact]
        public void StartReadsTheSettingsArgumentsAndDatabaseThenSetsUpTheDRM()
        {
            StartLauncher();
            Assert.True(initialised && NorviMex.Sauron.Sauron.IsInitialised);
            Assert.Equal(BackendType.Local, NetworkData.LocalData.Backend);
            Assert.True(HttpsNetwork.IsOnline());
            // Start also sets the log filter to Info, creates the sqlite file, selects the
            // immersive DRM, and takes product 50 from the launcher data.
            Assert.Equal(IFLog.FilterLevel.Info, IFLog.currentLogLevel);
            Assert.True(File.Exists(Path.Combine(DatabaseFolder, "sauron_prod.s3db")));
            Assert.True(DRMManager.Instance.GetCurrentlyUsedDRM(out IDRM drm));
            Assert.Same(drm, NorviMex.Sauron.Sauron.ImmersiveDRM);
            Assert.Equal(50, ProductLauncher.CurrentProductID);
            Assert.True(NorviMex.Sauron.Sauron.EnableLocalUpdate);
        }

        [Fact]
        public void ABrokenDatabaseFailsTheStartWith401()
        {
            // The file exists but holds plain text, so start fails: the failure event carries 401
            // and IsInitialised stays false.
            Directory.CreateDirectory(DatabaseFolder);
            File.WriteAllText(Path.Combine(DatabaseFolder, "sauron_prod.s3db"), "this is not a database, but it is long enough to be read as one");
            StartLauncher();
            Assert.Equal(401, failure);
            Assert.False(NorviMex.Sauron.Sauron.IsInitialised);
        }

        [Fact]
        public void SignInAsksCredentialsOnceThenUsesTheStoredToken()
        {
            StoreDeviceID();
            StartLauncher();
            bool noAccount = false, account = true;
            // SR-006 reports true before sign-in and false after it, as the final assert checks.
            ErrorProvider.CheckErrorByCodeSilent("SR-006", e => noAccount = e);
            SignIn("wrong");
            // A wrong password leaves the form up and writes its message into Credentials/Message,
            // so the wait is on that text becoming non-empty.
            RunUntil(() => Host.Find<Text>("Credentials/Message").text != "");
            Assert.Equal("Wrong mail or password.", Host.Find<Text>("Credentials/Message").text);
            Assert.False(NorviMex.Sauron.Sauron.IsConnected());

            SignIn("alice-pass");
            Connected();
            // After a correct sign-in the form is gone and the immersive DRM holds account ID 1.
            Assert.Null(Host.Find<InputField>("Mail"));
            Assert.Equal(1, NorviMex.Sauron.Sauron.ImmersiveDRM.ACCOUNT_ID);
            ErrorProvider.CheckErrorByCodeSilent("SR-006", e => account = e);
            Assert.True(noAccount && !account);

            // After the restart, the stored token signs in without showing the form again, and the
            // account data still carries the same mail.
            Restart();
            Connected();
            Assert.Null(Host.Find<InputField>("Mail"));
            Assert.Equal("alice@norvimex.example", NorviMex.Sauron.Sauron.ImmersiveDRM.accountData.Value.mail);

            bool signedOut = false;
            // Signing out clears the token stored for user 1, which then reads back as an empty
            // string.
            NorviMex.Sauron.Sauron.Disconnect(() => signedOut = true);
            RunUntil(() => signedOut);
            Assert.False(NorviMex.Sauron.Sauron.IsConnected());
            string token = null;
            new UserData("1").GetData("token", t => token = t);
            Assert.Equal("", token);
        }

        [Fact]
        public void DRMStarterSignsInOnStartAndFiresItsEvents()
        {
            StoreDeviceID();
            StartLauncher();
            SignIn("alice-pass");
            Connected();

            // a scene of its own: a DRMStarter, which signs in on Start while Sauron starts
            PlayerLoopStandIn.Reset();
            // The starter's listeners are attached after BuildScene returns but before Initialise,
            // so the connection raised during its sign-in reaches them.
            ReloadDomain();
            bool connected = false, disconnected = false;
            DRMStarter starter = null;
            PlayerLoopStandIn.BuildScene(() => starter = Scenes.Create("Starter").AddComponent<DRMStarter>());
            starter.OnConnected.AddListener(() => connected = true);
            starter.OnDisconnected.AddListener(() => disconnected = true);
            NorviMex.Sauron.Sauron.Initialise();
            RunUntil(() => connected);
            starter.TryLogout();
            RunUntil(() => disconnected);
            Assert.False(DRMManager.Instance.IsConnected());
        }

        [Fact]
        public void TheBackendRefusesTheLicenceAndNoLocalLicenceUnlocks()
        {
            StartLauncher();
            SignIn("alice-pass");
            Connected();
            // The backend grants no licence and no local licence rows exist, so both the active
            // and the passive check end with the unknown-offline code.
            Assert.Equal(ErrorCode.INVALID_LICENSE_UNKNOWN_OFFLINE, Check(NorviMex.Sauron.Sauron.IsAuthorized));
            Assert.Equal(ErrorCode.INVALID_LICENSE_UNKNOWN_OFFLINE, Check(NorviMex.Sauron.Sauron.IsAuthorizedPassive));
        }

        [Fact]
        public void LocalLicencesMustBeUsableAndInTheirDatesForThisProduct()
        {
            StartLauncher();
            SignIn("alice-pass");
            Connected();
            // Times are Unix milliseconds, so a day is 86,400,000. Each added licence is wrong in
            // one way: 1 covers only product 51, 2 starts tomorrow, 3 ended yesterday, and 4 is
            // current but cannot be used.
            long now = SystemApp.DateNow, day = 86400000;
            var licences = ImmersiveDRM.LICENSE_DATABASE;
            licences.AddLicense(new LicenseData { id = 1, authorizedProducts = new[] { 51 }, canBeUsed = true, beginDate = now - day, endDate = now + day });
            // A licence for another product does not count, so the result stays unknown.
            Assert.Equal(ErrorCode.INVALID_LICENSE_UNKNOWN_OFFLINE, Check(NorviMex.Sauron.Sauron.IsAuthorized));
            licences.AddLicense(new LicenseData { id = 2, product = new LicenseData.Product { id = 50 }, canBeUsed = true, beginDate = now + day, endDate = now + 2 * day });
            // A licence that has not started yet is also ignored, and the result stays unknown.
            Assert.Equal(ErrorCode.INVALID_LICENSE_UNKNOWN_OFFLINE, Check(NorviMex.Sauron.Sauron.IsAuthorized));
            licences.AddLicense(new LicenseData { id = 3, authorizedProducts = new[] { 50 }, canBeUsed = true, beginDate = now - 2 * day, endDate = now - day });
            // An ended licence for product 50 changes the result to expired.
            Assert.Equal(ErrorCode.INVALID_LICENSE_EXPIRED_OFFLINE, Check(NorviMex.Sauron.Sauron.IsAuthorized));
            licences.AddLicense(new LicenseData { id = 4, authorizedProducts = new[] { 50 }, canBeUsed = false, beginDate = now - day, endDate = now + day });
            // With the expired licence still stored, a current but unusable one makes the passive
            // check report inactive.
            Assert.Equal(ErrorCode.INVALID_LICENSE_INACTIVE_OFFLINE, Check(NorviMex.Sauron.Sauron.IsAuthorizedPassive));
            licences.DeleteLicense(4);
            string[] rows = null;
            licences.GetAllRawData(r => rows = r);
            // Four rows were added and one deleted, which leaves three.
            Assert.Equal(3, rows.Length);

            // Once signed out, the check fails with the not-initialised code, even though licence
            // rows are stored.
            NorviMex.Sauron.Sauron.Disconnect(null);
            RunUntil(() => !NorviMex.Sauron.Sauron.IsConnected());
            Assert.Equal(ErrorCode.USERDATABASE_NOT_INITIALIZED, Check(NorviMex.Sauron.Sauron.IsAuthorized));
        }

        /// <summary>Sets up DRMManager with the DRM settings of these serialized fields, as LData would hold them.</summary>
        private static IDRM Use(string drmSettings)
        {
            LauncherData data = ScriptableObject.CreateInstance<LauncherData>();
            // The JSON sets both product IDs to 50 and embeds drmSettings as _drmSettings. The
            // instance then goes into ProductLauncher's launcherData backing field, so Init reads
            // these settings.
            JsonUtility.FromJsonOverwrite("{\"oculusProdProductId\":50,\"oculusDevProductId\":50,\"_drmSettings\":" + drmSettings + "}", data);
            Fresh(typeof(ProductLauncher), ("<launcherData>k__BackingField", data));
            DRMManager.Instance.Init();
            DRMManager.Instance.GetCurrentlyUsedDRM(out IDRM drm);
            return drm;
        }

        [Fact]
        public void OfflineAndViveportRefuseAndNoDRMLetsEverythingThrough()
        {
            Run(LocalDatabase.Connect());
            // OfflineDRM refuses login with 404 and authorisation with 20.
            Assert.IsType<OfflineDRM>(Use("{\"_drmToUse\":\"OfflineDRM\"}"));
            Assert.Equal(404, Check(DRMManager.Instance.Login));
            Assert.Equal(20, Check(DRMManager.Instance.IsAuthorized));

            // The three serialized lists are parallel by index over _DRMListSerialized 0 to 4.
            // Only index 2 holds argument names and values (a project ID and key), and the other
            // four are empty lists. Login with these values fails with 403 and leaves the manager
            // disconnected.
            const string none = "{\"_innerList\":[]}", viveportNames = "{\"_innerList\":[\"Project ID\",\"Project Key\"]}", viveportValues = "{\"_innerList\":[\"app-1\",\"key-1\"]}";
            Assert.IsType<ViveportDRM>(Use("{\"_drmToUse\":\"ViveportDRM\",\"_DRMListSerialized\":[0,1,2,3,4],"
                + "\"_argumentNameListsSerialized\":[" + string.Join(",", none, none, viveportNames, none, none) + "],"
                + "\"_argumentValueListsSerialized\":[" + string.Join(",", none, none, viveportValues, none, none) + "]}"));
            Assert.Equal(403, Check(DRMManager.Instance.Login));
            Assert.False(DRMManager.Instance.IsConnected());

            // NoDRM lets login and authorisation through and reports itself connected.
            Assert.IsType<NoDRM>(Use("{\"_drmToUse\":\"NoDRM\"}"));
            Assert.Equal(int.MaxValue, Check(DRMManager.Instance.Login));
            Assert.Equal(int.MaxValue, Check(DRMManager.Instance.IsAuthorized));
            Assert.True(DRMManager.Instance.IsConnected());
        }

        [Fact]
        public void AuthorizedProductsAndMonitoringReachTheBackend()
        {
            StoreDeviceID();
            StartLauncher();
            SignIn("alice-pass");
            Connected();
            RequestError refused = null;
            bool sent = false;
            // The authorised-products request must come back refused with 403; its success
            // callback fails the test if it is ever called.
            NorviMex.Sauron.Sauron.ImmersiveDRM.GetAuthorizedProducts(products => Assert.Fail("no product is authorised"), e => refused = e);
            NorviMex.Sauron.Sauron.ImmersiveDRM.SendMonitoring(MonitoringType.RumLog, "started", () => sent = true);
            RunUntil(() => refused != null && sent);
            Assert.Equal(403, refused.Code);
            // Single selects the one record carrying this buildMessage; the report holds the
            // device ID stored above and product 50.
            string report = Assert.Single(Server.Monitoring, r => r.Contains("\"buildMessage\":\"started\"")); // CYDATO sends its own at start
            Assert.Contains("\"deviceId\":\"quest-7\",\"productId\":50", report);
            Assert.Contains("\"monitoringType\":\"RumLog\"", report);
            Assert.Contains("\"buildMessage\":\"started\"", report);
        }

        [Fact]
        public void ProductLauncherRegistersTheProductAndComparesVersions()
        {
            StartLauncher();
            InstalledProduct[] installed = null;
            // Start registers exactly one installed product, 50, whose installation path is the
            // folder that contains the data path.
            ProductLauncher.GetInstalledProducts(p => installed = p, null);
            Assert.Equal(50, Assert.Single(installed).id);
            Assert.Equal(Path.GetDirectoryName(Application.dataPath), installed[0].installationPath);

            bool? update = null, uninstalled = null;
            RequestError notInstalled = null;
            // All three requests run at once. The update check returns true, uninstalling 51,
            // which is not installed, returns false, and installing 999, unknown to the backend,
            // fails with 404.
            ProductLauncher.CheckSelfUpdate(u => update = u);
            ProductLauncher.UninstallProduct(51, ok => uninstalled = ok);
            ProductLauncher.InstallProduct(999, p => Assert.Fail("the back end has no product 999"), e => notInstalled = e);
            RunUntil(() => update.HasValue && uninstalled.HasValue && notInstalled != null);
            Assert.True(update); // 1.0.0 here, 1.2.0.7 on the back end
            Assert.False(uninstalled);
            Assert.Equal(404, notInstalled.Code);
        }
    }
}
