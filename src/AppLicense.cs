/*
 * Drives sign-in and licence access for one scene object that is reached through static members.
 * On start it connects the local database and the network, reads the stored backend flag, and then
 * reads the stored device id and account. A stored account with a positive id and a saved token
 * restores the session without a new login. Fresh logins enter through LoggedWithCredential, and
 * StaticDisconnect undoes the session and clears what the restore path reads. License calls go to
 * a per-account LicenseDB that is created whenever an account is set.
 */
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using NorviMex.Tools.Core.Event;
using NorviMex.Sauron;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Network;
using NorviMex.Sauron.RightsManagement;

public class AppLicense : MonoBehaviour
{
    /// <summary>
    /// Raised after SetupUser has stored a new account and created its databases.
    /// </summary>
    public static System.Action OnAccountChanged;
    /// <summary>
    /// Raised once DEVICE_ID holds its final value, whether that value came from storage or from
    /// Android.
    /// </summary>
    public static System.Action OnDeviceIDChanged;

    public static bool IS_DEVELOPER_MODE { get; private set; }
    public static AppLicense Instance { get; private set; }
    public static string DEVICE_ID { get; private set; }
    public static string USER_MAIL { get; private set; }
    public static bool IsConnected { get; private set; }

    public UserData userDB { get; private set; }
    public LicenseDB licenseDB { get; private set; }
    public AccountSmallData account { get; private set; }

    /// <summary>
    /// Holds -1 while no account is set: at start and after StaticDisconnect.
    /// </summary>
    public static int CONNECTED_ACCOUNT_ID { get; private set; }

    /// <summary>
    /// Holds the running Android polling coroutine, so a second blank device id stops the first
    /// poll before it starts another.
    /// </summary>
    private Coroutine _getDeviceIDCoroutine;


    void Awake()
    {
        // A later Awake on another AppLicense would replace this, and every static member then
        // works on that one.
        Instance = this;
    }

    private async void Start()
    {
        CONNECTED_ACCOUNT_ID = -1;

        InterfaceController.StaticApplyState(InterfaceStateType.Login, true);

        // Both setups finish before the backend flag is read, so the rest of the start-up chain
        // runs only after them.
        await LocalDatabase.Connect(false);

        await HttpsNetwork.Initialise();

        SharedData.GetPropertyBool("isDevBackend", OnCallbackBackendMode);
    }

    /// <summary>
    /// Continues start-up once the stored backend flag arrives: it applies the backend first, then
    /// asks for the device id and the account.
    /// </summary>
    protected void OnCallbackBackendMode (bool isDevBackend) {
        Debug.Log("DevMode:" + isDevBackend);

        BackendSwitcher.Initialise(isDevBackend);

        // Only a true flag calls SetDevMode; false leaves IS_DEVELOPER_MODE at its default false
        // and the dev interface states untouched.
        if (isDevBackend) { SetDevMode(isDevBackend); }

        SharedData.GetPropertyString("DeviceID", OnCallbackDeviceID);
        SharedData.GetPropertyString("useraccount", OnCallbackUserAccount);
    }

    public void AddLicense(LicenseData data)
    {
        // Does nothing when no account has been set up or its database is not valid; DeleteLicense
        // keeps the same guard and also needs a license id.
        if (this.licenseDB != null && licenseDB.IsValid)
        {
            licenseDB.AddLicense(data);
        }
    }

    public void DeleteLicense (LicenseData data) {
        if (this.licenseDB != null && licenseDB.IsValid && data.id.HasValue)
        {
            licenseDB.DeleteLicense(data.id.Value);
        }
    }

    #region ACCOUNT MANAGEMENT
    private void OnCallbackDeviceID(string obj)
    {
        // A blank stored id means none has been saved yet, so it is fetched from Android and then
        // saved under the same key, which lets the next start take the else branch.
        if (string.IsNullOrWhiteSpace(obj))
        {
            if (_getDeviceIDCoroutine != null)
            {
                StopCoroutine(_getDeviceIDCoroutine);
                _getDeviceIDCoroutine = null;
            }

            _getDeviceIDCoroutine = StartCoroutine(GetDeviceIDFromAndroidCoroutine(() =>
            {
                SystemApp.SetRawDeviceID(AppLicense.DEVICE_ID);
                SharedData.SetPropertyString("DeviceID", AppLicense.DEVICE_ID);
                OnDeviceIDChanged?.Invoke();
            }));
        }
        else
        {
            DEVICE_ID = obj;
            SystemApp.SetRawDeviceID(obj);
            OnDeviceIDChanged?.Invoke();
        }
    }

    /// <summary>
    /// Get the device id from android and continue to store it
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    private IEnumerator GetDeviceIDFromAndroidCoroutine(System.Action callback)
    {
        // AndroidAccess returns an empty string on failure, so this loop retries every 0.1 seconds
        // with no limit; the callback does not publish the id until a non-blank one arrives.
        DEVICE_ID = AndroidAccess.GetDeviceID();
        while (string.IsNullOrWhiteSpace(DEVICE_ID))
        {
            Debug.LogError("Device ID could not be generated from android, retrying in 100ms");
            yield return new WaitForSeconds(0.1f);
            DEVICE_ID = AndroidAccess.GetDeviceID();
        }

        // Cleared before the callback runs, so no poll is recorded as running while the id is
        // being stored.
        _getDeviceIDCoroutine = null;

        callback?.Invoke();
    }

    private void OnCallbackUserAccount(string json)
    {
        // An empty string resets the account to its default; either way, the id check below
        // decides whether a stored session is restored.
        if (string.IsNullOrWhiteSpace(json)) { this.account = default; }
        else
        {
            this.account = JsonConvert.DeserializeObject<AccountSmallData>(json);
        }

        Debug.Log("OnCallbackAccount:" + account.id + " - " + account.mail);

        // A non-positive id means there is no saved account: only the wait screen is hidden, and
        // the login state shown in Start stays up.
        if (account.id <= 0)
        {
            InterfaceController.StaticApplyState(InterfaceStateType.LoginWaitScreen, false);
            return;
        }

        // SetupUser must run before the token read, because it creates the userDB that the token
        // is read from.
        SetupUser(account);

        //retrieving db token
        userDB.GetData("token", OnCallbackToken);
    }

    private void OnCallbackToken(string token)
    {
        // An account with no saved token stays set up but not connected: IsConnected stays false
        // and only the wait screen is hidden.
        if (string.IsNullOrWhiteSpace(token))
        {
            InterfaceController.StaticApplyState(InterfaceStateType.LoginWaitScreen, false);
            return;
        }

        SetupToken(token);
    }

    /// <summary>
    /// Handles a fresh login. A blank token logs an error flagged to force an exit and leaves all
    /// state unchanged.
    /// </summary>
    public void LoggedWithCredential(string token, AccountSmallData account)
    {
        if (string.IsNullOrWhiteSpace(token))
        {
            NorviMex.Tools.Errors.ErrorTool.Log(new NorviMex.Tools.Errors.ErrorData() { code = "TOKEN_INVALID", message = "Invalid token received by server", forceExit = true });
            return;
        }

        SetupUser(account);
        // The account JSON and the token are saved under the keys the start-up path reads, so the
        // next launch can restore this session.
        SharedData.SetPropertyString("useraccount", JsonConvert.SerializeObject(account));


        SetupToken(token);
        // Written after SetupUser, which creates the userDB for this account.
        this.userDB.SetData("token", token);

        InterfaceController.StaticApplyState(InterfaceStateType.Login, false);
        Get.Event.Trigger(new OnLoggedInWithCredential(token, account.mail));
    }

    /// <summary>
    /// Marks the session connected by handing the token to the network layer as its authorization
    /// key, then swaps the login interface for the licences interface.
    /// </summary>
    private void SetupToken (string token) {
        HttpsNetwork.AUTHORIZATION_KEY = token;
        IsConnected = true;

        InterfaceController.StaticApplyState(InterfaceStateType.Login, false);
        InterfaceController.StaticApplyState(InterfaceStateType.Licences, true, 0.5f);
    }

    /// <summary>
    /// Each account gets its own UserData and LicenseDB keyed by its id as text, so a new account
    /// replaces both; OnAccountChanged fires only after they exist.
    /// </summary>
    private void SetupUser (AccountSmallData account) {
        this.account = account;
        AppLicense.CONNECTED_ACCOUNT_ID = account.id;
        AppLicense.USER_MAIL = account.mail;

        this.userDB = new UserData(account.id.ToString());
        this.licenseDB = new LicenseDB(account.id.ToString());

        OnAccountChanged?.Invoke();
    }
    #endregion  

    public void SetDevMode(bool devModeValue)
    {
        // The backend and dev interface states are shown or hidden together with the flag.
        IS_DEVELOPER_MODE = devModeValue;

        InterfaceController.StaticApplyState(InterfaceStateType.Backend, IS_DEVELOPER_MODE);
        InterfaceController.StaticApplyState(InterfaceStateType.Dev, IS_DEVELOPER_MODE);
    }

    #region STATIC
    public static void StaticSwitchDevMode () {
        Instance.SetDevMode(!AppLicense.IS_DEVELOPER_MODE);
    }

    public static void StaticAddLicense (LicenseData data) {
        Instance.AddLicense(data);
    }

    public static void StaticDeleteLicense (LicenseData data) {
        Instance.DeleteLicense(data);
    }

    public static void StaticDisconnect()
    {
        // Returns at once when not connected, so an account that was set up without a token is not
        // cleared here.
        if (!IsConnected) { return; }

        InterfaceController.StaticApplyState(InterfaceStateType.Licences, false);
        InterfaceController.StaticApplyState(InterfaceStateType.LoginWaitScreen, false);
        InterfaceController.StaticApplyState(InterfaceStateType.Login, true, 0.5f);
        HttpsNetwork.AUTHORIZATION_KEY = "";
        AppLicense.CONNECTED_ACCOUNT_ID = -1;
        Instance.licenseDB = null;
        IsConnected = false;

        // The session is cleared in memory first, then the stored token and account data are
        // deleted so the next start finds nothing to restore; a failure while deleting is only
        // logged, and userDB is then kept.
        if (Instance.userDB != null && Instance.userDB.IsValid)
        {
            try
            {
                Instance.userDB.DeleteData("accountData");
                Instance.userDB.DeleteData("token");
                Instance.userDB = null;
         
                SharedData.SetPropertyString("useraccount", "");
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }

    /// <summary>
    /// Force a connection process of your application
    /// </summary>
    /// <param name="token"></param>
    public static void StaticLogin (string token, AccountSmallData account) {
        Instance.LoggedWithCredential(token, account);
    }

    /// <summary>
    /// Retrieving all the licences available in your accound <br></br>
    /// Callback - The list of all licences available
    /// </summary>
    /// <param name="Callback"></param>
    public static void GetAllLicences (System.Action<string[]> Callback)
    {
        // The callback receives null when there is no instance or no valid license database, that
        // is, before any account has been set up or after a disconnect.
        if (Instance == null || Instance.licenseDB == null || !Instance.licenseDB.IsValid)
        {
            Callback?.Invoke(null);
            return;
        }

        Instance.licenseDB.GetAllRawData(Callback);
    }
    #endregion
}
