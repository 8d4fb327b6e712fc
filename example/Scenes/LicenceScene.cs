/*
 * Builds the licence manager scene in code. It first readies the command line, the local database
 * and the device id. It then creates AppLicense, the InterfaceController, its four placement
 * anchors and its four panels, and builds the header last. Panel<T> gives each panel its
 * component, CanvasGroup and Container. The out Transform c it returns is reused, so each block of
 * Add calls fills the panel just made. Text labels are set as LanguageCode values that Code builds
 * from localisation keys.
 */
using NorviMex.Sauron;
using NorviMex.Sauron.Database;
using NorviMex.Tools.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// 013's licence manager: AppLicense, the header (Version, Quit, DevMode), and the InterfaceController with its anchors
        /// and four panels, each showing its Container: Login (Mail, Password, SignIn, ForgotPassword, CreateAccount, Message),
        /// Licences (tabs Linked and Available, Refresh, rows in Content, LinkSelected, Logout and its warning's Yes/No, the
        /// duplicate warnings, DeviceInfo), Backend (Prod, Dev) and Developer (the database console: Table, Key, Value, Get, Set).
        /// </summary>
        private static void BuildLicence()
        {
            // 013 starts none of Sauron's setup: the host hands Sauron the command line, as SauronCore does in the launcher
            // (--backendweb=local: the online check asks this machine's back end).
            ArgumentManager.Initialise();
            // The headset's identity: on the device, its provider app (Android only) gives it and it is kept in the shared
            // database; here the host stores this machine's there once, before the app starts.
            LocalDatabase.Connect(false);
            // The callback writes only when the stored id is null, empty or whitespace, so an id
            // already in the shared database is kept; SystemInfo.deviceUniqueIdentifier is Unity's
            // id for this machine.
            SharedData.GetPropertyString("DeviceID", id => { if (string.IsNullOrWhiteSpace(id)) SharedData.SetPropertyString("DeviceID", SystemInfo.deviceUniqueIdentifier); });

            Create("App").AddComponent<AppLicense>();
            GameObject ui = Create("Interface");
            // The controller sits on the Interface root, and every panel below is created under
            // that same object.
            InterfaceController controller = ui.AddComponent<InterfaceController>();
            // where the panels go: in front of the user, on the left, above, and far away when hidden
            var places = new[] { (PanelPosition.Main, new Vector3(0f, 0f, 2f)), (PanelPosition.Left, new Vector3(-1.5f, 0f, 2f)),
                (PanelPosition.Top, new Vector3(0f, 1f, 2f)), (PanelPosition.Far, new Vector3(0f, 0f, 50f)) };
            // anchors is filled in the same order as places, so anchors[i] stands for places[i]
            // throughout the loop.
            var anchors = new AnchorPanel[places.Length];
            Transform anchorsParent = Create("Anchors", ui.transform).transform;
            for (int i = 0; i < places.Length; i++)
            {
                // Each anchor is named after its position value, so the first is "Main". Setting
                // transform.position places it in world space at its vector, such as Far at (0, 0,
                // 50), whatever its parent.
                anchors[i] = Create(places[i].Item1.ToString(), anchorsParent).AddComponent<AnchorPanel>();
                anchors[i].transform.position = places[i].Item2;
                SetField(anchors[i], "position", places[i].Item1);
            }
            SetField(controller, "positions", anchors);

            // c now holds the Login panel's Container, and every Add up to the next Panel call
            // puts its object there.
            LoginUI login = Panel<LoginUI>("Login", ui, PanelIdentifier.Login, out Transform c);
            login.inputMail = Add<InputField>("Mail", c);
            login.inputPassword = Add<InputField>("Password", c);
            // The Password content type makes the field mask what is typed.
            login.inputPassword.contentType = InputField.ContentType.Password;
            login.outputMessage = Add<Text>("Message", c);
            // These buttons use AddListener, which binds the methods at run time, unlike the
            // persistent calls that PanelButton makes in the launcher.
            Add<Button>("SignIn", c).onClick.AddListener(login.OnClickLogin);
            Add<Button>("ForgotPassword", c).onClick.AddListener(login.ForgotPassword);
            Add<Button>("CreateAccount", c).onClick.AddListener(login.OpenCreateAccountWebPage);
            // The login shows the device id under the same "lic_device_id" label as the Licences
            // panel.
            SetField(login, "_deviceIDText", Add<Text>("DeviceID", c));
            SetField(login, "_deviceIDLabelCode", Code("lic_device_id"));
            // The waiting screen sits in the Container and holds the spinner image.
            GameObject waiting = Create("Waiting", c);
            SetField(login, "_waitingScreen", waiting);
            SetField(login, "_waitingImage", Add<Image>("Spinner", waiting.transform));
            SetField(controller, "panelLogin", login);

            // Panel reassigns c, so the licence controls below go into the Licences panel's
            // Container.
            LicenseManagerUI licences = Panel<LicenseManagerUI>("Licences", ui, PanelIdentifier.License, out c);
            // C# lets fields be passed as out, so Tab writes the Linked tab's label, icon and both
            // backgrounds straight into the panel's fields.
            licences.btLinked = Tab("Linked", c, out licences.linkedButtonText, out licences.linkedIcon, out licences.linkedButtonSelectedBackground, out licences.linkedButtonUnSelectedBackground);
            licences.btAvailable = Tab("Available", c, out licences.availableButtonText, out licences.availableIcon, out licences.availableButtonSelectedBackground, out licences.availableButtonUnSelectedBackground);
            licences.refreshButton = Add<Button>("Refresh", c);
            licences.spaceNextToRefreshButton = Create("RefreshSpace", c);
            licences.content = Create("Content", c).transform;
            licences.nothingToDisplayText = Add<Text>("Nothing", c);
            licences.btLinkSelected = Add<Button>("LinkSelected", c);
            // Label children sit under their buttons, not directly in the Container.
            licences.linkSelectedButtonText = Add<Text>("Label", licences.btLinkSelected.transform);
            licences.userMailText = Add<Text>("UserMail", c);
            licences.userIDText = Add<Text>("UserID", c);
            licences.deviceIDText = Add<Text>("DeviceID", c);
            licences.logoutButton = Add<Button>("Logout", c);
            licences.logoutText = Add<Text>("Label", licences.logoutButton.transform);
            licences.deviceOnlineText = Add<Text>("DeviceOnline", c);
            licences.accessServerText = Add<Text>("AccessServer", c);
            licences.warningLogoutGameObject = Create("LogoutWarning", c);
            // w only shortens the path to the logout warning; its title, question and Yes/No
            // buttons go under it.
            Transform w = licences.warningLogoutGameObject.transform;
            licences.warningLogoutText = Add<Text>("Title", w);
            licences.warningQuestionText = Add<Text>("Question", w);
            licences.warningYesButton = Add<Button>("Yes", w);
            licences.warningYesButtonText = Add<Text>("Label", licences.warningYesButton.transform);
            licences.warningNoButton = Add<Button>("No", w);
            licences.warningNoButtonText = Add<Text>("Label", licences.warningNoButton.transform);
            // Each duplicate warning is its own object in the Container with a single Title text,
            // whose wording comes from the keys below.
            licences.warningDuplicateLinkedGameObject = Create("DuplicateLinkedWarning", c);
            licences.warningDuplicateLinkedTitleText = Add<Text>("Title", licences.warningDuplicateLinkedGameObject.transform);
            licences.warningDuplicateSelectedGameObject = Create("DuplicateSelectedWarning", c);
            licences.warningDuplicateSelectedTitleText = Add<Text>("Title", licences.warningDuplicateSelectedGameObject.transform);
            // There are eighteen pairs of field name and localisation key. "lic_logout" is used
            // twice, so the logout button and the logout warning's title get the same text.
            foreach (var (field, key) in new[] { ("availableCode", "lic_available"), ("linkedCode", "lic_linked"), ("nothingToDisplayCode", "lic_nothing"),
                ("linkSelectedNoneCode", "lic_link_none"), ("linkSelectedSingularCode", "lic_link_one"), ("linkSelectedPluralCode", "lic_link_many"),
                ("userMailLabelCode", "lic_user_mail"), ("userIDLabelCode", "lic_user_id"), ("logoutLabelCode", "lic_logout"),
                ("deviceIDLabelCode", "lic_device_id"), ("deviceOnlineLabelCode", "lic_device_online"), ("accessServerLabelCode", "lic_access_server"),
                ("warningLogoutCode", "lic_logout"), ("warningQuestionCode", "lic_logout_question"), ("warningYesButtonCode", "lic_yes"),
                ("warningNoButtonCode", "lic_no"), ("warningDuplicateLinkedTitleCode", "lic_duplicate_linked"),
                ("warningDuplicateSelectedTitleCode", "lic_duplicate_selected") })
                SetField(licences, field, Code(key));
            // The row template is built once here, and LicenceRow returns its LicenseUI.
            licences.rowPrefab = LicenceRow();
            DeviceInfoUI device = Add<DeviceInfoUI>("DeviceInfo", c);
            // The device info gets the licences panel as its panel field and its status parts as
            // children.
            SetField(device, "panel", licences);
            device.displayOnlineStatus = Add<Image>("Online", device.transform);
            device.displayImmersiveStatus = Add<Image>("Server", device.transform);
            device.displayImmersivePing = Add<Text>("Ping", device.transform);
            // Both status sprites are Blank placeholders.
            device.spriteIsOnline = Blank("Online");
            device.spriteIsOffline = Blank("Offline");
            SetField(controller, "panelLicence", licences);

            BackendSwitcher backend = Panel<BackendSwitcher>("Backend", ui, PanelIdentifier.Backend, out c);
            backend.btnProd = Add<Button>("Prod", c);
            backend.btnDev = Add<Button>("Dev", c);
            SetField(controller, "panelBackend", backend);

            // The fourth panel, DeveloperInfo, gets its three input fields and its output text
            // before its Get and Set buttons.
            ImmersiveDevMode developer = Panel<ImmersiveDevMode>("Developer", ui, PanelIdentifier.DeveloperInfo, out c);
            developer.inTable = Add<InputField>("Table", c);
            developer.inKey = Add<InputField>("Key", c);
            developer.inValue = Add<InputField>("Value", c);
            developer.output = Add<Text>("Output", c);
            Add<Button>("Get", c).onClick.AddListener(developer.OnGet);
            Add<Button>("Set", c).onClick.AddListener(developer.OnSet);
            SetField(controller, "panelDeveloper", developer);

            // The header is made at the scene root, apart from the Interface object and its
            // panels.
            Header header = Create("Header").AddComponent<Header>();
            SetField(header, "_versionText", Add<Text>("Version", header.transform));
            Button quit = Add<Button>("Quit", header.transform);
            quit.onClick.AddListener(header.QuitApp);
            // The quit label is a child of the Quit button, and its text comes from "lic_quit".
            SetField(header, "_quitAppText", Add<Text>("Label", quit.transform));
            SetField(header, "_quitAppCode", Code("lic_quit"));
            Add<Button>("DevMode", header.transform).onClick.AddListener(header.OnClickDevMode);
            // This takes the login panel's mail field, so the header must be built after the login
            // panel.
            SetField(header, "_mailInputField", login.inputMail);
        }

        /// <summary>A panel: its component, its CanvasGroup and the Container it shows and hides.</summary>
        private static T Panel<T>(string name, GameObject parent, PanelIdentifier identifier, out Transform container) where T : DefaultPanel
        {
            // Add creates the panel under the parent and its Container as a child of it; the
            // CanvasGroup goes on the panel's own object, not on the Container.
            T panel = Add<T>(name, parent.transform);
            container = Create("Container", panel.transform).transform;
            SetField(panel, "identifier", identifier);
            SetField(panel, "group", panel.gameObject.AddComponent<CanvasGroup>());
            SetField(panel, "container", container.gameObject);
            return panel;
        }

        private static Button Tab(string name, Transform parent, out Text label, out Image icon, out GameObject selected, out GameObject unselected)
        {
            // Selected and Unselected are two empty objects under the tab, handed back through out
            // together with its label and icon.
            Button tab = Add<Button>(name, parent);
            label = Add<Text>("Label", tab.transform);
            icon = Add<Image>("Icon", tab.transform);
            selected = Create("Selected", tab.transform);
            unselected = Create("Unselected", tab.transform);
            return tab;
        }

        /// <summary>The licence row prefab: its toggle Select, its texts and the product's Image.</summary>
        private static LicenseUI LicenceRow()
        {
            LicenseUI row = Prefab("LicenceRow").AddComponent<LicenseUI>();
            // The background Image sits on the row's own object, and its normal colour is set to
            // white below.
            SetField(row, "backgroundImage", row.gameObject.AddComponent<Image>());
            Transform t = row.transform;
            // The Select toggle sits under its own Selection object, which the row keeps as
            // selectToggleContainer.
            GameObject selection = Create("Selection", t);
            SetField(row, "selectToggleContainer", selection);
            SetField(row, "selectToggle", Add<Toggle>("Select", selection.transform));
            SetField(row, "backgroundNormalColor", Color.white);
            // There are six pairs of field name and child name, and each child gets a Text;
            // beginDate, for example, goes on a child named "Begin".
            foreach (var (field, name) in new[] { ("licenseID", "LicenceID"), ("productID", "ProductID"), ("productName", "ProductName"),
                ("beginDate", "Begin"), ("endDate", "End"), ("validityTime", "Validity") })
                SetField(row, field, Add<Text>(name, t));
            SetField(row, "productImage", Add<Image>("Image", t));
            SetField(row, "productImageNone", Blank("NoImage"));
            // Eleven label codes, with singular and plural forms for years, months and days.
            foreach (var (field, key) in new[] { ("licenseIDLabelCode", "lic_licence"), ("productIDLabelCode", "lic_product"),
                ("beginDateLabelCode", "lic_begin"), ("endDateLabelCode", "lic_end"), ("validityTimeLabelCode", "lic_validity"),
                ("yearCode", "lic_year"), ("monthCode", "lic_month"), ("dayCode", "lic_day"),
                ("yearsCode", "lic_years"), ("monthsCode", "lic_months"), ("daysCode", "lic_days") })
                SetField(row, field, Code(key));
            return row;
        }

        /// <summary>
        /// Create, then AddComponent: the helper that every panel part above goes through.
        /// </summary>
        private static T Add<T>(string name, Transform parent) where T : Component => Create(name, parent).AddComponent<T>();

        /// <summary>
        /// GetCode turns the key into the code that a new LanguageCode wraps, and each call makes a
        /// new one.
        /// </summary>
        private static LanguageCode Code(string key) => new LanguageCode(LanguageManager.GetCode(key));

        /// <summary>A placeholder sprite (no art here) named so.</summary>
        private static Sprite Blank(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
    }
}
