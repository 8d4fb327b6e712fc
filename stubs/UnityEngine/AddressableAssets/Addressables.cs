// Stand-in for Unity's Addressables package (the calls the project makes), reading plain catalogs for real.
//
// A catalog is a JSON file, at a local path or an http URL, that maps each address to its entry:
//   { "Logo": { "file": "logo.png", "labels": ["white_label"] },
//     "Room": { "scene": "Room", "labels": ["white_label"] } }
// "file" is relative to the catalog and loads as Resources does (PNG -> Texture2D/Sprite, JSON -> a
// ScriptableObject or a view, …); "scene" names a scene the host registered with PlayerLoopStandIn.RegisterScene.
// An address or a label is a key. Each remote file is its own bundle: it is downloaded once into
// <persistentDataPath>/com.unity.addressables/ (the cache); local files need no download. Catalogs loaded
// later add their entries (a catalog loaded again replaces itself). Operations finish inside the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly HttpClient s_Client = new HttpClient();
        private static readonly List<ContentCatalog> s_Catalogs = new List<ContentCatalog>();

        /// <summary>
        /// autoReleaseHandle and providerSuffix are ignored here, while Unity's Addressables
        /// releases the handle by itself once the catalog has loaded when autoReleaseHandle is
        /// true.
        /// </summary>
        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, bool autoReleaseHandle = true, string providerSuffix = null)
            => Start<IResourceLocator>(async op =>
            {
                Uri uri = ToUri(catalogPath);
                string json = uri.IsFile ? File.ReadAllText(uri.LocalPath) : await s_Client.GetStringAsync(uri);
                var catalog = new ContentCatalog(uri, json);
                s_Catalogs.RemoveAll(c => c.LocatorId == catalog.LocatorId);
                s_Catalogs.Add(catalog);
                return catalog;
            });

        /// <summary>
        /// type is ignored, so locations of every kind match the key, whereas Unity's Addressables
        /// returns only locations whose resource type fits the given type.
        /// </summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
            => Start<IList<IResourceLocation>>(op => Task.FromResult(Locate(key)));

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
            => Start<TObject>(async op =>
            {
                // First takes the earliest match over all catalogs in load order without regard to
                // TObject, so a key whose first match is a scene fails here even when a later
                // match is a file; Unity's Addressables looks only among locations of a fitting
                // type.
                ContentCatalog.Location location = First(key);
                if (location.File == null) throw new InvalidOperationException("'" + location.PrimaryKey + "' is a scene, not a " + typeof(TObject).Name);
                string file = location.IsRemote ? await Download(location, op) : location.File;
                if (Resources.LoadFile(file, typeof(TObject)) is TObject asset) return asset;
                throw new InvalidOperationException("'" + location.PrimaryKey + "' (" + Path.GetFileName(file) + ") is not a " + typeof(TObject).Name);
            });

        /// <summary>
        /// activateOnLoad and priority are not passed on, so a false activateOnLoad does not hold
        /// the scene back as Unity's does until SceneInstance.ActivateAsync is called.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
            => Start<SceneInstance>(async op =>
            {
                ContentCatalog.Location location = First(key);
                if (location.Scene == null || !PlayerLoopStandIn.HasScene(location.Scene))
                    throw new InvalidOperationException("'" + location.PrimaryKey + "' is not a scene of this build");
                var instance = new SceneInstance();
                Events.UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) => instance.Scene = scene;
                SceneManager.sceneLoaded += loaded;
                await Finished(SceneManager.LoadSceneAsync(location.Scene, loadMode));
                SceneManager.sceneLoaded -= loaded;
                return instance;
            });

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
        {
            SceneInstance instance = handle.Result;
            if (autoReleaseHandle) Release(handle);
            return Start<SceneInstance>(async op =>
            {
                await Finished(SceneManager.UnloadSceneAsync(instance.Scene));
                return instance;
            });
        }

        /// <summary>The bytes still to download for the key's remote files.</summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
            => Start<long>(async op =>
            {
                long size = 0;
                foreach (ContentCatalog.Location location in Missing(key))
                    size += await RemoteSize(location);
                return size;
            });

        /// <summary>Downloads the key's remote files into the cache; the handle reports the bytes as they come.</summary>
        public static AsyncOperationHandle<object> DownloadDependenciesAsync(object key, bool autoReleaseHandle = false)
            => Start<object>(async op =>
            {
                // autoReleaseHandle is never read, while Unity's Addressables releases the handle
                // on completion when it is true.
                var missing = Missing(key).Distinct().ToList();
                foreach (ContentCatalog.Location location in missing) op.TotalBytes += await RemoteSize(location);
                foreach (ContentCatalog.Location location in missing) await Download(location, op);
                return null;
            });

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            // Only sets Released on the operation, while Unity's Release drops a reference and
            // unloads the loaded assets and bundles once none remain.
            if (handle.m_Operation != null) handle.m_Operation.Released = true;
        }

        internal static void Reset() => s_Catalogs.Clear();

        private static AsyncOperationHandle<TObject> Start<TObject>(Func<Operation<TObject>, Task<TObject>> work)
        {
            var operation = new Operation<TObject>();
            operation.Run(work);
            return new AsyncOperationHandle<TObject>(operation);
        }

        private static IList<IResourceLocation> Locate(object key)
        {
            if (key is IResourceLocation location) return new List<IResourceLocation> { location };
            var found = new List<IResourceLocation>();
            foreach (ContentCatalog catalog in s_Catalogs)
                if (catalog.Locate(key, null, out IList<IResourceLocation> locations)) found.AddRange(locations);
            return found;
        }

        // The key's remote files that are not in the cache yet.
        private static IEnumerable<ContentCatalog.Location> Missing(object key)
            => Locate(key).Cast<ContentCatalog.Location>().Where(l => l.IsRemote && !File.Exists(CachePath(l)));

        private static ContentCatalog.Location First(object key)
            => (ContentCatalog.Location)Locate(key).FirstOrDefault() ?? throw new InvalidOperationException("No location found for key '" + key + "'");

        private static Uri ToUri(string path) => Uri.TryCreate(path, UriKind.Absolute, out Uri uri) ? uri : new Uri(Path.GetFullPath(path));

        private static Task Finished(AsyncOperation operation)
        {
            var done = new TaskCompletionSource<bool>();
            if (operation == null) done.SetResult(false);
            else operation.completed += _ => done.TrySetResult(true);
            return done.Task;
        }

        private static string CachePath(ContentCatalog.Location location)
        {
            var uri = new Uri(location.File);
            return Path.Combine(Application.persistentDataPath, "com.unity.addressables", uri.Host + "_" + uri.Port, uri.AbsolutePath.TrimStart('/'));
        }

        private static async Task<long> RemoteSize(ContentCatalog.Location location)
        {
            using (var response = await s_Client.SendAsync(new HttpRequestMessage(HttpMethod.Head, location.File)))
                return response.EnsureSuccessStatusCode().Content.Headers.ContentLength ?? 0;
        }

        // Streams the file into the cache (once), adding each chunk to the operation's downloaded bytes.
        private static async Task<string> Download<TObject>(ContentCatalog.Location location, Operation<TObject> op)
        {
            string path = CachePath(location);
            if (File.Exists(path)) return path;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (HttpResponseMessage response = await s_Client.GetAsync(location.File, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                using (Stream source = await response.Content.ReadAsStreamAsync())
                using (FileStream target = File.Create(path + ".part"))
                {
                    var buffer = new byte[16384];
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read);
                        op.DownloadedBytes += read;
                    }
                }
            }
            File.Move(path + ".part", path, true);
            return path;
        }
    }

    // One loaded catalog: its entries by address, found by address or label.
    internal sealed class ContentCatalog : IResourceLocator
    {
        internal sealed class Location : IResourceLocation
        {
            public string PrimaryKey { get; set; }
            public string InternalId => File ?? Scene;
            public string File;
            public string Scene;
            public string[] Labels;
            public bool IsRemote => File != null && !new Uri(File).IsFile;
        }

        private sealed class Entry
        {
            public string file { get; set; }
            public string scene { get; set; }
            public string[] labels { get; set; }
        }

        private readonly List<Location> m_Locations;

        public ContentCatalog(Uri uri, string json)
        {
            LocatorId = uri.AbsoluteUri;
            m_Locations = JsonSerializer.Deserialize<Dictionary<string, Entry>>(json).Select(p => new Location
            {
                PrimaryKey = p.Key,
                File = p.Value.file == null ? null : (uri.IsFile ? new Uri(uri, p.Value.file).LocalPath : new Uri(uri, p.Value.file).AbsoluteUri),
                Scene = p.Value.scene,
                Labels = p.Value.labels ?? new string[0]
            }).ToList();
        }

        public string LocatorId { get; }

        public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
        {
            locations = m_Locations.Where(l => Equals(l.PrimaryKey, key) || l.Labels.Contains(key as string)).ToList<IResourceLocation>();
            return locations.Count > 0;
        }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }

        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }
}
