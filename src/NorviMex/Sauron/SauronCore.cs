using NorviMex.Sauron.Database;
using NorviMex.Sauron.Launcher;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Core.Event;
using NorviMex.Tools.Errors;
using NorviMex.Tools.Localization;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using System;
using System.Data.Common;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.XR;
using static NorviMex.Sauron.AndroidUtility;
using static NorviMex.Sauron.ArgumentManager;
using Application = UnityEngine.Application;

namespace NorviMex.Sauron
{
    public static class Sauron
    {
        public static ImmersiveDRM ImmersiveDRM { get; private set; } = null;
        public static bool UsingImmersiveDRM { get => ImmersiveDRM != null; }

        /// <summary>
        /// Sauron is initialised, <see cref="OnSauronInitialisationDone"/> will be triggered once initialisation is done
        /// </summary>
        public static bool IsInitialised { get; private set; } = false;

        /// <summary>
        /// Indicates if local update should be enabled for elements that supports it (such as product launcher) <br/>
        /// This should only be established on Sauron initialisation
        /// </summary>
        public static bool EnableLocalUpdate { get; private set; } = false;

        /// <summary>
        /// CoroutineRunner created at the start of the app
        /// </summary>
        public static CoroutineRunner _coroutineRunner { get; private set; } = null;


        static string[] permissions = { "android.permission.INTERNET", "android.permission.ACCESS_NETWORK_STATE" };


        public static void Initialise()
        {
            RequestPermissions();
        }

        private static void RequestPermissions()
        {
            AndroidUtility.RequestUserPermissionRecursive(new(permissions), () =>
            {
                foreach (var permission in permissions)
                {
                    Debug.LogError(permission + " : " + Permission.HasUserAuthorizedPermission(permission));
                }
                InitialiseSetup();
            });
        }


        /// <summary>
        /// Connect user and wait until a valid token is found <br/>
        /// </summary>
        /// <param name="SuccessCallback"></param>
        /// <param name="ErrorCallback"></param>
        public static void Connect(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            DRMManager.Instance.Login(SuccessCallback, ErrorCallback);
        }

        /// <summary>
        /// Disconnect user
        /// </summary>
        /// <param name="SuccessCallback"></param>
        /// <param name="ErrorCallback"></param>
        public static void Disconnect(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            DRMManager.Instance.Logout(SuccessCallback, ErrorCallback);
        }

        /// <summary>
        /// Verify if token in local db is valid of backend <br/>
        /// It will Login user if <see cref="SharedData.TOKEN"/> is invalid or empty
        /// </summary>
        /// <param name="SuccessCallback"></param>
        /// <param name="ErrorCallback"></param>
        public static void IsAuthorized(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            DRMManager.Instance.IsAuthorized(SuccessCallback, ErrorCallback);
        }

        /// <summary>
        /// <para>Passive async function, it will always call SuccessCallback</para>
        /// <para>If User is not connected or token is unvalid it will be Logged off.</para>
        /// <para>If User is connected and token is valid, its user-side status will be correctly displayed to user.</para>
        /// </summary>
        /// <param name="SuccessCallback"></param>
        /// <param name="ErrorCallback"></param>
        public static void IsAuthorizedPassive(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            DRMManager.Instance.IsAuthorizedPassive(SuccessCallback, ErrorCallback);
        }

        /// <summary>
        /// Check if user token is found in current db
        /// </summary>
        /// <returns></returns>
        public static bool IsConnected()
        {
            return DRMManager.Instance.IsConnected();
        }

        /// <summary>
        /// Get DRM Status, if Request is still running
        /// </summary>
        /// <returns></returns>
        public static bool IsRequestRunning()
        {
            return DRMManager.Instance.IsRequestRunning();
        }

        const string _STEAMVR_APPNAME = "SteamVR";

        /// <summary>
        /// Check if Steam VR Software is installed (and is running)
        /// </summary>
        /// <returns></returns>
        public static bool IsSteamVRSoftwarePresent()
        {
            return false;
        }


        /// <summary>
        /// Check if current device is using XRSettings
        /// </summary>
        /// <returns></returns>
        public static bool IsVREnabled()
        {
            return XRSettings.enabled;
        }

        /// <summary>
        /// Custom xr settings enabler
        /// </summary>
        /// <param name="value"></param>
        public static void SetVRActive(bool value)
        {
            XRSettings.enabled = value;
        }


        public static async void InitialiseSetup()
        {
            try
            {
                if (_coroutineRunner != null)
                {
                    UnityEngine.Object.Destroy(_coroutineRunner.gameObject);
                    _coroutineRunner = null;
                }

                // Init Logger
                IFLog.currentLogLevel = ProductLauncher.GetLauncherData().LoggerFilter;

                // Init Arguments
                ArgumentManager.Initialise();

                // Init Drm and Devices
                LauncherData launcherData = ProductLauncher.GetLauncherData();
                if (launcherData.DRMSettings.DRMToUse.NeedDataBaseAccess()) { await LocalDatabase.Connect(checkForErrors: true); }
                await HttpsNetwork.Initialise();

                // Setup Product Launcher
                if (launcherData.UsingImmersiveDRM)
                {
                    SystemApp.LoadDeviceIDFromDB((r) =>
                    {
                        ProductLauncher.Initialise(); // Device ID must be loaded
                    });

                    // Load Launcher path from argument
                    if (!IsArgumentPresent(ArgumentValued.IF_LAUNCHER_DIR, out string launcherPath))
                    {
                        // local update if no launcher path
                        EnableLocalUpdate = true;
                    }
                }

                // Init DRM class, and register device on success
                DRMManager.Instance.Init();

                // ------- Legacy Code ------- 
                if (DRMManager.Instance.GetCurrentlyUsedDRM(out IDRM idrmClass) && idrmClass.GetDRMEnum() == DRMEnum.ImmersiveDRM)
                {
                    ImmersiveDRM = idrmClass as ImmersiveDRM;
                }
            }
            catch (DbException e)
            {
                Debug.LogError("(DB Error intercepted) " + e);
                Get.Event.Trigger(new OnSauronInitialisationFailed(401));
                return;
            }
            catch (Exception e)
            {
                Debug.LogError("(Unknown Error intercepted) " + e);
                Get.Event.Trigger(new OnSauronInitialisationFailed(ErrorCode.Unkown));
                return;
            }
            IsInitialised = true;
            Get.Event.Trigger(new OnSauronInitialisationDone());
        }
    }

    public class OnSauronInitialisationDone : CoreEvent
    {
        const string key = "OnSauronInitialisationDone";
        public override string GetKey()
        {
            return key;
        }
    }

    public class OnSauronInitialisationFailed : CoreEvent
    {
        const string key = "OnSauronInitialisationFailed";
        public int errorCode;
        public OnSauronInitialisationFailed() { errorCode = 0; }
        public OnSauronInitialisationFailed(int code) { errorCode = code; }
        public override string GetKey()
        {
            return key;
        }
    }
}
