/*
 * A singleton that survives scene loads routes each sign-in and authorisation request to the DRM
 * picked in the launcher data's settings. Init builds that DRM. Login, Logout and the
 * authorisation checks run at once when it exists; otherwise each one waits in a coroutine and
 * fires on the first frame the DRM is set. IsConnected and IsRequestRunning answer false until
 * then.
 */
using System;
using System.Collections;
using NorviMex.Sauron.Launcher;
using UnityEngine;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// Holds the DRM chosen in the launcher data and passes every request to it.
    /// Requests made before <see cref="Init"/> wait for it.
    /// </summary>
    public class DRMManager : MonoBehaviour
    {
        private static DRMManager _instance;
        /// <summary>
        /// Creates its own GameObject on first use and keeps it across scene loads. Unity's null
        /// check also treats a destroyed instance as missing, so a new one is made.
        /// </summary>
        public static DRMManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("DRMManager").AddComponent<DRMManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        private IDRM _drm;

        /// <summary>
        /// Read from the launcher data at each access, so Init uses whatever settings are current
        /// when it runs.
        /// </summary>
        public DRMSettings Settings => ProductLauncher.GetLauncherData().DRMSettings;

        /// <summary>
        /// Create the DRM chosen in the settings
        /// </summary>
        public void Init()
        {
            // Calling Init again replaces the DRM; an unsupported value throws and leaves the
            // previous one in place.
            switch (Settings.DRMToUse)
            {
                case DRMEnum.NoDRM: _drm = new NoDRM(); break;
                case DRMEnum.ImmersiveDRM: _drm = new ImmersiveDRM(); break;
                case DRMEnum.ViveportDRM: _drm = new ViveportDRM(); break;
                case DRMEnum.OfflineDRM: _drm = new OfflineDRM(); break;
                default: throw new NotSupportedException("[DRM] " + Settings.DRMToUse + " is not supported");
            }
        }

        /// <summary>
        /// Gives false and a null drm before Init.
        /// </summary>
        public bool GetCurrentlyUsedDRM(out IDRM drm)
        {
            drm = _drm;
            return drm != null;
        }

        public void Login(Action SuccessCallback, Action<RequestError> ErrorCallback = null) => Run(drm => drm.Login(SuccessCallback, ErrorCallback));
        public void Logout(Action SuccessCallback, Action<RequestError> ErrorCallback = null) => Run(drm => drm.Logout(SuccessCallback, ErrorCallback));
        public void IsAuthorized(Action SuccessCallback, Action<RequestError> ErrorCallback = null) => Run(drm => drm.IsAuthorized(SuccessCallback, ErrorCallback));
        public void IsAuthorizedPassive(Action SuccessCallback, Action<RequestError> ErrorCallback = null) => Run(drm => drm.IsAuthorizedPassive(SuccessCallback, ErrorCallback));
        public bool IsConnected() => _drm != null && _drm.IsConnected();
        public bool IsRequestRunning() => _drm != null && _drm.IsRequestRunning();

        private void Run(Action<IDRM> request)
        {
            // Waiting requests run in coroutines on this component, so they wait only while its
            // GameObject stays active.
            if (_drm != null) request(_drm);
            else StartCoroutine(RunWhenInitialised(request));
        }

        private IEnumerator RunWhenInitialised(Action<IDRM> request)
        {
            yield return new WaitUntil(() => _drm != null);
            request(_drm);
        }
    }
}
