/*
 * Implements IDRM on the Viveport SDK. Login reads a Project ID and Project Key from DRMManager's
 * settings, calls Viveport.Api.Init once, then asks for a license. The asynchronous SDK callbacks
 * set _isConnected, clear _isRequestRunning and run the caller's callbacks through coroutines
 * started on DRMManager.Instance. While _isRequestRunning is set, Login, Logout and IsAuthorized
 * each fail at once with an error. Logout shuts the SDK down and clears _init, so the next Login
 * initialises again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Sauron.RightsManagement
{
    public class ViveportDRM : IDRM
    {
        /// <summary>
        /// Keys used to look up this DRM's values in DRMSettings; GetArgs publishes them with empty
        /// defaults.
        /// </summary>
        private const string APP_ID_ARG_NAME = "Project ID";
        private const string APP_ID_ARG_DEF = "";
        private const string APP_KEY_ARG_NAME = "Project Key";
        private const string APP_KEY_ARG_DEF = "";

        /// <summary>
        /// Filled by Initialize from settings and sent with every license request.
        /// </summary>
        private string _app_id = APP_ID_ARG_DEF;
        private string _app_key = APP_KEY_ARG_DEF;

        /// <summary>
        /// Busy flag set before each SDK call and cleared in the SDK result handlers.
        /// </summary>
        private bool _isRequestRunning = false;
        private bool _isConnected = false;
        /// <summary>
        /// True after a successful Init and false again after a successful shutdown; Login uses it
        /// to choose between Initialize and a direct license check.
        /// </summary>
        private bool _init = false;

        /// <summary>
        /// Kept for the Init and Shutdown handlers, which receive only a result code; each new
        /// Initialize or Logout overwrites them.
        /// </summary>
        private Action _successCallback;
        private Action<RequestError> _errorCallback;

        /// <summary>
        /// Returns a new list on each call, with Project ID first and Project Key second.
        /// </summary>
        public static List<KeyValuePair<string, string> > GetArgs()
        {
            List<KeyValuePair<string, string> > args = new List<KeyValuePair<string, string>>();
            args.Add(new KeyValuePair<string, string>(APP_ID_ARG_NAME, APP_ID_ARG_DEF));
            args.Add(new KeyValuePair<string, string>(APP_KEY_ARG_NAME, APP_KEY_ARG_DEF));
            return args;
        }

        public void Login(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            // A Login made while already connected, or while a request runs, fails at once with
            // code 0 and an empty message.
            if (!_isConnected && !_isRequestRunning)
            {
                _isRequestRunning = true;

                try
                {
                    // The first Login chains Init and then the license check from
                    // InitStatusHandler. A later Login after a rejected license goes straight to
                    // the license check.
                    if (!_init) Initialize(SuccessCallback, ErrorCallback);
                    else StartLicenceChecker(SuccessCallback, ErrorCallback);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());

                    if (ErrorCallback != null) ErrorCallback(new RequestErrorLocal(0, ""));
                }
            }
            else if (ErrorCallback != null) ErrorCallback(new RequestErrorLocal(0, ""));
        }


        public void Logout(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            if (_isConnected && !_isRequestRunning)
            {
                _isRequestRunning = true;
                _successCallback = SuccessCallback;
                _errorCallback = ErrorCallback;

                // Shutdown finishes asynchronously in ShutdownHandler, which uses the callbacks
                // stored just above.
                Viveport.Api.Shutdown(ShutdownHandler);
            }
            else if (ErrorCallback != null) ErrorCallback(new RequestErrorLocal(0, ""));

        }

        public void IsAuthorized(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            if (_isConnected && !_isRequestRunning)
            {
                _isRequestRunning = true;

                // The SDK answers through LicenseChecker, which runs the callbacks passed here.
                StartLicenceChecker(SuccessCallback, ErrorCallback);
            }
            else if (ErrorCallback != null) ErrorCallback(new RequestErrorLocal(0, ""));
        }

        /// <summary>
        /// No lighter check exists here; the passive variant sends the same license request.
        /// </summary>
        public void IsAuthorizedPassive(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            IsAuthorized(SuccessCallback, ErrorCallback);
        }

        public bool IsRequestRunning()
        {
            return _isRequestRunning;
        }

        public bool IsConnected()
        {
            return _isConnected;
        }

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
            return DRMEnum.ViveportDRM;
        }

        private void Initialize(Action successCallback, Action<RequestError> errorCallback)
        {
            // Returns null when DRMSettings could not load arguments for this DRM.
            var arg = DRMManager.Instance.Settings.GetArguments(DRMEnum.ViveportDRM);

            if (arg == null)
            {
                if (errorCallback != null) errorCallback(new RequestErrorLocal(0, ""));
                return;
            }

            // TryGetValue writes straight into the fields; on a missing key the out parameter sets
            // the field to null.
            if (!arg.TryGetValue(APP_ID_ARG_NAME, out _app_id))
            {
                if (errorCallback != null) errorCallback(new RequestErrorLocal(0, ""));
                return;
            }
            if (!arg.TryGetValue(APP_KEY_ARG_NAME, out _app_key))
            {
                if (errorCallback != null) errorCallback(new RequestErrorLocal(0, ""));
                return;
            }

            // Stored because InitStatusHandler receives only the result code.
            _successCallback = successCallback;
            _errorCallback = errorCallback;
            Viveport.Api.Init(InitStatusHandler, _app_id);
        }

        private void InitStatusHandler(int nResult)
        {
            // Treats 0 as success; any other code ends the request and reports a generic error.
            if (nResult == 0)
            {
                _init = true;
                Viveport.Core.Logger.Log("InitStatusHandler is successful");
                Debug.Log("InitStatusHandler is successful");
                StartLicenceChecker(_successCallback, _errorCallback);
            }
            else
            {
                _isRequestRunning = false;
                Viveport.Core.Logger.Log("InitStatusHandler error : " + nResult);
                Debug.LogError("InitStatusHandler error : " + nResult);
                // StartCoroutine runs the coroutine up to its first yield immediately, so the
                // callback is invoked during this call.
                DRMManager.Instance.StartCoroutine(EventCoroutine(_errorCallback, new RequestErrorLocal(0, "")));
            }
        }


        /// <summary>
        /// Handler passed to Viveport.Api.GetLicense. Being nested, it can write the owning DRM's
        /// private flags, and it uses the given MonoBehaviour to start coroutines. It carries the
        /// callbacks for this one request only.
        /// </summary>
        class LicenseChecker : Viveport.Api.LicenseChecker
        {
            public ViveportDRM drm;
            public MonoBehaviour behaviour;
            public Action SuccessCallback;
            public Action<RequestError> ErrorCallback;

            public override void OnSuccess(long issueTime, long expirationTime, int latestVersion, bool updateRequired)
            {
                Viveport.Core.Logger.Log("[LicenseChecker] issueTime: " + issueTime);
                Viveport.Core.Logger.Log("[LicenseChecker] expirationTime: " + expirationTime);
                Viveport.Core.Logger.Log("[LicenseChecker] latestVersion: " + latestVersion);
                Viveport.Core.Logger.Log("[LicenseChecker] updateRequired: " + updateRequired);
                Debug.Log("[LicenseChecker] issueTime: " + issueTime);
                Debug.Log("[LicenseChecker] expirationTime: " + expirationTime);
                Debug.Log("[LicenseChecker] latestVersion: " + latestVersion);
                Debug.Log("[LicenseChecker] updateRequired: " + updateRequired);

                // Accepts only when SystemApp.DateNow lies strictly between the two bounds. With
                // issueTime 100 and expirationTime 200, a DateNow of 150 succeeds, while 200 gives
                // error 601.
                if (issueTime < SystemApp.DateNow && expirationTime > SystemApp.DateNow)
                {
                    drm._isConnected = true;
                    drm._isRequestRunning = false;
                    behaviour.StartCoroutine(EventCoroutine(SuccessCallback));
                }
                else
                {
                    drm._isRequestRunning = false;
                    behaviour.StartCoroutine(EventCoroutine(ErrorCallback, new RequestErrorServer(601, "User has no authorisation for product " )));
                }
            }

            public override void OnFailure(int errorCode, string errorMessage)
            {
                Viveport.Core.Logger.Log("[LicenseChecker] errorCode: " + errorCode);
                Viveport.Core.Logger.Log("[LicenseChecker] errorMessage: " + errorMessage);
                Debug.LogError("[LicenseChecker] errorCode: " + errorCode);
                Debug.LogError("[LicenseChecker] errorMessage: " + errorMessage);
                drm._isRequestRunning = false;
                // The SDK's code and message are passed through unchanged as a server error.
                behaviour.StartCoroutine(EventCoroutine(ErrorCallback, new RequestErrorServer(errorCode, errorMessage)));
            }

            public IEnumerator EventCoroutine(Action callback)
            {
                callback?.Invoke();
                yield return null;
            }

            public IEnumerator EventCoroutine(Action<RequestError> callback, RequestError error)
            {
                callback?.Invoke(error);
                yield return null;
            }
        }

        private void StartLicenceChecker(Action SuccessCallback, Action<RequestError> ErrorCallback)
        {
            // A new checker per request, so overlapping checks keep separate callbacks; the ID and
            // key are whatever Initialize stored.
            Viveport.Api.GetLicense(
                new LicenseChecker()
                {
                    drm = this,
                    behaviour = DRMManager.Instance,
                    SuccessCallback = SuccessCallback,
                    ErrorCallback = ErrorCallback
                },
                _app_id,
                _app_key
            );
        }

        /// <summary>
        /// On success, clearing _init forces Viveport.Api.Init on the next Login. On failure, _init
        /// and _isConnected are left unchanged.
        /// </summary>
        private void ShutdownHandler(int nResult)
        {
            if (nResult == 0)
            {
                _init = false;
                _isRequestRunning = false;
                _isConnected = false;
                Viveport.Core.Logger.Log("ShutdownHandler is successful");
                Debug.Log("ShutdownHandler is successful");
                DRMManager.Instance.StartCoroutine(EventCoroutine(_successCallback));
            }
            else
            {
                _isRequestRunning = false;
                Viveport.Core.Logger.Log("ShutdownHandler error: " + nResult);
                Debug.LogError("ShutdownHandler error : " + nResult);
                DRMManager.Instance.StartCoroutine(EventCoroutine(_errorCallback, new RequestErrorLocal(0, "")));
            }
        }

        /// <summary>
        /// Invokes the callback on the coroutine's first step and then yields once; a null callback
        /// is skipped.
        /// </summary>
        public IEnumerator EventCoroutine(Action callback)
        {
            callback?.Invoke();
            yield return null;
        }

        public IEnumerator EventCoroutine(Action<RequestError> callback, RequestError error)
        {
            callback?.Invoke(error);
            yield return null;
        }
    }
}
