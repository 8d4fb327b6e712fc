using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorviMex.Sauron.Log;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace NorviMex.Tools.Core.AddSystem
{
    /// <summary>
    /// The products' addressables: the switchers (tokens such as $PID$ for the product, $GBN$ for the group bundle
    /// and $ENV$ for the environment, replaced by their values in addresses and catalog URLs), the catalogs,
    /// and the bundles to download for a set of labels.
    /// </summary>
    public static class ImmersiveAddressable
    {
        public const string SharedWhiteLabel = "shared_white_label";

        private const string SettingsPath = "Addressables/ImmersiveAddressableSettings";

        private static readonly Dictionary<string, string> _switchers = new Dictionary<string, string>();
        private static ImmersiveAddressableSettings _settings;

        public static event Action OnReloaded;

        public static string SharedCatalogURL => SwitchValue(Settings.sharedCatalogURL);
        public static string ProductCatalogURL => SwitchValue(Settings.productCatalogURL);

        private static ImmersiveAddressableSettings Settings
        {
            get
            {
                if (_settings == null)
                    _settings = Resources.Load<ImmersiveAddressableSettings>(SettingsPath);
                return _settings;
            }
        }

        public static void Initialise(bool isProd, string productID, string groupBundleName, Action done)
        {
            AddSwitcher("$ENV$", isProd ? "" : "dev.", true);
            AddSwitcher("$PID$", string.IsNullOrWhiteSpace(productID) ? "" : ("_" + productID), true);
            AddSwitcher("$GBN$", string.IsNullOrWhiteSpace(groupBundleName) ? "" : ("_" + groupBundleName), true);
            done?.Invoke();
        }

        #region Switchers
        /// <summary>Gives the token its value (an existing one only when overwrite); true when the value changed.</summary>
        public static bool AddSwitcher(string token, string value, bool overwrite)
        {
            if (_switchers.TryGetValue(token, out string current) && (!overwrite || current == value))
                return false;

            _switchers[token] = value;
            return true;
        }

        public static bool IsSwitcherUsed(string token)
        {
            return _switchers.TryGetValue(token, out string value) && !string.IsNullOrEmpty(value);
        }

        // The group bundle's version of an asset is its address followed by the group bundle token
        public static string GetAddressWithModifiers(string address)
        {
            return address.Contains("$GBN$") ? address : address + "$GBN$";
        }

        public static string SwitchValue(string value)
        {
            foreach (var switcher in _switchers)
                value = value.Replace(switcher.Key, switcher.Value);
            return value;
        }

        public static void OnReloadedInvoke()
        {
            OnReloaded?.Invoke();
        }
        #endregion

        #region Catalogs and bundles
        public static async Task LoadCatalogAsync(string url)
        {
            var handle = Addressables.LoadContentCatalogAsync(url, false);
            await handle.Task;

            if (handle.Status == AsyncOperationStatus.Succeeded)
                IFLog.Info = "[IF-ADD] Catalog " + url + " loaded.";
            else
                IFLog.Error = "[IF-ADD] Catalog " + url + " failed to load.";

            Addressables.Release(handle);
        }

        // Keeps the labels that bring assets the labels before them do not
        public static async Task<List<string>> GetLabelsToDownloadsWithoutDuplicates(List<string> labels)
        {
            var labelsToDownload = new List<string>();
            var assets = new HashSet<string>();
            foreach (var label in labels)
            {
                var handle = Addressables.LoadResourceLocationsAsync(label);
                var locations = await handle.Task;
                Addressables.Release(handle);

                if (locations.Count(location => assets.Add(location.InternalId)) > 0)
                    labelsToDownload.Add(label);
            }
            return labelsToDownload;
        }

        // The bundles of the labels still to download (or whose size could not be asked)
        public static async Task<List<string>> GetNotCachedBundles(List<string> labels)
        {
            var bundles = new List<string>();
            foreach (var label in labels)
            {
                var handle = Addressables.LoadResourceLocationsAsync(label);
                foreach (var location in await handle.Task)
                {
                    var sizeHandle = Addressables.GetDownloadSizeAsync(location);
                    await sizeHandle.Task;
                    if ((sizeHandle.Status != AsyncOperationStatus.Succeeded || sizeHandle.Result > 0) && !bundles.Contains(location.InternalId))
                        bundles.Add(location.InternalId);
                    Addressables.Release(sizeHandle);
                }
                Addressables.Release(handle);
            }
            return bundles;
        }

        // Downloads the label's bundles, reporting the download and the overall progress each frame
        public static async Task LoadDependenciesTick(string label, Action<AsyncOperationStatus> onDone, Action<DownloadStatus, float> onTick)
        {
            var handle = Addressables.DownloadDependenciesAsync(label);
            while (!handle.IsDone)
            {
                onTick?.Invoke(handle.GetDownloadStatus(), handle.PercentComplete);
                await Task.Yield();
            }
            onTick?.Invoke(handle.GetDownloadStatus(), handle.PercentComplete);

            if (handle.Status == AsyncOperationStatus.Succeeded)
                IFLog.Info = "[IF-ADD] Bundles of " + label + " downloaded.";
            else
                IFLog.Error = "[IF-ADD] Bundles of " + label + " failed to download.";

            onDone?.Invoke(handle.Status);
            Addressables.Release(handle);
        }
        #endregion
    }
}
