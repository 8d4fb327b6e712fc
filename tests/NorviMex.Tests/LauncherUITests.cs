/*
 * Drives the launcher's non-panel UI through Host clicks and typing plus frame stepping: start-up,
 * sign-in, beacon-driven menus, options, popups, tooltip, language and updater. Tests that use
 * menus first wait for the Mail field in StartLauncher, then switch the beacon type. Beacon
 * switches the type and steps one frame, so that the menus start. Host.Click and Host.Type take
 * effect without a frame, and assertions right after them already see the result. Sign-in never
 * passes the licence check, so the menus are reached by switching the beacon rather than through
 * authorisation.
 */
using System;
using System.IO;
using System.Linq;
using NorviMex.Example;
using NorviMex.Sauron.Database;
using NorviMex.Tools.Core.AddSystem;
using NorviMex.Tools.Localization;
using NorviMex.Tools.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>
    /// 009's launcher UI in the launcher scene: CYDATO's start, and the menus, popups, tooltip, language choice and
    /// updater as the scene holds them (reached by switching the beacon, since the licence check is never passed).
    /// </summary>
    public class LauncherUITests : SauronTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Host.
        /// </summary>
        private readonly Host m_Host = new Host();

        public LauncherUITests()
        {
            // Every test starts with the back-end ping skipped and the local back-end argument
            // set.
            SkipBackendPingAtStart();
            StartWith("--backendweb=local");
        }

        /// <summary>
        /// Read on every access, so it follows whatever CYDATO.Instance currently is.
        /// </summary>
        private static CYDATOReferences Refs => CYDATO.Instance.References;

        /// <summary>Starts the launcher scene and waits until the credentials UI asks (the scene's beacon has fired).</summary>
        private static void StartLauncher()
        {
            PlayerLoopStandIn.Boot("launcher");
            RunUntil(() => Host.Find<InputField>("Mail") != null);
        }

        /// <summary>Switches the beacon as a scene's beacon does, and runs a frame (the menus start).</summary>
        private static void Beacon(BeaconType type)
        {
            CYDATOBeacon.ChangeBeaconType(type);
            PlayerLoopStandIn.Frame();
        }

        /// <summary>
        /// False when Host.Find finds nothing at the path.
        /// </summary>
        private static bool Shown(string path) => Host.Find<Transform>(path) != null;

        private static string TextOf(string path) => Host.Find<Text>(path).text;

        /// <summary>
        /// Unlike Host.Click, a typed command is followed by one frame.
        /// </summary>
        private void Run(string command)
        {
            m_Host.Execute(command);
            PlayerLoopStandIn.Frame();
        }

        [Fact]
        public void StartShowsTheLoadingScreenThenSignsInAndStaysBehindTheLicenceCheck()
        {
            // Connect returns a command, which Run executes before a frame.
            Run(LocalDatabase.Connect());
            SharedData.SetPropertyString("DeviceID", "quest-7"); // so that CYDATO's monitoring reaches the back end
            bool authorized = false;
            PlayerLoopStandIn.Boot("launcher");
            // The listener goes on right after boot, so any authorisation during the test would
            // set the flag.
            CYDATO.Instance.onAuthorized.AddListener(() => authorized = true);
            // The VR container holds the loading screen first, because the platform resolves to
            // Android.
            RunUntil(() => Refs.loadingVR.activeSelf);
            Assert.Equal(ImmersiveUI_PlatformType.Android, CYDATO.Instance.CurrentPlatform);
            Assert.True(Refs.containerVR.activeSelf);
            Assert.False(Refs.containerOverlay.activeSelf);
            Assert.Equal("Initialising...", TextOf("VR/Loading/Text"));

            RunUntil(() => Host.Find<InputField>("Mail") != null);
            Assert.False(Refs.loadingVR.activeSelf);
            Host.Type("Mail", "alice@norvimex.example");
            Host.Type("Password", "alice-pass");
            Host.Click("SignIn");
            // Waits until the back end has queued a monitoring report, which must be a RumLog
            // carrying the refusal.
            RunUntil(() => !Server.Monitoring.IsEmpty);
            Assert.True(NorviMex.Sauron.Sauron.IsConnected());
            Server.Monitoring.TryDequeue(out string report);
            Assert.Contains("\"monitoringType\":\"RumLog\"", report);
            Assert.Contains("Invalid authorization", report); // the local licences' refusal, after the back end's
            // Ten frames later the loading screen is back, and neither the menu nor onAuthorized
            // has appeared.
            PlayerLoopStandIn.RunFrames(10);
            Assert.True(Refs.loadingVR.activeSelf);
            Assert.False(Refs.menuVR.activeSelf || authorized);

            // Switching to Desktop moves the UI to the overlay container while the loading screen
            // stays shown.
            CYDATO.Instance.SetupUI(ImmersiveUI_PlatformType.Desktop);
            Assert.True(Refs.containerOverlay.activeSelf && Refs.loadingOverlay.activeSelf);
            Assert.False(Refs.containerVR.activeSelf);
        }

        [Fact]
        public void AFailedSauronStartShowsTheWarningThenQuits()
        {
            Directory.CreateDirectory(DatabaseFolder);
            // A file that is not a database, placed at the database path, makes start-up fail.
            File.WriteAllText(Path.Combine(DatabaseFolder, "sauron_prod.s3db"), "this is not a database, but it is long enough to be read as one");
            PlayerLoopStandIn.Boot("launcher");
            RunUntil(() => Shown("VR/Warning"));
            Assert.Equal("The launcher could not start (401)", TextOf("VR/Warning/Text"));
            // The quit request comes only from the warning's OK button, not from the failure
            // itself.
            Assert.False(PlayerLoopStandIn.QuitRequested);
            Host.Click("OK");
            Assert.True(PlayerLoopStandIn.QuitRequested);
        }

        [Fact]
        public void EachBeaconTypeSwitchesTheMenusTheSkyboxAndTheHeader()
        {
            StartLauncher();
            CYDATO.Instance.SetupUI(ImmersiveUI_PlatformType.Desktop); // the overlay UI has a header
            // Each string gives, in order, menuOverlay, ingameOverlay, skybox and headerOverlay;
            // for example, MainMenu's "1011" shows the menu, the skybox and the header and hides
            // the in-game overlay.
            foreach (var (type, shown) in new[] { (BeaconType.MainMenu, "1011"), (BeaconType.InGameMenu, "0101"), (BeaconType.NoUI, "0000"),
                                                   (BeaconType.NoMenu, "0001"), (BeaconType.Launcher, "0010") })
            {
                // No frame is stepped, so the switch must apply at once.
                CYDATOBeacon.ChangeBeaconType(type);
                Assert.Equal(shown, string.Concat(new[] { Refs.menuOverlay, Refs.ingameOverlay, Refs.skybox, Refs.headerOverlay }.Select(o => o.activeSelf ? "1" : "0")));
            }
        }

        [Fact]
        public void MainMenuListsTheLevelsAndItsOptionsApplyCancelResetAndUnlock()
        {
            // A stored index of 1 selects the second level, Workshop.
            PlayerPrefs.SetInt("UIManagerSelectedLevel", 1);
            StartLauncher();
            Beacon(BeaconType.MainMenu);
            Assert.Equal(new[] { "1 - Hall", "2 - Workshop" }, Host.Find<Transform>("LevelsPanel/List").Cast<Transform>().Select(l => l.GetComponentInChildren<Text>().text));
            Assert.True(Host.Find<Toggle>("Workshop").isOn);
            Assert.Equal("Use the machines of the workshop safely.", TextOf("LevelsPanel/Description"));

            Host.Click("Options");
            Host.Click("General");
            Assert.False(Shown("expert") || Shown("mirror") || Shown("music")); // behind a password, desktop only, deactivated
            // Toggles shadows off, changes quality and types 0,3 with a comma, which must be
            // stored as 0.3.
            Host.Click("shadows");
            Host.Click("quality");
            Host.Type("volume/Input", "0,3");
            // Apply asks for confirmation, and the preferences are written only after Yes.
            Host.Click("Apply");
            Host.Click("ApplyWarning/Yes");
            Assert.Equal(0, PlayerPrefs.GetInt("shadows"));
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("volume"), 3);

            // Toggling and then leaving with Return discards the change, so the preference stays 0
            // and the reopened toggle is off.
            Host.Click("shadows");
            Host.Click("Return");
            Assert.Equal(0, PlayerPrefs.GetInt("shadows"));
            Host.Click("Options");
            Assert.False(Host.Find<Toggle>("shadows").isOn);

            // After confirmation, Default restores shadows on, volume 0.8 with its label and
            // preference, and Medium quality.
            Host.Click("Default");
            Host.Click("DefaultWarning/Yes");
            Assert.True(Host.Find<Toggle>("shadows").isOn);
            Assert.Equal(0.8f, Host.Find<Slider>("volume").value, 3);
            Assert.Equal("0.8", TextOf("volume/Value"));
            Assert.Equal(0.8f, PlayerPrefs.GetFloat("volume"), 3);
            Assert.Equal("Medium", TextOf("quality/Caption"));

            // Only the matching text reveals the expert option, and other text hides it again.
            Host.Type("password", "trainer");
            Assert.True(Shown("expert"));
            Host.Type("password", "guess");
            Assert.False(Shown("expert"));
        }

        [Fact]
        public void StartLoadsTheMenusLevelScenesWhichStayBehindTheLicenceCheck()
        {
            StartLauncher();
            Beacon(BeaconType.MainMenu);
            bool failed = false;
            // The listener goes on before Start, so the failure cannot be missed.
            Host.Find<LoadSceneByAddress>("LevelLoader").OnFailed.AddListener(() => failed = true);
            Host.Click("Start");
            RunUntil(() => failed); // no catalog is loaded before the licence check passes
        }

        [Fact]
        public void AnInGameEntryShowsWhileItsListenerIsEnabledAndItsClickFiresIt()
        {
            PlayerLoopStandIn.Boot("launcher");
            // Setting the type before the scene is up makes the menu build as shown.
            CYDATOBeacon.ChangeBeaconType(BeaconType.InGameMenu); // as a game scene's beacon: the menu is built shown
            RunUntil(() => Host.Find<InputField>("Mail") != null);
            Beacon(BeaconType.InGameMenu);
            // A press and release of the left menu button opens the in-game panel.
            Run("press left menu");
            Run("release left menu");
            Assert.True(Shown("VR/IngameMenu/Panel"));
            Assert.Equal("Actions", TextOf("IngameMenu/Panel/Category(Clone)/Title"));
            // Searches every Text in the scene for the label and yields null when none has it.
            Func<string, Text> entry = label => UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.text == label);
            Assert.NotNull(entry("Back to the start"));

            // Help (id 2) has no listener in the scene until one is enabled.
            Assert.Null(entry("Help"));
            GameObject helpListener = Scenes.Create("HelpListener");
            // Inactive at first, so that the id is set before OnEnable registers the entry;
            // enabling adds Help and disabling removes it again.
            helpListener.SetActive(false);
            CYDATO_InGameButtonListener listener = helpListener.AddComponent<CYDATO_InGameButtonListener>();
            listener.id = 2;
            int fired = 0;
            listener.onTriggered.AddListener(() => fired++);
            helpListener.SetActive(true);
            Assert.NotNull(entry("Help"));
            Host.Click("Help");
            // The click fires the listener once, with no frame in between.
            Assert.Equal(1, fired);
            helpListener.SetActive(false);
            Assert.Null(entry("Help"));

            Run("move head 0.5 1.7 0.5");
            Host.Click("Back to the start"); // the StartPoint's listener teleports, and the menu closes
            Assert.False(Shown("VR/IngameMenu/Panel"));
            // The teleport lands one frame after the click, at (1, -2) on the ground plane; only x
            // and z are compared.
            PlayerLoopStandIn.Frame();
            Vector3 head = Host.Find<Transform>("PlayArea/Head").position;
            Assert.True(Vector2.Distance(new Vector2(1f, -2f), new Vector2(head.x, head.z)) < 1e-3f, "the head is at " + head);
        }

        [Fact]
        public void PopupsShowTheirTypesIconAndColourWithAtMostThreeQuickLooksForThreeSeconds()
        {
            StartLauncher();
            var types = new[] { PopupType.Good, PopupType.Warning, PopupType.Error, PopupType.Info };
            // All four popups arrive within a single frame.
            foreach (PopupType type in types) Get.Event.Trigger(new OnNewPopup(type + " news", type));
            PlayerLoopStandIn.Frame();

            PopUpReferences[] popups = Refs.notifVR.transform.Find("List").GetComponentsInChildren<PopUpReferences>(true);
            Assert.Equal(types.Select(t => t + " news"), popups.Select(p => p.text.text));
            Assert.Equal(new[] { "good", "warning", "error", "info" }, popups.Select(p => p.image.sprite.name));
            Assert.Equal(new[] { popups[0].goodColor, popups[0].warningColor, popups[0].errorColor, popups[0].infoColor }, popups.Select(p => p.image.color));
            Transform quickLook = Refs.notifVR.transform.Find("QuickLook");
            // The quick look keeps only the three latest, so Good drops out of it while the full
            // list keeps all four.
            Assert.Equal(new[] { "Warning news", "Error news", "Info news" }, quickLook.GetComponentsInChildren<PopUpReferences>().Select(p => p.text.text));

            // Three seconds in frames plus two for margin; if deltaTime were 0.02, that would be
            // 152 frames.
            PlayerLoopStandIn.RunFrames((int)(3f / Time.deltaTime) + 2);
            Assert.Equal(0, quickLook.childCount);

            // The message is a sentence code, which the popup resolves to the current language's
            // text.
            Get.Event.Trigger(new OnNewPopup(LanguageManager.GetCode("ui_menu_update_rdy"), PopupType.Info)); // a sentence's code, no message
            PlayerLoopStandIn.Frame();
            Assert.Equal("An update is ready", quickLook.GetComponentInChildren<PopUpReferences>().text.text);
        }

        [Fact]
        public void TheTooltipShowsWrappedTextAfterItsDelayFollowsTheLanguageAndHides()
        {
            StartLauncher();
            CanvasGroup group = Tooltip.Instance.GetComponent<CanvasGroup>();
            Tooltip.TrySetLocalizedText(new LanguageCode(LanguageManager.GetCode("tooltip_grab")));
            string[] lines = Tooltip.Instance.CurrentText.Split(Environment.NewLine);
            Assert.Equal("Press the trigger to grab the object in front of you", string.Join(" ", lines.Select(l => l.Trim())));
            // Wrapping keeps each line at 25 characters or fewer, trailing spaces aside.
            Assert.All(lines, l => Assert.True(l.TrimEnd().Length <= 25, l));

            // At 1.4 s the tooltip is still hidden, and after 2.1 s in total it is fully shown.
            PlayerLoopStandIn.RunFrames((int)(1.4f / Time.deltaTime));
            Assert.Equal(0f, group.alpha);
            PlayerLoopStandIn.RunFrames((int)(0.7f / Time.deltaTime));
            Assert.Equal(1f, group.alpha);

            // Changing the language retranslates the text already showing.
            LanguageManager.CurrentLanguage = "french";
            Assert.StartsWith("Appuyez sur la", Tooltip.Instance.CurrentText);
            // Reset clears the text and hides the tooltip at once.
            Tooltip.TryResetAndHide();
            Assert.Equal("", Tooltip.Instance.CurrentText);
            Assert.Equal(0f, group.alpha);
        }

        [Fact]
        public void TheLanguageChoiceListsFlagsAndPickingOneRelabelsTheMenu()
        {
            StartLauncher();
            Beacon(BeaconType.MainMenu);
            Transform list = Host.Find<Transform>("Top/Language/List");
            Assert.Equal(new[] { "English", "French" }, list.Cast<Transform>().Select(l => l.Find("Label").GetComponent<Text>().text));
            // Each flag's sprite name is the language's lower-case id.
            Assert.Equal(new[] { "english", "french" }, list.Cast<Transform>().Select(l => l.Find("Item Image").GetComponent<Image>().sprite.name));

            // Picking French switches the current language and relabels the title, levels, Start,
            // the options tab and quality captions.
            Host.Click("French");
            Assert.Equal("french", LanguageManager.CurrentLanguage);
            Assert.Equal("french", Host.Find<Image>("Top/Language").sprite.name);
            Assert.Equal("Formation NorviMex", TextOf("Top/Title"));
            Assert.Equal("2 - Atelier", TextOf("Workshop/Label"));
            Assert.Equal("Démarrer", TextOf("LevelsPanel/Start"));
            Host.Click("Options");
            Host.Click("Général");
            Assert.Equal("Moyenne", TextOf("quality/Caption"));
        }

        [Fact]
        public void TheUpdaterOnTheMainMenuFindsTheBackEndsNewerVersion()
        {
            StartLauncher();
            // Local updates must be enabled for the updater to look for a newer version.
            Assert.True(NorviMex.Sauron.Sauron.EnableLocalUpdate);
            Beacon(BeaconType.MainMenu);
            Beacon(BeaconType.InGameMenu); // while the updater waits: it waits again once shown
            Beacon(BeaconType.MainMenu);
            // Waits across frames until the updater shows its text.
            RunUntil(() => Shown("Updater/Panel/Text"));
            Assert.Equal("An update is ready", TextOf("Updater/Panel/Text"));
            Assert.True(Shown("Updater/Platform"));
            Assert.True(Shown("Updater/SelfUpdate"));

            // Switching to InGameMenu hides the menu's updater with no frame in between.
            CYDATOBeacon.ChangeBeaconType(BeaconType.InGameMenu);
            Assert.False(Refs.menuVR.transform.Find("Top/Updater").gameObject.activeSelf);
        }
    }
}
