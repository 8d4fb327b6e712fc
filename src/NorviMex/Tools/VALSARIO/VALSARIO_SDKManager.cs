using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// The scene's VR manager: it loads the SDK setup it holds (the rig of head, play area and controllers) and tells
    /// when the loaded setup changes. The toolkit's coroutines (fades, teleports) run on it.
    /// </summary>
    public class VALSARIO_SDKManager : MonoBehaviour
    {
        public class LoadedSetupChangeEventArgs
        {
            public readonly VALSARIO_SDKSetup currentSetup;

            public LoadedSetupChangeEventArgs(VALSARIO_SDKSetup currentSetup)
            {
                this.currentSetup = currentSetup;
            }
        }

        public delegate void LoadedSetupChangeEventHandler(VALSARIO_SDKManager sender, LoadedSetupChangeEventArgs e);

        /// <summary>Raised when a setup is loaded, and with a null setup when it is unloaded.</summary>
        public event LoadedSetupChangeEventHandler LoadedSetupChanged;

        private static VALSARIO_SDKManager _instance;
        // Subscriptions asked for before the scene's manager was there.
        private static readonly List<LoadedSetupChangeEventHandler> _pendingSubscriptions = new List<LoadedSetupChangeEventHandler>();

        public static VALSARIO_SDKManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<VALSARIO_SDKManager>();
                }
                return _instance;
            }
        }

        public VALSARIO_SDKSetup loadedSetup { get; private set; }

        public static bool ValidInstance()
        {
            return instance != null;
        }

        public static VALSARIO_SDKSetup GetLoadedSDKSetup()
        {
            return ValidInstance() ? instance.loadedSetup : null;
        }

        public static void SubscribeLoadedSetupChanged(LoadedSetupChangeEventHandler callback)
        {
            if (ValidInstance())
            {
                instance.LoadedSetupChanged += callback;
            }
            else
            {
                _pendingSubscriptions.Add(callback);
            }
        }

        protected virtual void Awake()
        {
            foreach (LoadedSetupChangeEventHandler callback in _pendingSubscriptions)
            {
                LoadedSetupChanged += callback;
            }
            _pendingSubscriptions.Clear();
        }

        protected virtual void OnEnable()
        {
            VALSARIO_SDKSetup setup = GetComponentInChildren<VALSARIO_SDKSetup>();
            if (setup != null)
            {
                Debug.Log("[VALSARIO] Loaded SDK setup " + setup.name);
                SetLoadedSetup(setup);
            }
        }

        protected virtual void OnDisable()
        {
            if (loadedSetup != null)
            {
                SetLoadedSetup(null);
            }
        }

        protected virtual void SetLoadedSetup(VALSARIO_SDKSetup setup)
        {
            loadedSetup = setup;
            LoadedSetupChanged?.Invoke(this, new LoadedSetupChangeEventArgs(setup));
        }
    }
}
