/*
 * Loads one asset of type T through Addressables and hands it to the subclass's OnLoadedAsset.
 * Load builds the address from the primary or a fallback name, applies ImmersiveAddressable's
 * modifiers and switcher values, and LoadAsync tries each resolved location in turn. On failure
 * OnLoadFailed calls Load again with the next fallback, then repeats the whole chain without the
 * group bundle token. Only one load runs at a time, and each new Load first releases the asset
 * held in _handle.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorviMex.Sauron.Log;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace NorviMex.Tools.Core.AddSystem
{
    /// <summary>
    /// The asset counterpart of LoadSceneByAddress: loads the asset at its address (the group bundle's version first,
    /// then the address alone, each with its fallbacks) and hands it to OnLoadedAsset; Release() releases it.
    /// </summary>
    public abstract class LoadByAddress<T> : MonoBehaviour where T : Object
    {
        [Tooltip("Should the group specific bundle be searched by default, adding the group name at the end of the addresses first before searching without it ? Otherwise only the given addressable and its fallback will be searched for.")]
        [SerializeField]
        protected bool _searchGroupBundleByDefault = true;

        [Tooltip("Name to identify the asset")]
        [SerializeField]
        protected string _addressableName;
        [Tooltip("Names to identify the asset if asked one failed to load")]
        [SerializeField]
        protected List<string> _fallbackAddressableNames;

        protected AsyncOperationHandle<T> _handle;
        /// <summary>
        /// -1 selects _addressableName; 0 and up index _fallbackAddressableNames.
        /// </summary>
        protected int _currentAddressableNameIndex = -1;
        /// <summary>
        /// Remembered so that the fallback attempts keep the same group-bundle mode as the attempt
        /// that failed.
        /// </summary>
        protected bool _searchingGroupBundle;
        /// <summary>
        /// Stays set through the whole await, so a Load call arriving meanwhile is dropped, not
        /// queued.
        /// </summary>
        protected bool _isLoading;

        #region Load
        public void Load()
        {
            Load(-1, _searchGroupBundleByDefault);
        }
        public async void Load(int addressableIndex, bool searchGroupBundle)
        {
            if (_isLoading)
                return;

            // Frees the previously loaded asset before this load overwrites its handle.
            Release();

            _isLoading = true;
            _currentAddressableNameIndex = addressableIndex;

            // An index out of range, such as -1, selects the primary name.
            string address = _currentAddressableNameIndex >= 0 && _currentAddressableNameIndex < _fallbackAddressableNames.Count
                ? _fallbackAddressableNames[_currentAddressableNameIndex]
                : _addressableName;

            _searchingGroupBundle = searchGroupBundle && ImmersiveAddressable.IsSwitcherUsed("$GBN$");

            address = ImmersiveAddressable.GetAddressWithModifiers(address);
            if (!_searchingGroupBundle)
            {
                // Without the group bundle search the token is removed, leaving the bare address
                // to be switched.
                address = address.Replace("$GBN$", "");
            }
            address = ImmersiveAddressable.SwitchValue(address);

            T asset = await LoadAsync(address);
            // Cleared before OnLoadFailed so that the retry Load it calls is not dropped by the
            // guard at the top.
            _isLoading = false;

            if (asset == null)
            {
                OnLoadFailed(address);
                return;
            }
            OnLoadedAsset(asset);
        }
        protected async Task<T> LoadAsync(string address)
        {
            var rpHandle = Addressables.LoadResourceLocationsAsync(address, typeof(T));
            var locations = await rpHandle.Task;
            // Only the location list is needed, so its handle is released at once.
            Addressables.Release(rpHandle);

            if (locations.Count == 0)
            {
                IFLog.Error = "No location found for assetKey '" + address + "'";
                return null;
            }

            foreach (var loc in locations)
            {
                // On success the handle stays in the field so that Release can free this asset
                // later; a failed handle is released below before the next location is tried.
                _handle = Addressables.LoadAssetAsync<T>(loc);
                await _handle.Task;

                if (_handle.Status == AsyncOperationStatus.Succeeded)
                {
                    IFLog.Info = "[IF-ADD] Asset at " + address + " successfully loaded.";
                    return _handle.Result;
                }

                IFLog.Error = "[IF-ADD] Loaded asset for key '" + loc.PrimaryKey + "' is null, most likely because it is not a " + typeof(T).Name;
                Addressables.Release(_handle);
            }

            return null;
        }
        protected virtual void OnLoadFailed(string address)
        {
            // Example with two fallbacks and group search on: the primary, fallback 0 and fallback
            // 1 are tried with the token, then the same three without it, so there are six
            // attempts at most.
            if (_fallbackAddressableNames.Count > _currentAddressableNameIndex + 1)
            {
                Load(_currentAddressableNameIndex + 1, _searchingGroupBundle);
                return;
            }

            if (_searchingGroupBundle)
            {
                IFLog.Info = "[IF-ADD] Asset at " + address + " failed to load (specific group version). Trying to load white label version now.";
                Load(-1, false);
            }
            else
            {
                IFLog.Error = "[IF-ADD] Asset at " + address + " completely failed to load and no fallback was given.";
            }
        }
        protected abstract void OnLoadedAsset(T obj);
        #endregion

        #region Release
        public virtual void Release()
        {
            // IsValid skips a handle that was never assigned.
            if (_handle.IsValid())
                Addressables.Release(_handle);
        }
        #endregion
    }
}
