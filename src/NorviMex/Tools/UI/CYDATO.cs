/*
 * Builds and switches a persistent UI, then gates it behind authorization and content download. It
 * waits until a platform is set, then copies either the VR or the overlay set of menus from the
 * references component into shared fields. After that it shows the menus, skybox and header that
 * fit the current beacon type. Once the UI is built, it initialises Sauron if needed, connects,
 * checks authorization, initialises addressables and downloads the labelled bundles before
 * invoking onAuthorized. All communication runs through the Get.Event bus: beacon changes,
 * credential requests and Sauron init results arrive as events, while loading, progress and
 * warnings go out as events.
 */
#pragma warning disable IDE1006
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using NorviMex.Tools.Core.Event;
using NorviMex.Tools.Localization;
using NorviMex.Sauron;
using NorviMex.Sauron.Launcher;
using NorviMex.Sauron.Network;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Core.AddSystem;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Threading.Tasks;

namespace NorviMex.Tools.UI
{
    public class CYDATO : MonoBehaviour
    {
        /// <summary>
        /// Localization code looked up when Sauron fails to initialise; if the lookup gives a
        /// negative code, a fixed English message is used instead.
        /// </summary>
        private const string _sauronInitFailedLocaCodeID = "sauron_init_failed";

        /// <summary>
        /// Set by the first Awake; any later copy destroys its own GameObject in Awake, so Instance
        /// keeps pointing at the first one.
        /// </summary>
        private static CYDATO _instance;
        public static CYDATO Instance => _instance;

        /// <summary>
        /// Raised by each SetCurrentPlatformTo... method right after _currentPlatform is written;
        /// it is static, so subscribers need no instance.
        /// </summary>
        public static System.Action OnCurrentPlatformChanged;

        [SerializeField] protected ImmersiveUI_MenuObject _menuObject;
        [SerializeField] protected CYDATOReferences _references;

        /// <summary>
        /// Bit masks. SetupUI enables the VR set when this mask contains the platform and the
        /// overlay set when _platformsUsingOverlayUI does, so a platform in both masks or in
        /// neither is possible.
        /// </summary>
        [SerializeField] protected ImmersiveUI_PlatformType _platformsUsingVRUI = ImmersiveUI_PlatformType.Android | ImmersiveUI_PlatformType.WebXR;
        [SerializeField] protected ImmersiveUI_PlatformType _platformsUsingOverlayUI = ImmersiveUI_PlatformType.Desktop | ImmersiveUI_PlatformType.FPS;

        public ImmersiveUI_MenuObject MenuObject => _menuObject;
        public CYDATOReferences References => _references;

        /// <summary>
        /// Invoked by InitializePostConnection once authorization succeeded and addressables were
        /// loaded or skipped.
        /// </summary>
        public UnityEvent onAuthorized;

        /// <summary>
        /// These point at either the overlay or the VR objects of _references and are assigned only
        /// by SetupToOverlayReferences or SetupToVRReferences. The layout methods use them without
        /// checks, so SetupUI must have run before them.
        /// </summary>
        protected GameObject _mainMenu;
        protected GameObject _loadingScreen;
        protected GameObject _inGameMenu;
        protected GameObject _popUpMenu;
        /// <summary>
        /// Left null for VR, which has no header, so every layout method reaches it through ?.
        /// </summary>
        protected GameObject _header;

        protected UIMainMenuManager _menuManager;
        protected UIIngameManager _ingameManager;

        /// <summary>
        /// Start waits until a SetCurrentPlatform... method has set this to something other than
        /// None before it builds any UI.
        /// </summary>
        protected ImmersiveUI_PlatformType _currentPlatform;
        public ImmersiveUI_PlatformType CurrentPlatform => _currentPlatform;

        // Flags used to load once Sauron and Addressables
        protected bool _sauronInitialized = false;
        /// <summary>
        /// True while the two Sauron initialisation listeners are registered; it keeps them from
        /// being added twice or removed when absent.
        /// </summary>
        protected bool _sauronEventsInitialized = false;

        /// <summary>
        /// Maps a parameter ID to the last accepted password for it, so there is at most one
        /// password per ID.
        /// </summary>
        protected Dictionary<string, string> _enteredPasswords = new Dictionary<string, string>();

        protected System.Action _onLoginSuccessful;

        // Lock ShowCredentialsUI system until we finished downloading
        protected bool _isDownloading = false;

        /// <summary>
        /// Enforces the single instance first, then keeps the object across scene loads and hides
        /// both containers until SetupUI enables the right one.
        /// </summary>
        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;

            DontDestroyOnLoad(this);

            // Overwrites the serialized reference with the component on this same GameObject, so
            // CYDATOReferences must sit beside this component.
            _references = GetComponent<CYDATOReferences>();

            _references.containerOverlay.SetActive(false);
            _references.containerVR.SetActive(false);
        }

        /// <summary>
        /// Listeners are added at once, before the waits. The UI is built only after a frame end
        /// and once _currentPlatform is no longer None, and authorization then runs as a separate
        /// coroutine.
        /// </summary>
        private IEnumerator Start()
        {
            Get.Event.AddListener<OnBeaconTypeChanged>(new OnBeaconTypeChanged(), BeaconTypeChanged);
            Get.Event.AddListener<OnShowCredentialsUI>(new OnShowCredentialsUI(), OnShowCredentialsUI);

            yield return new WaitForEndOfFrame();

            yield return new WaitUntil(() => _currentPlatform != ImmersiveUI_PlatformType.None);
            // The value is discarded; the property is only read before the localization lookups
            // that follow.
            _ = LanguageManager.CurrentLanguage;
            SetupUI(_currentPlatform);
            Get.Event.Trigger(new OnLoading(new LanguageCode(LanguageManager.GetCode("ui_initialisation"))));

            StartCoroutine(SetupAuth());
        }

        /// <summary>
        /// The bus is touched only if it still exists; this removes the listeners added in Start
        /// and, if still registered, the Sauron ones.
        /// </summary>
        private void OnDestroy()
        {
            if (Get.IsEventInstanciated)
            {
                Get.Event.RemoveListener<OnBeaconTypeChanged>(new OnBeaconTypeChanged(), BeaconTypeChanged);
                Get.Event.RemoveListener<OnShowCredentialsUI>(new OnShowCredentialsUI(), OnShowCredentialsUI);
                UnsuscribeToSauronEvents();
            }
        }

        //##################################################
        // UI SETUP
        //##################################################

        public void SetupUI(ImmersiveUI_PlatformType usedPlatform)
        {
           // HasFlag tests whether the mask includes the platform. With the default masks, Android
           // enables the VR set and hides the overlay, and Desktop does the reverse. If both masks
           // matched, the overlay assignments would run last and their references would win.
           if (_platformsUsingVRUI.HasFlag(usedPlatform))
            {
                SetupToVRReferences();
            }
            else
            {
                _references.containerVR.SetActive(false);
            }
            if (_platformsUsingOverlayUI.HasFlag(usedPlatform))
            {
                SetupToOverlayReferences();
            }
            else
            {
                _references.containerOverlay.SetActive(false);
            }
            // Applies the static beacon type to the menus just chosen; it stays Launcher until a
            // CYDATOBeacon changes it.
            SetupAccordingToBeaconType(CYDATOBeacon.CurrentBeaconType);

            // The loading screen is turned on whatever the beacon type is.
            _loadingScreen.SetActive(true);

            // Setup of the current platform Managers
            _menuManager.Setup(_menuObject, usedPlatform);
            // Both managers of the chosen set get the same menu object and platform.
            _ingameManager.Setup(_menuObject, usedPlatform);
        }

        public void SetupToOverlayReferences()
        {
            _references.containerOverlay.SetActive(true);
            _mainMenu = _references.menuOverlay;
            _inGameMenu = _references.ingameOverlay;
            _popUpMenu = _references.notifOverlay;
            _loadingScreen = _references.loadingOverlay;
            _menuManager = _references.menuManagerOverlay;
            _ingameManager = _references.ingameManagerOverlay;
            _header = _references.headerOverlay;
        }

        /// <summary>
        /// Mirrors the overlay version for the VR objects, except that _header is cleared because
        /// there is no VR header.
        /// </summary>
        public void SetupToVRReferences()
        {
            _references.containerVR.SetActive(true);
            _mainMenu = _references.menuVR;
            _inGameMenu = _references.ingameVR;
            _popUpMenu = _references.notifVR;
            _loadingScreen = _references.loadingVR;
            _menuManager = _references.menuManagerVR;
            _ingameManager = _references.ingameManagerVR;
            _header = null;
        }

        /// <summary>
        /// devUI is optional; nothing happens when it is not assigned.
        /// </summary>
        public void EnableDevUI(bool enable)
        {
            if(_references.devUI != null)
            {
                _references.devUI.SetActive(enable);
            }
        }

        protected void BeaconTypeChanged(OnBeaconTypeChanged e)
        {
            SetupAccordingToBeaconType(e.beaconType);
        }

        /// <summary>
        /// Maps each beacon type to one layout; any other value leaves the current layout as it is.
        /// </summary>
        protected void SetupAccordingToBeaconType(BeaconType value)
        {
            switch (value)
            {
                case BeaconType.MainMenu:
                    LoadMainMenu();
                    break;
                case BeaconType.InGameMenu:
                    LoadInGameMenu();
                    break;
                case BeaconType.NoUI:
                    DisableUI();
                    break;
                case BeaconType.NoMenu:
                    DisableMenu();
                    break;
                case BeaconType.Launcher:
                    LauncherUI();
                    break;
            }
        }

        /// <summary>
        /// The five layout methods differ only in which of the main menu, in-game menu, skybox and
        /// header they turn on. The main menu layout shows the menu, skybox and header, and in-game
        /// shows the in-game menu and header. NoUI hides all four, NoMenu keeps only the header,
        /// and Launcher keeps only the skybox.
        /// </summary>
        public void LoadMainMenu()
        {
            _mainMenu.SetActive(true);
            _inGameMenu.SetActive(false);
            _references.skybox.SetActive(true);
            _header?.SetActive(true);
        }

        public void LoadInGameMenu()
        {
            _mainMenu.SetActive(false);
            _inGameMenu.SetActive(true);
            _references.skybox.SetActive(false);
            _header?.SetActive(true);
        }

        public void DisableUI()
        {
            _mainMenu.SetActive(false);
            _inGameMenu.SetActive(false);
            _references.skybox.SetActive(false);
            _header?.SetActive(false);
        }

        public void DisableMenu()
        {
            _mainMenu.SetActive(false);
            _inGameMenu.SetActive(false);
            _references.skybox.SetActive(false);
            _header?.SetActive(true);
        }

        public void LauncherUI()
        {
            _mainMenu.SetActive(false);
            _inGameMenu.SetActive(false);
            _references.skybox.SetActive(true);
            _header?.SetActive(false);
        }

        /// <summary>
        /// Parameterless form that shows the default invalid-auth warning with no callback.
        /// </summary>
        public void WarningNoAuth()
        {
            WarningNoAuth("", null);
        }

        /// <summary>
        /// Hides both menus, then raises a warning. A null or empty message uses the localized
        /// invalid-auth text, and any other text is shown as given; the callback travels with the
        /// warning.
        /// </summary>
        public void WarningNoAuth(string message = "", System.Action callback = null)
        {
            _mainMenu.SetActive(false);
            _inGameMenu.SetActive(false);

            Get.Event.Trigger(
                string.IsNullOrEmpty(message) ?
                new OnWarning(new LanguageCode(LanguageManager.GetCode("ui_warning_invalidauth")), callback) :
                new OnWarning(message, callback)
                );
        }

        /// <summary>
        /// Passed as the warning callback by SauronInitialisationFailed.
        /// </summary>
        public static void QuitApp()
        {
            Application.Quit();
        }

        /// <summary>
        /// Each setter writes the platform and then raises OnCurrentPlatformChanged. The first one
        /// to set a value other than None releases the wait in Start, which calls SetupUI only
        /// once.
        /// </summary>
        public void SetCurrentPlatformToDesktop()
        {
            _currentPlatform = ImmersiveUI_PlatformType.Desktop;
            OnCurrentPlatformChanged?.Invoke();
        }

        public void SetCurrentPlatformToAndroid()
        {
            _currentPlatform = ImmersiveUI_PlatformType.Android;
            OnCurrentPlatformChanged?.Invoke();
        }

        public void SetCurrentPlatformToFPS()
        {
            _currentPlatform = ImmersiveUI_PlatformType.FPS;
            OnCurrentPlatformChanged?.Invoke();
        }

        public void SetCurrentPlatformToWebXR()
        {
            _currentPlatform = ImmersiveUI_PlatformType.WebXR;
            OnCurrentPlatformChanged?.Invoke();
        }
        
        public void SetCurrentPlatformAccordingToContext()
        {
            //Fake call to specify the compilation platform.
            _currentPlatform = ImmersiveUI_PlatformType.Android;
            OnCurrentPlatformChanged?.Invoke();
        }

        /// <summary>
        /// Keeps or drops the password for parametterID, then pushes every stored password to the
        /// menu manager. A non-blank password is kept when acceptedPasswords is empty or contains
        /// it; any other input removes the stored value for that ID. For example, with accepted a
        /// and b, entering b stores it and a later c removes that b. acceptedPasswords is read for
        /// any non-blank password, so it must not be null then.
        /// </summary>
        public void EnteredPassword(string parametterID, string password, List<string> acceptedPasswords)
        {
            if (!string.IsNullOrWhiteSpace(password) && (acceptedPasswords.Count == 0 || acceptedPasswords.Contains(password)) )
            {
                if (_enteredPasswords.ContainsKey(parametterID))
                {
                    _enteredPasswords[parametterID] = password;
                }
                else 
                {
                    _enteredPasswords.Add(parametterID, password);
                }
            }
            else
            {
                if (_enteredPasswords.ContainsKey(parametterID))
                {
                    _enteredPasswords.Remove(parametterID);
                }
            }
            // The values come in dictionary enumeration order, which is not guaranteed to match
            // entry order.
            _menuManager.RefreshPaswords(_enteredPasswords.Values.ToList());
        }

        //##################################################
        // AUTORIZATION, AUTHENTIFICATION
        //##################################################

        private IEnumerator SetupAuth()
        {
            // An already initialised Sauron is reused. Otherwise the init listeners are added
            // before Initialise is called, so a result raised during that call still reaches them.
            // The loop then polls each frame until SauronInitialisationDone sets the flag.
            yield return new WaitForEndOfFrame();
            //Initialise Sauron
            _sauronInitialized = Sauron.Sauron.IsInitialised;

            if (!_sauronInitialized)
            {
                SuscribeToSauronEvents();
                Sauron.Sauron.Initialise();
            }

            while (!_sauronInitialized)
            {
                yield return null;
            }

            // LOGIN PROCESS
            Sauron.Sauron.Connect(CheckIsAuthorizedAtAppLaunch,
            error =>
            {
                // The connection error's message becomes the warning text, and both menus are
                // hidden.
                Debug.LogError("Connection Error");
                WarningNoAuth(error.Message);
            });
        }

        /// <summary>
        /// On success it sends monitoring when the DRM is in use and moves on to addressables. On
        /// error it only sends monitoring and logs, so no warning is shown and nothing further
        /// happens.
        /// </summary>
        protected void CheckIsAuthorizedAtAppLaunch()
        {
            // Sauron doesn't know if we are connected, check !
            Sauron.Sauron.IsAuthorizedPassive(() =>
            {
                // Connected !
                if (Sauron.Sauron.UsingImmersiveDRM)
                {
                    Sauron.Sauron.ImmersiveDRM.SendMonitoring(MonitoringType.RumLog);
                }
                InitializeAddressables();
            },
            error =>
            {
                if (Sauron.Sauron.UsingImmersiveDRM)
                {
                    Sauron.Sauron.ImmersiveDRM.SendMonitoring(MonitoringType.RumLog, error.Message);
                }
                Debug.LogError("IsAuthorized Error");
            });
        }

        /// <summary>
        /// Marks Sauron ready, which ends the polling loop in SetupAuth, and removes both init
        /// listeners.
        /// </summary>
        protected void SauronInitialisationDone(OnSauronInitialisationDone e)
        {
            _sauronInitialized = true;
            UnsuscribeToSauronEvents();
        }

        /// <summary>
        /// Builds the failure warning from the localized sentence when the lookup returns zero or
        /// more, or from the fixed text otherwise, with the error code appended. For example, error
        /// code 5 ends the message with " (5)". The warning carries QuitApp as its callback.
        /// </summary>
        protected void SauronInitialisationFailed(OnSauronInitialisationFailed e)
        {
            _sauronInitialized = false;
            UnsuscribeToSauronEvents();
            Debug.LogError("Sauron failed to initialize");

            int localizedTextCode = LanguageManager.GetCode(_sauronInitFailedLocaCodeID);
            string message = "Sauron failed to initialize";
            if (localizedTextCode >= 0)
            {
                message = LanguageManager.GetSentence(localizedTextCode);
            }
            message += string.Format(" ({0})", e.errorCode);
            Get.Event.Trigger(new OnWarning(message, QuitApp));
        }

        // Anything that needs to be true to open the main UI
        protected void InitializePostConnection()
        {
            // Runs after addressables are ready or skipped; the dev UI is shown only when the
            // launcher is not in production.
            onAuthorized.Invoke();
            EnableDevUI(!ProductLauncher.IsProd);
        }

        //##################################################
        // Auth state changming
        //##################################################

        public void LoggedBackAfterLogout()
        {
            // Reloads addressables only when the product ID or group bundle has changed; otherwise
            // nothing happens.
            LoadAddressablesIfChangedContext();
        }

        //##################################################
        // EVENT HANDLING
        //##################################################

        protected void SuscribeToSauronEvents()
        {
            // The flag makes repeated calls harmless, and UnsuscribeToSauronEvents clears it so a
            // later subscribe registers again.
            if (_sauronEventsInitialized)
            {
                return;
            }
            Get.Event.AddListener<OnSauronInitialisationDone>(new OnSauronInitialisationDone(), SauronInitialisationDone);
            Get.Event.AddListener<OnSauronInitialisationFailed>(new OnSauronInitialisationFailed(), SauronInitialisationFailed);
            _sauronEventsInitialized = true;
        }

        protected void UnsuscribeToSauronEvents()
        {
            if (!_sauronEventsInitialized)
            {
                return;
            }
            Get.Event.RemoveListener<OnSauronInitialisationDone>(new OnSauronInitialisationDone(), SauronInitialisationDone);
            Get.Event.RemoveListener<OnSauronInitialisationFailed>(new OnSauronInitialisationFailed(), SauronInitialisationFailed);
            _sauronEventsInitialized = false;
        }

        protected void OnShowCredentialsUI(OnShowCredentialsUI e)
        {
            // Abort if we are currently downloading impt files
            if (_isDownloading) { return; }
            // Showing switches to the launcher layout and turns loading off. Hiding restores the
            // layout for the current beacon and, on the Launcher beacon, shows the initialisation
            // loading text again.
            if (e.show)
            {
                LauncherUI();
                Get.Event.Trigger(new OnLoading(false));
            }
            else
            {
                SetupAccordingToBeaconType(CYDATOBeacon.CurrentBeaconType);
                if(CYDATOBeacon.CurrentBeaconType == BeaconType.Launcher)
                {
                    Get.Event.Trigger(new OnLoading(new LanguageCode(LanguageManager.GetCode("ui_initialisation"))));
                }
            }
        }

        //##################################################
        // ADDRESSABLES
        //##################################################

        protected void InitializeAddressables()
        {
            // Passes the Sauron-derived values and the production flag to
            // ImmersiveAddressable.Initialise. Its completion callback continues with
            // SetupAddressables, which ends in InitializePostConnection.
            GetInfoFromSauron(out string productID, out string groupBundleName);
            ImmersiveAddressable.Initialise(ProductLauncher.IsProd, productID, groupBundleName, () => {
                SetupAddressables(InitializePostConnection);
            });
        }

        // Get the ProductID and groupbundle name from Sauron, if Sauron is initialized and accounData is loaded
        protected void GetInfoFromSauron(out string productID, out string groupBundleName)
        {
            // Both outputs are always assigned. The product ID is filled only when the DRM is
            // used, and the group bundle name also needs the nullable account data to hold a
            // value.
            productID = "";
            groupBundleName = "";
            if (Sauron.Sauron.UsingImmersiveDRM)
            {
                productID = ProductLauncher.CurrentProductID.ToString();
                var accountData = Sauron.Sauron.ImmersiveDRM.accountData;
                if (accountData != null)
                {
                    groupBundleName = accountData.Value.groupBundleName;
                }
            }
        }

        // In case of a reconnect, where the groupbundle has changed, pull AGAIN the missing remote files
        protected async void LoadAddressablesIfChangedContext()
        {
            GetInfoFromSauron(out string productID, out string groupBundleName);
            // Each placeholder gets an underscore-prefixed value, or an empty one when blank; a
            // group bundle named alpha gives "_alpha" for "$GBN$". The bool from AddSwitcher
            // serves as the changed flag below.
            bool productIDChanged = ImmersiveAddressable.AddSwitcher("$PID$", string.IsNullOrWhiteSpace(productID) ? "" : ("_" + productID), true);
            bool groupBundleChanged = ImmersiveAddressable.AddSwitcher("$GBN$", string.IsNullOrWhiteSpace(groupBundleName) ? "" : ("_" + groupBundleName), true);

            // On a change, the launcher layout is shown during the reload and the beacon layout is
            // restored afterwards, with ImmersiveAddressable.OnReloadedInvoke as the post-download
            // callback.
            if (productIDChanged || groupBundleChanged)
            {
                LauncherUI();
                // We have a new context !
                await LoadAddressables(ImmersiveAddressable.OnReloadedInvoke);
                SetupAccordingToBeaconType(CYDATOBeacon.CurrentBeaconType);
            }
        }

        protected async void SetupAddressables(System.Action callback)
        {
            // Without the immersive DRM no remote content is loaded and the callback runs at once.
            if (!Sauron.Sauron.UsingImmersiveDRM)
            {
                callback?.Invoke();
                return;
            }
            if (!ProductLauncher.IsProd)
            {
                // Outside production, "$ENV$" is set to "dev." before any catalog is loaded.
                ImmersiveAddressable.AddSwitcher("$ENV$", "dev.", true);
            }

            await LoadAddressables(callback);
        }

        protected async Task LoadAddressables(System.Action callback)
        {
            // Sets _isDownloading and shows loading before anything is fetched; each path below
            // clears the flag again.
            _isDownloading = true;
            Get.Event.Trigger(new OnLoading(true));
            // Load remote files first, because we downloaded it if needed, and, THEN, cache files
            await ImmersiveAddressable.LoadCatalogAsync(ImmersiveAddressable.SharedCatalogURL);
            await ImmersiveAddressable.LoadCatalogAsync(ImmersiveAddressable.ProductCatalogURL);

            // CAREFUL -> downloading dependencies can take a looooong time !!
            var labelsToDownload = new List<string>() { "white_label", ImmersiveAddressable.SharedWhiteLabel };
            // The labels are white_label, the shared white label and, when the account has a group
            // bundle, that bundle too.
            var accountData = Sauron.Sauron.ImmersiveDRM.accountData;
            if (accountData != null && !string.IsNullOrWhiteSpace(accountData.Value.groupBundleName))
            {
                labelsToDownload.Add(accountData.Value.groupBundleName);
                // Duplicates are removed only when a group bundle was added; otherwise the two
                // base labels are used as listed.
                var handler = ImmersiveAddressable.GetLabelsToDownloadsWithoutDuplicates(labelsToDownload);
                await handler;
                labelsToDownload = handler.Result;
            }

            // IsOnline is checked only when some bundle is missing from the cache, because &&
            // short-circuits. Missing bundles with no connection clear the flag and show the
            // warning, and the callback is never called on that path.
            if ((await ImmersiveAddressable.GetNotCachedBundles(labelsToDownload)).Count > 0 &&
                !HttpsNetwork.IsOnline())
            {
                _isDownloading = false;
                WarningNoAuth("Cache not found, and internet is unreachable, please retry after connecting to internet");
            }
            else
            {
                await DownloadBundles(labelsToDownload, callback);
            }
        }

        /// <summary>
        /// Downloads each label's dependencies one after another and reports progress on every
        /// tick. Afterwards it clears _isDownloading, hides loading except on the Launcher beacon,
        /// signals the stop and runs the callback last.
        /// </summary>
        protected async Task DownloadBundles(List<string> labels, System.Action callback)
        {
            foreach (var label in labels)
            {
                await ImmersiveAddressable.LoadDependenciesTick(label,
                                                                null,
                                                                (downLoadStatus, progress) => {
                                                                    OnDownloadingAddressables(downLoadStatus, progress);
                                                                });
            }
            _isDownloading = false;
            if(CYDATOBeacon.CurrentBeaconType != BeaconType.Launcher)
            {
                Get.Event.Trigger(new OnLoading(false));
            }
            Get.Event.Trigger(new OnDownloadStop());
            callback?.Invoke();
        }

        // Called when Bundles are downloading in progress
        protected void OnDownloadingAddressables(DownloadStatus downloadStatus, float overallProgress)
        {
            // Called each frame while downloading
            if (downloadStatus.IsDone)
            {
                // There are three messages by state: done comes first, then a byte-counted
                // download once the total size is known, and otherwise the initializing text with
                // only a percent.
                Get.Event.Trigger(new OnDownloading("Finalizing initialization of the dependencies", downloadStatus.Percent));
            }
            else if (downloadStatus.TotalBytes > 0)
            {
                Get.Event.Trigger(new OnDownloading("Downloading dependencies' bundles", downloadStatus.Percent, downloadStatus.DownloadedBytes, downloadStatus.TotalBytes));
            }
            else
            {
                Get.Event.Trigger(new OnDownloading("Initializing dependencies", downloadStatus.Percent));
            }
        }
    }
}
