/*
 * Starts the licence scene against the test's server and drives its panels by typing and clicking
 * through Host, reading stored values back through callback getters. Boot points the local network
 * data and the ImmersiveBackend error check at the server, then waits until the spinner is gone
 * and a device id is set. Restart relaunches and boots again, so whatever the last run stored is
 * read back in the new one. Every Unity log message's text goes into logs, which the licence list
 * test counts to know when refusals have come in. A panel counts as shown when its Container
 * exists under Interface.
 */
using System.Collections.Generic;
using System.Linq;
using NorviMex.Example;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Network;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Errors;
using NorviMex.Tools.Localization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>013's licence manager, started as the licence scene with --backendweb=local.</summary>
    public class LicenceAppTests : SauronTest
    {
        /// <summary>
        /// Filled by the constructor's handler with each message's text, in arrival order; the
        /// stack trace and log type are dropped.
        /// </summary>
        private readonly List<string> logs = new List<string>();

        /// <summary>
        /// Subscribed when the test instance is built, before Boot, so messages from the start
        /// itself are recorded too.
        /// </summary>
        public LicenceAppTests() => Application.logMessageReceived += (text, stack, type) => logs.Add(text);

        /// <summary>Starts the licence scene (the settings point Prod at the test's server) and waits for its start to end.</summary>
        private void Boot()
        {
            // Set before the scene starts, so its network data already points at the test's server
            // port.
            NetworkData.LocalData.WEBSITE_ADDRESS = "localhost:" + Server.Port;
            NetworkData.LocalData.LOCAL_PORT = Server.Port.ToString();
            Resources.Load<ErrorCheckImmersiveBackend>("ErrorTool/ErrorsCheckable/ImmersiveBackend").WEBSITE = Server.Url + "/ping?TIMESTAMP=";
            StartWith("--backendweb=local");
            Start("licence");
            // The start counts as done only when both hold: the Spinner is gone and
            // AppLicense.DEVICE_ID is set.
            RunUntil(() => Host.Find<Image>("Spinner") == null && AppLicense.DEVICE_ID != null);
        }

        private void Restart()
        {
            Relaunch();
            Boot();
        }

        private const string Licences = "Interface/Licences/Container/";

        private static bool Shown(string panel) => Host.Find<Transform>("Interface/" + panel + "/Container") != null;

        /// <summary>
        /// Returns null when no Text is found, so callers can compare the result without an
        /// exception.
        /// </summary>
        private static string Text(string name) => Host.Find<Text>(name)?.text;

        private static void SignIn(string mail, string password)
        {
            Host.Type("Mail", mail);
            Host.Type("Password", password);
            Host.Click("SignIn");
        }

        private void SignedIn(string mail, string password)
        {
            SignIn(mail, password);
            // Sign-in counts as finished once Available exists and is interactable; ?. together
            // with == true treats a missing button as not yet.
            RunUntil(() => Host.Find<Button>("Available")?.interactable == true);
        }

        /// <summary>
        /// Turns a callback getter into a return value: the callback stores the value and RunUntil
        /// waits for it to be non-null. An empty string ends the wait at once, which the
        /// empty-token asserts rely on.
        /// </summary>
        private static string Read(System.Action<System.Action<string>> get)
        {
            string value = null;
            get(v => value = v);
            RunUntil(() => value != null);
            return value;
        }

        /// <summary>
        /// The login panel shows alone on boot, with the device's unique identifier. After signing
        /// in, a Restart must open the Licences panel directly with the stored account's mail, so
        /// the session survives a relaunch.
        /// </summary>
        [Fact]
        public void BootShowsTheLoginPanelThenTheLicencesOfTheStoredSession()
        {
            Boot();
            Assert.True(Shown("Login") && !Shown("Licences") && !Shown("Backend"));
            Assert.Equal("Device: " + SystemInfo.deviceUniqueIdentifier, Text("Interface/Login/Container/DeviceID"));
            SignedIn("alice@norvimex.example", "alice-pass");

            Restart();
            RunUntil(() => Shown("Licences") && !Shown("Login"));
            Assert.Equal("Mail: alice@norvimex.example", Text("UserMail"));
            Assert.Equal("Device: " + SystemInfo.deviceUniqueIdentifier, Text(Licences + "DeviceID"));
        }

        /// <summary>
        /// A wrong password and an empty mail both give "Wrong mail or password." and leave
        /// AppLicense unconnected. A mail padded with spaces still signs in: the stored useraccount
        /// has id 1, and the token stored for user "1" equals the non-empty AUTHORIZATION_KEY.
        /// </summary>
        [Fact]
        public void SignInStoresTheAccountAndTokenOrShowsTheServersMessage()
        {
            Boot();
            SignIn("alice@norvimex.example", "wrong");
            RunUntil(() => Text("Message") != "");
            Assert.Equal("Wrong mail or password.", Text("Message"));
            // Cleared by hand so the next wait sees a fresh message rather than the previous one.
            Host.Find<Text>("Message").text = "";
            SignIn("", "alice-pass");
            RunUntil(() => Text("Message") != "");
            Assert.Equal("Wrong mail or password.", Text("Message"));
            Assert.False(AppLicense.IsConnected);

            SignedIn(" alice@norvimex.example ", "alice-pass");
            Assert.Equal(1, JsonConvert.DeserializeObject<AccountSmallData>(Read(v => SharedData.GetPropertyString("useraccount", v))).id);
            Assert.Equal(HttpsNetwork.AUTHORIZATION_KEY, Read(v => new UserData("1").GetData("token", v)));
            Assert.NotEqual("", HttpsNetwork.AUTHORIZATION_KEY);
        }

        /// <summary>
        /// An unknown mail gets the server's message in red; a known one gets "Mail has been sent
        /// !" in green, which the wait checks by its exact text.
        /// </summary>
        [Fact]
        public void ForgotPasswordShowsTheAnswerInGreenOrTheServersMessageInRed()
        {
            Boot();
            Host.Type("Mail", "nobody@norvimex.example");
            Host.Click("ForgotPassword");
            RunUntil(() => Text("Message") != "");
            Assert.Equal("No account for this mail.", Text("Message"));
            Assert.Equal(Color.red, Host.Find<Text>("Message").color);
            Host.Type("Mail", "alice@norvimex.example");
            Host.Click("ForgotPassword");
            RunUntil(() => Text("Message") == "Mail has been sent !");
            Assert.Equal(Color.green, Host.Find<Text>("Message").color);
        }

        /// <summary>
        /// No leaves the session and the Licences panel as they are. Yes returns to Login with the
        /// mail still filled in, and empties the stored token, the stored useraccount and
        /// AUTHORIZATION_KEY.
        /// </summary>
        [Fact]
        public void SignOutAsksThenReturnsToTheLoginPanelWithoutToken()
        {
            Boot();
            SignedIn("alice@norvimex.example", "alice-pass");
            Host.Click("Logout");
            Host.Click("No");
            Assert.True(Shown("Licences") && AppLicense.IsConnected);
            Host.Click("Logout");
            Assert.Equal("Sign out of this device?", Text("Question"));
            Host.Click("Yes");
            RunUntil(() => Shown("Login") && !Shown("Licences"));
            Assert.Equal("alice@norvimex.example", Host.Find<InputField>("Mail").text);
            Assert.Equal("", Read(v => new UserData("1").GetData("token", v)));
            Assert.Equal("", Read(v => SharedData.GetPropertyString("useraccount", v)));
            Assert.Equal("", HttpsNetwork.AUTHORIZATION_KEY);
        }

        /// <summary>
        /// Refresh ends with two LicenseUI rows, 7 and 8, and two licence.refused logs, and both
        /// must hold before the checks. Selecting 8 then 7 changes the label to "Link the 2
        /// licences" and shows both duplicate warnings, which were absent with 8 alone. Linking
        /// resets the label, two more refusals come in and the two rows stay. The Linked tab then
        /// shows only licence 9.
        /// </summary>
        [Fact]
        public void LicenceListShowsTheAccountsLocalLicencesWarnsOnDuplicatesAndLinkingIsRefused()
        {
            Boot();
            SignedIn("alice@norvimex.example", "alice-pass");
            // licences kept from earlier answers, none usable (canBeUsed unset): an available one for two products, one
            // for product 50, one linked to this device for product 51, an expired one and one of another account
            var db = new LicenseDB("1");
            foreach (string json in new[] {
                "{'id':7,'userAccountID':1,'authorizedProducts':[50,51],'product':{'id':50,'name':{'fr':'Démo','en':'Demo'}},'validityTime':{'y':1,'m':2,'d':0}}",
                "{'id':8,'userAccountID':1,'authorizedProducts':[50],'product':{'id':50,'img':'" + Server.Url + "/download/product-50.png'},'active':true,'beginDate':1764547200000}",
                "{'id':9,'userAccountID':1,'authorizedProducts':[51],'product':{'id':51},'linkedToThisDevice':true}",
                "{'id':10,'userAccountID':1,'authorizedProducts':[52],'product':{'id':52},'endDate':1000}",
                "{'id':11,'userAccountID':2,'authorizedProducts':[53],'product':{'id':53}}" })
                db.AddLicense(JsonConvert.DeserializeObject<LicenseData>(json));
            Host.Click("Available");
            Host.Click("Refresh");
            RunUntil(() => logs.Count(l => l == "licence.refused") == 2 && Object.FindObjectsOfType<LicenseUI>().Length == 2);
            Assert.Equal(new[] { "Licence 7", "Licence 8" }, Object.FindObjectsOfType<LicenseUI>().Select(r => r.transform.Find("LicenceID").GetComponent<Text>().text));
            // validityTime y 1 and m 2 read as "1 year, 2 months"; d 0 is left out.
            Assert.Equal("Validity: 1 year, 2 months", Text("Validity"));
            Assert.Equal("From 2025/12/01", Text("Begin"));
            // Image belongs to the first row, licence 7, which has no img and so shows NoImage;
            // Image#2 belongs to licence 8, whose picture loads from the server.
            Assert.Equal("NoImage", Host.Find<Image>("Image").sprite.name);
            RunUntil(() => Host.Find<Image>("Image#2").sprite?.texture.width == 16);

            Host.Click("Select#2");
            Assert.Equal("Link the licence", Text(Licences + "LinkSelected/Label"));
            Assert.Null(Host.Find<Transform>("DuplicateSelectedWarning"));
            Host.Click("Select#1");
            Assert.Equal("Link the 2 licences", Text(Licences + "LinkSelected/Label"));
            Assert.NotNull(Host.Find<Transform>("DuplicateSelectedWarning"));
            Assert.NotNull(Host.Find<Transform>("DuplicateLinkedWarning"));

            Host.Click("LinkSelected");
            Assert.Equal("Select licences to link", Text(Licences + "LinkSelected/Label"));
            RunUntil(() => logs.Count(l => l == "licence.refused") == 4);
            Assert.Equal(2, Object.FindObjectsOfType<LicenseUI>().Length);
            Host.Click("Linked");
            Assert.Equal("Licence 9", Text("LicenceID"));
            // The raw rows are joined with \n and split back apart; exactly one must carry
            // linkedToThisDevice true, so the refused link stored none.
            Assert.Single(Read(v => db.GetAllRawData(rows => v(string.Join("\n", rows)))).Split('\n'), r => r.Contains("\"linkedToThisDevice\":true"));
        }

        /// <summary>
        /// DevMode does nothing for a non-developer mail. For the developer account it opens
        /// Backend and Developer, with Prod not clickable while it is in use. Choosing Dev signs
        /// out, stores Backend as Dev and isDevBackend as "True", and empties user "2"'s token.
        /// After Restart, developer mode and the Dev backend are still on, and Prod is clickable.
        /// </summary>
        [Fact]
        public void DeveloperMailTogglesDevModeAndSwitchingBackendSignsOut()
        {
            Boot();
            Host.Type("Mail", "alice@norvimex.example");
            Host.Click("DevMode");
            Assert.False(AppLicense.IS_DEVELOPER_MODE);
            SignedIn("dev@norvimex.com", "dev-pass");
            Host.Click("DevMode");
            RunUntil(() => Shown("Backend") && Shown("Developer"));
            Assert.False(Host.Find<Button>("Prod").interactable);

            Host.Click("Dev");
            RunUntil(() => Shown("Login") && !Shown("Licences"));
            Assert.False(AppLicense.IsConnected);
            Assert.Equal(BackendType.Dev, NetworkData.LocalData.Backend);
            Assert.Equal("True", Read(v => SharedData.GetPropertyString("isDevBackend", v)));
            Assert.Equal("", Read(v => new UserData("2").GetData("token", v)));

            Restart();
            Assert.True(AppLicense.IS_DEVELOPER_MODE);
            RunUntil(() => Shown("Backend"));
            Assert.Equal(BackendType.Dev, NetworkData.LocalData.Backend);
            Assert.True(Host.Find<Button>("Prod").interactable);
        }

        /// <summary>
        /// With the developer mail only typed, DevMode opens the console. Set writes Colour = blue
        /// into properties and answers "done", Get prints it, and SharedData reads it back under
        /// "colour". After sign-in, DeviceInfo shows a ping ending in ms with Server and Online
        /// both "Online". Disposing the server must turn both to "Offline".
        /// </summary>
        [Fact]
        public void ConsoleSetsAndGetsKeysAndDeviceInfoShowsTheBackendCheck()
        {
            Boot();
            Host.Type("Mail", "dev@norvimex.com");
            Host.Click("DevMode");
            RunUntil(() => Shown("Developer"));
            Host.Type("Table", "properties");
            Host.Type("Key", "Colour");
            Host.Type("Value", "blue");
            Host.Click("Set");
            RunUntil(() => Text("Output") == "done");
            Host.Click("Get");
            RunUntil(() => Text("Output").Contains("blue\n"));
            Assert.Equal("blue", Read(v => SharedData.GetPropertyString("colour", v)));

            SignedIn("alice@norvimex.example", "alice-pass");
            RunUntil(() => Text(Licences + "DeviceInfo/Ping")?.EndsWith("ms") == true);
            Assert.Equal("Online", Host.Find<Image>(Licences + "DeviceInfo/Server").sprite.name);
            Assert.Equal("Online", Host.Find<Image>(Licences + "DeviceInfo/Online").sprite.name);
            Server.Dispose();
            RunUntil(() => Host.Find<Image>(Licences + "DeviceInfo/Server").sprite.name == "Offline");
            Assert.Equal("Offline", Host.Find<Image>(Licences + "DeviceInfo/Online").sprite.name);
        }

        /// <summary>
        /// The header shows Application.version and a Quit label that follows CurrentLanguage at
        /// once; clicking Quit must end with a quit request.
        /// </summary>
        [Fact]
        public void HeaderShowsVersionAndLocalisedQuitAndQuitEndsTheProgram()
        {
            Boot();
            Assert.Equal(Application.version, Text("Header/Version"));
            Assert.Equal("Quit", Text("Header/Quit/Label"));
            LanguageManager.CurrentLanguage = "french";
            Assert.Equal("Quitter", Text("Header/Quit/Label"));
            Host.Click("Quit");
            RunUntil(() => PlayerLoopStandIn.QuitRequested);
        }
    }
}
