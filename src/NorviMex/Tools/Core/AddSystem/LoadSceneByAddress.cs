/*
 * Loads an addressable scene by trying a chain of candidate addresses and reports the outcome
 * through UnityEvents. Load picks a name, either the main one or a fallback by index, and builds
 * the address from it through ImmersiveAddressable. It then resolves the address's locations and
 * tries each one until a scene loads. On failure, OnLoadFailed moves to the next fallback; if the
 * group variant was searched, it then restarts the whole chain without it, and finally raises
 * OnFailed. Only one load runs at a time, and each new Load first unloads the scene held by the
 * previous handle.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NorviMex.Sauron.Log;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using AsyncOperationStatus = UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus;

namespace NorviMex.Tools.Core.AddSystem
{
    public class LoadSceneByAddress : MonoBehaviour
    {
        [Tooltip("Should the group specific bundle be searched by default, adding the group name at the end of the addresses first before searching without it ? Otherwise only the given addressable and its fallback will be searched for.")]
        [SerializeField]
        protected bool _searchGroupBundleByDefault = true;
        [SerializeField]
        protected LoadSceneMode _loadSceneModeByDefault = LoadSceneMode.Additive;

        [Tooltip("Name to identify the asset")]
        [SerializeField]
        protected string _addressableName;
        [Tooltip("Names to identify the asset if asked one failed to load")]
        [SerializeField]
        protected List<string> _fallbackAddressableNames;
        protected string _addresseWithModifiers;
        protected string _modifiedAddresse;
        /// <summary>
        /// -1 selects _addressableName; 0 and up index into _fallbackAddressableNames.
        /// </summary>
        protected int _currentAddressableNameIndex = -1;
        public string AddresseWithModifiers
		{
			get
			{
                // Before any Load has run, the main name is used.
                if (_currentAddressableNameUsed == null)
                {
					_currentAddressableNameUsed = _addressableName;
				}

                _addresseWithModifiers = ImmersiveAddressable.GetAddressWithModifiers(_currentAddressableNameUsed);

                return _addresseWithModifiers;
			}
		}
		public string ModifiedAddresse
		{
			get
			{
                _modifiedAddresse = AddresseWithModifiers;

                // When the group bundle is not searched, the $GBN$ token is removed, so the plain
                // address is produced.
                if(!_searchingGroupBundle)
				{
					_modifiedAddresse = _modifiedAddresse.Replace("$GBN$", "");
				}

                _modifiedAddresse = ImmersiveAddressable.SwitchValue(_modifiedAddresse);

                _searchingGroupBundleOldValue = _searchingGroupBundle;

                return _modifiedAddresse;
            }
		}
		public UnityEvent<SceneInstance> OnLoaded;
		/// <summary>
		/// Raised only after every name has failed, including the retry without the group token.
		/// </summary>
		public UnityEvent OnFailed;

        /// <summary>
        /// Holds the last scene handle so that Release can unload it.
        /// </summary>
        protected AsyncOperationHandle<SceneInstance> _handle;
        protected string _currentAddressableNameUsed;
        protected bool _searchingGroupBundleOldValue;
        protected bool _searchingGroupBundle;
        protected LoadSceneMode _loadSceneMode = LoadSceneMode.Additive;
        protected bool _isLoading;

		protected SceneInstance _loadedScene;

		#region Load
		/// <summary>
		/// Every overload fills missing arguments with -1 (the main name) and the serialized
		/// defaults, then calls the three-argument Load.
		/// </summary>
		public void Load()
        {
            Load(-1, _searchGroupBundleByDefault, _loadSceneModeByDefault);
        }
        public void Load(bool searchGroupBundle)
        {
            Load(-1, searchGroupBundle, _loadSceneModeByDefault);
        }
        public void Load(int addressableIndex)
        {
            Load(addressableIndex, _searchGroupBundleByDefault  , _loadSceneModeByDefault);
        }
        public void Load(LoadSceneMode loadSceneMode)
        {
            Load(-1, _searchGroupBundleByDefault, loadSceneMode);
        }
        public void Load(int addressableIndex, bool searchGroupBundle)
        {
            Load(addressableIndex, searchGroupBundle, _loadSceneModeByDefault);
        }
        public void Load(bool searchGroupBundle, LoadSceneMode loadSceneMode)
        {
            Load(-1, searchGroupBundle, loadSceneMode);
        }
        public void Load(int addressableIndex, LoadSceneMode loadSceneMode)
        {
            Load(addressableIndex, _searchGroupBundleByDefault, loadSceneMode);
        }
        public async void Load(int addressableIndex, bool searchGroupBundle, LoadSceneMode loadSceneMode)
        {
            // Calls made while a load is in flight are ignored.
            if (_isLoading)
                return;

            // Unloads the previously loaded scene, if any, before loading another.
            Release();

            _isLoading = true;
            _currentAddressableNameIndex = addressableIndex;

            // Out-of-range indexes, including -1, fall back to the main name.
            if (_currentAddressableNameIndex >= 0 && _currentAddressableNameIndex < _fallbackAddressableNames.Count)
			{
                _currentAddressableNameUsed = _fallbackAddressableNames[_currentAddressableNameIndex];
            }
			else
			{
                _currentAddressableNameUsed = _addressableName;
            }

            // The group variant is searched only when it is requested and IsSwitcherUsed reports
            // the $GBN$ switcher in use.
            _searchingGroupBundle = searchGroupBundle && ImmersiveAddressable.IsSwitcherUsed("$GBN$");

            _loadSceneMode = loadSceneMode;

            var sceneInstance = await LoadAsync(ModifiedAddresse, loadSceneMode);
            _ = sceneInstance.Scene; // bug with coroutine? have to call the variable in here so that the function waits it out
            _isLoading = false;
            // LoadAsync returns a default SceneInstance on failure, and its scene is not valid, so
            // this check separates the two outcomes.
            if (!sceneInstance.Scene.IsValid())
                OnLoadFailed();
            else
                OnLoadedAssetInternal(sceneInstance);
        }
        protected async Task<SceneInstance> LoadAsync(string address, LoadSceneMode loadSceneMode)
        {
            var rpHandle = Addressables.LoadResourceLocationsAsync(address);
            var locations = await rpHandle.Task;
            // The locations handle is released as soon as its list has been read.
            Addressables.Release(rpHandle);

            if (locations.Count == 0)
            {
                IFLog.Error = "No location found for assetKey '" + address + "'";
                return default;
            }

            // Locations are tried in order; the first success wins, and each failed handle is
            // released before the next attempt.
            foreach (var loc in locations)
            {
                var key = loc.PrimaryKey;
                _handle = Addressables.LoadSceneAsync(key, loadSceneMode);
                await _handle.Task;

                if (_handle.Status == AsyncOperationStatus.Succeeded)
                {
                    IFLog.Info = "[IF-ADD] Asset at " + address + " successfully loaded.";
                    return _handle.Result;
                }
                else
                {
                    IFLog.Error = "[IF-ADD] Loaded asset for key '" + key + "' is null, most likely because it is not a Scene";
                    Addressables.Release(_handle);
                }
            }

            return default;
        }
        protected virtual void OnLoadFailed()
        {
            _isLoading = false;

            // Example with two fallbacks and group search active: main, fallback 0 and fallback 1
            // are tried with the token, then the same three without it, then OnFailed is raised.
            if (_fallbackAddressableNames.Count > _currentAddressableNameIndex + 1)
            {
                Load(_currentAddressableNameIndex + 1, _searchingGroupBundle, _loadSceneMode);
                return;
            }

            if (_searchingGroupBundle)
            {
                // ModifiedAddresse is still built with the group token here, so the log shows the
                // address that just failed.
                IFLog.Info = "[IF-ADD] Asset at " + ModifiedAddresse + " failed to load (specific group version). Trying to load white label version now.";
                Load(-1, false, _loadSceneMode);
            }
            else
            {
                IFLog.Error = "[IF-ADD] Asset at " + ModifiedAddresse + " completely failed to load and no fallback was given.";

                OnFailed?.Invoke();
            }
        }
        protected virtual void OnLoadedAssetInternal(SceneInstance sceneInstance)
        {
            OnLoaded?.Invoke(sceneInstance);
        }
        #endregion


        #region Release
        public virtual void Release()
        {
            // A default handle is invalid, so the first call unloads nothing.
            if (_handle.IsValid())
				Addressables.UnloadSceneAsync(_handle);
        }
        #endregion
    }
}
