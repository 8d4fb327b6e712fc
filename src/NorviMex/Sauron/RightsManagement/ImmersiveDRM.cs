/*
 * Authenticates a user against a backend and decides whether they hold a usable license for the
 * current product, falling back to locally stored licenses when offline or when the online check
 * fails. Login first tries a stored account and session token through LoginWithoutCredential; if
 * none is stored it raises a UI event for mail and password entry, whose answer flows through
 * OnCredentialsInputs into the credential Login, which stores account and token and then reruns
 * the token login. The _isRequestRunning and _isConnected flags gate Login, Logout and the online
 * license check, so a successful Login must come before any online check. Account id, mail and the
 * two per-account databases are set by SetUser and cleared by Disconnect, and the mail and
 * databases are static, shared by every instance.
 */
using System;
using System.Collections.Generic;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Launcher;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using NorviMex.Tools.Errors;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using NorviMex.Tools.Core.Event;
using UnityEngine;

namespace NorviMex.Sauron.RightsManagement
{
    public class ImmersiveDRM : IDRM
    {
        public bool HasAuthorization => HttpsNetwork.HasAuthorizationKey;
        /// <summary>
        /// Static and replaced by each SetUser call; SetToken writes into it, so it must already
        /// exist when a token is applied.
        /// </summary>
        public static UserData USER_DATABASE { get; private set; }
        public static LicenseDB LICENSE_DATABASE { get; private set; }
        /// <summary>
        /// -1 means no account is loaded; the constructor and Disconnect both reset it to that
        /// value.
        /// </summary>
        public int ACCOUNT_ID { get; private set; }
        public static string MAIL { get; private set; }
        /// <summary>
        /// Filled from the stored or login account by SetUser, then replaced by the server's copy
        /// when the token login is confirmed online.
        /// </summary>
        public AccountSmallData? accountData;
        /// <summary>
        /// Set while a login, logout or online license check is pending; those entry points refuse
        /// to start while it is true.
        /// </summary>
        private bool _isRequestRunning = false;
        private bool _isConnected = false;
        /// <summary>
        /// Set by whichever license check succeeds and read by SendMonitoring to report the license
        /// id and type.
        /// </summary>
        private LicenseData? validLicense;

        public ImmersiveDRM()
        {
            ACCOUNT_ID = -1;

            // A token given as a launch argument is applied at construction, before any Login
            // call.
            if (ArgumentManager.IsArgumentPresent(ArgumentManager.ArgumentValued.TOKEN, out string tokenValue))
            {
                SetToken(tokenValue);
            }
        }

        public void Login(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            // A second Login while already connected or while another request is pending is
            // refused with a local error.
            if (!_isConnected && !_isRequestRunning)
            {
                _isRequestRunning = true;

                // Both login paths (stored token or typed credentials) end in this wrapper, so the
                // connected flag and the request flag are updated before the caller's callback
                // runs.
                Action localCallback = () =>
                {
                    _isConnected = true;
                    _isRequestRunning = false;
                    SuccessCallback?.Invoke();
                };

                // A missing account or token falls through to the credential UI; an error from the
                // token request goes straight to the caller.
                LoginWithoutCredential(localCallback, () =>
                {
                    PrepareLoginWithCredential(localCallback, ErrorCallback);
                }, ErrorCallback);
            }
            else
            {
                ErrorCallback?.Invoke(new RequestErrorLocal());
            }
        }

        void PrepareLoginWithCredential(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            // Delegates are immutable, so += builds new local delegates: the caller's callbacks
            // still run first, then the credential UI is hidden on success or the error is
            // published for display.
            SuccessCallback += () =>
            {
                Get.Event.Trigger(new OnShowCredentialsUI(false));
            };
            ErrorCallback += (RequestError error) =>
            {
                Get.Event.Trigger(new OnDRMMessageToDisplay(error));
            };

            // The handler routes entered credentials to OnCredentialsInputs with the extended
            // callbacks, so a later credential login hides the UI itself.
            OnSetupDRMUI setupDRMUIEvent = new OnSetupDRMUI
            (
                new MailAndPasswordCredentialsParameters
                (
                    new CredentialsInputHandler(e => OnCredentialsInputs(e, SuccessCallback, ErrorCallback)),
                    (int)CredentialsFeatures.NoPasswordRecovery,
                    "https://portal.example/register"
                )
            );

            if (!HttpsNetwork.IsOnline())
            {
                ErrorProvider.TriggerErrorByCode("SR-001");
                ErrorCallback?.Invoke(new RequestErrorLocal());
            }
            else
            {
                Get.Event.Trigger(setupDRMUIEvent);
                // HasBeenAnswered is read right after Trigger returns, so only a listener that
                // answers during the trigger counts; with none, the request flag is released and
                // an error is reported.
                if (setupDRMUIEvent.HasBeenAnswered)
                {
                    Get.Event.Trigger(new OnShowCredentialsUI(true));
                }
                else
                {
                    _isRequestRunning = false;
                    ErrorCallback?.Invoke(new RequestErrorLocal());
                }
            }
        }

        public void Logout(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            // Logout is only accepted when connected and idle; the extended success callback
            // clears both flags once Disconnect finishes.
            if (_isConnected && !_isRequestRunning)
            {
                _isRequestRunning = true;
                SuccessCallback += () =>
                {
                    _isConnected = false;
                    _isRequestRunning = false;
                };

                Disconnect(SuccessCallback);

            }
            else
            {
                ErrorCallback?.Invoke(new RequestErrorLocal());
            }
        }

        public void IsAuthorized(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            if (HttpsNetwork.IsOnline())
            {
                // Any failure of the online check, including "not connected" or "request already
                // running", falls back to the local license database.
                CheckOnlineLicence(true, SuccessCallback, (RequestError error) => {
                    CheckLocalLicence(SuccessCallback, ErrorCallback);
                });
            }
            else
            {
                CheckLocalLicence(SuccessCallback, ErrorCallback);
            }
        }

        public void IsAuthorizedPassive(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            if (HttpsNetwork.IsOnline())
            {
                // Same flow as IsAuthorized, but false is sent as the activation flag of the
                // online request.
                CheckOnlineLicence(false, SuccessCallback, (RequestError error) => {
                    CheckLocalLicence(SuccessCallback, ErrorCallback);
                });
            }
            else
            {
                CheckLocalLicence(SuccessCallback, ErrorCallback);
            }
        }

        /// <summary>
        /// Scans the stored licenses for the current product and succeeds on the first one that is
        /// usable, not yet ended and already begun.
        /// </summary>
        void CheckLocalLicence(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            if (LICENSE_DATABASE == null || !LICENSE_DATABASE.IsValid)
            {
                ErrorCallback?.Invoke(new RequestErrorLocal(ErrorCode.USERDATABASE_NOT_INITIALIZED, "Local license database is not initialized"));
            }
            else
            {
                LICENSE_DATABASE.GetLicensesByProductID(ProductLauncher.CurrentProductID, (LicenseData[] licenses) =>
                {
                    RequestErrorLocal error = null;
                    long now = SystemApp.DateNow;
                    // Error priority: an inactive license always overwrites the error, an expired
                    // one only fills an empty slot. Example: [expired, inactive] reports inactive,
                    // and [inactive, expired] also reports inactive.
                    foreach (LicenseData license in licenses)
                    {
                        // A null canBeUsed counts as not usable, because only true passes this
                        // test.
                        if (license.canBeUsed != true)
                        {
                            error = new RequestErrorLocal(ErrorCode.INVALID_LICENSE_INACTIVE_OFFLINE, "Invalid authorization, get support from NorviMex. (Product:" + ProductLauncher.CurrentProductID + ")");
                        }
                        else if (license.endDate.GetValueOrDefault() < now)
                        {
                            if (error == null)
                            {
                                error = new RequestErrorLocal(ErrorCode.INVALID_LICENSE_EXPIRED_OFFLINE, "Invalid authorization, get support from NorviMex. (Product:" + ProductLauncher.CurrentProductID + ")");
                            }
                            continue;
                        }
                        else if (license.beginDate.GetValueOrDefault() < now)
                        {
                            validLicense = license;
                            SuccessCallback?.Invoke();
                            return;
                        }
                    }
                    if (error == null)
                    {
                        error = new RequestErrorLocal(ErrorCode.INVALID_LICENSE_UNKNOWN_OFFLINE, "Invalid authorization, get support from NorviMex. (Product:" + ProductLauncher.CurrentProductID + ")");
                    }
                    ErrorCallback?.Invoke(error);
                });
            }
        }

        void CheckOnlineLicence(bool activateLicence, Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            // Runs only after a successful Login and when no other request is pending; otherwise
            // it fails at once, which callers use to fall back to the local check.
            if (_isConnected && !_isRequestRunning)
            {
                _isRequestRunning = true;
                GET_ProductAuthorized cmd = new GET_ProductAuthorized(ProductLauncher.CurrentProductID, activateLicence);
                cmd.Send(() =>
                {
                    // The flag is released before either outcome is handled, so the callbacks may
                    // start another request.
                    _isRequestRunning = false;
                    if (cmd.HasError)
                    {
                        ErrorProvider.TriggerErrorByCode("SR-003", new DynamicValue("MSG", cmd.RequestErrorData.Message));
                        ErrorCallback?.Invoke(cmd.RequestErrorData);
                    }
                    else
                    {
                        LicenseData license = cmd.outputData;
                        // The server's answer is stored even when the license is unusable, so
                        // later offline checks see the same state.
                        SaveLicenseToDB(license);
                        if (license.canBeUsed == true)
                        {
                            validLicense = license;
                            SuccessCallback?.Invoke();
                        }
                        else
                        {
                            ErrorProvider.TriggerErrorByCode("SR-004", new DynamicValue("MSG" , "Product " + ProductLauncher.CurrentProductID));
                            ErrorCallback?.Invoke(new RequestErrorServer(ErrorCode.INVALID_LICENSE_INACTIVE_ONLINE, "Invalid authorization, get support from NorviMex. (Product:" + ProductLauncher.CurrentProductID + ")"));
                        }
                    }
                });
            }
            else
            {
                ErrorCallback?.Invoke(new RequestErrorLocal(ErrorCode.REQUEST_UNAVAILABLE, "[CheckOnlineLicence] Request already running or device not connected (" + (activateLicence ? "1" : "0") + ")"));
            }
        }

        void SaveLicenseToDB(LicenseData d, Action Callback = null)
        {
            // save to database
            if (d.id != null && LICENSE_DATABASE != null && LICENSE_DATABASE.IsValid)
            {
                LICENSE_DATABASE.AddLicense(d, Callback);
            }
        }

        public bool IsRequestRunning() => _isRequestRunning;
        public bool IsConnected() => _isConnected;
        
        public void OnBeginExercice()
        {
        }

        public void OnEndExercice()
        {
        }

        public void OnApplicationClose()
        {
        }

        public DRMEnum GetDRMEnum()
        {
            return DRMEnum.ImmersiveDRM;
        }

        void OnCredentialsInputs(CredentialsInputs e, Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            // Inputs of any other type are ignored, so neither callback runs and the credential UI
            // stays open.
            MailAndPasswordCredentialsInputs mailInputs = e as MailAndPasswordCredentialsInputs;
            if (mailInputs != null)
            {
                Login(mailInputs.mail, mailInputs.password, SuccessCallback, ErrorCallback);
            }
        }


    #region user info

        void SetUser(AccountSmallData account)
        {
            // Persists the account as JSON under "useraccount", the same key
            // LoginWithoutCredential reads back.
            SharedData.SetPropertyString("useraccount", JsonConvert.SerializeObject(account));

            ACCOUNT_ID = account.id;
            MAIL = account.mail;
            // Fresh per-account databases keyed by the account id replace any previous ones.
            USER_DATABASE = new UserData(account.id.ToString());
            LICENSE_DATABASE = new LicenseDB(account.id.ToString());
            accountData = account;
        }

        void SetToken(string tokenValue)
        {
            USER_DATABASE.SetData("token", tokenValue);
            HttpsNetwork.AUTHORIZATION_KEY = tokenValue;
            IFLog.Info = "[DRM] SessionToken set";
        }

        #endregion user info

        public void Login(string mail, string password, Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            POST_DRM_Login cmd = new POST_DRM_Login(new LoginInput() { mail = mail, password = password });
            cmd.Send(() =>
            {
                if (cmd.HasError)
                {
                    ErrorCallback?.Invoke(cmd.RequestErrorData);
                }
                else
                {
                    // Account is stored before the token because SetToken writes into the user
                    // database that SetUser creates.
                    SetUser(cmd.outputData.account);
                    SetToken(cmd.outputData.token);
                    // SuccessCallback is passed as both the success and the no-token callback, so
                    // a token that reads back empty still ends in success. The request flags are
                    // handled by the wrapper from the parameterless Login.
                    LoginWithoutCredential(SuccessCallback, SuccessCallback, ErrorCallback);
                }
            });
        }

        public void GetAuthorizedProducts(Action<ProductData[]> SuccessCallback, Action<RequestError> ErrorCallback)
        {
            POST_DRM_ProductAuth cmd = new POST_DRM_ProductAuth();
            cmd.Send(() =>
            {
                if (cmd.HasError)
                {
                    ErrorCallback?.Invoke(cmd.RequestErrorData);
                }
                else
                {
                    // The server's product array is passed through unchanged.
                    SuccessCallback?.Invoke(cmd.outputData);
                }
            });
        }

        /// <summary>
        /// Chain: stored account JSON, then SetUser, then the stored token, then the authorization
        /// key, then, if online, a server confirmation that replaces accountData. A missing account
        /// or an empty token calls NoTokenCallback.
        /// </summary>
        public void LoginWithoutCredential(Action SuccessCallback, Action NoTokenCallback, Action<RequestError> ErrorCallback)
        {
            SharedData.GetPropertyString("useraccount", (string accountJSON) =>
            {
                if (!string.IsNullOrWhiteSpace(accountJSON))
                {
                    AccountSmallData account = JsonConvert.DeserializeObject<AccountSmallData>(accountJSON);
                    SetUser(account);
                    USER_DATABASE.GetData("token", (string token) =>
                    {
                        if (!string.IsNullOrEmpty(token))
                        {
                            // The key is set before the online check and stays set even if that
                            // check fails.
                            HttpsNetwork.AUTHORIZATION_KEY = token;
                            if (HttpsNetwork.IsOnline())
                            {
                                GET_LoginWithoutCredential cmd = new GET_LoginWithoutCredential();
                                cmd.Send(() =>
                                {
                                    if (cmd.HasError)
                                    {
                                        ErrorCallback?.Invoke(cmd.RequestErrorData);
                                    }
                                    else
                                    {
                                        accountData = cmd.outputData;
                                        SuccessCallback?.Invoke();
                                    }
                                });
                            }
                            else
                            {
                                // Offline, the stored token is accepted without confirmation by
                                // the server.
                                SuccessCallback?.Invoke();
                            }
                        }
                        else
                        {
                            NoTokenCallback?.Invoke();
                        }
                    });
                }
                else
                {
                    NoTokenCallback?.Invoke();
                }
            });
        }

        public void Disconnect(Action SuccessCallback)
        {
            accountData = null;
            validLicense = null;
            HttpsNetwork.AUTHORIZATION_KEY = "";
            HttpsNetwork.SESSION_ID = "";
            MAIL = "";
            ACCOUNT_ID = -1;
            LICENSE_DATABASE = null;

            // The token delete is issued before the reference is dropped; SuccessCallback goes to
            // DeleteData, and when the database is missing or invalid it is called at once
            // instead.
            if (USER_DATABASE != null && USER_DATABASE.IsValid)
            {
                // Only the token is deleted; the "useraccount" JSON stays, so a later token login
                // finds the account but no token and falls through to the credential UI.
                USER_DATABASE.DeleteData("token", SuccessCallback);
            }
            else
            {
                SuccessCallback?.Invoke();
            }
            USER_DATABASE = null;
        }

        public void SendMonitoring(MonitoringType monitoringType, string message = null, Action Callback = null, Action<RequestError> ErrorCallback = null)
        {
            MonitoringData input = default(MonitoringData);

            {
                input.deviceId = SystemApp.GetDeviceIDForBackend();
                input.productId = ProductLauncher.CurrentProductID;
                // Without a valid license the default struct is used, so the licence id becomes 0
                // and the type takes its default value.
                input.licenceId = validLicense.GetValueOrDefault().id.GetValueOrDefault();
                input.licenceType = validLicense.GetValueOrDefault().licenceType;
                input.monitoringType = monitoringType.ToString();
                input.buildMessage = message;
            }

            POST_Monitoring cmd = new POST_Monitoring(input);
            cmd.Send(() =>
            {
                if (cmd.HasError)
                {
                    ErrorCallback?.Invoke(cmd.RequestErrorData);
                }
                else
                {
                    Callback?.Invoke();
                }
            });
        }

    }
}
