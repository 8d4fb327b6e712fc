/*
 * Tests the addressable loaders and ImmersiveAddressable against a catalog kept in the test data
 * folder. Prepare registers two scenes and loads that catalog. Loader adds a loader component to a
 * new object and fills its serialized address fields from JSON. Listen records the loader's
 * success and failure events. Each test then drives the player loop through EngineTest's Run and
 * RunUntil until the asynchronous loads end. The last test serves the same folder over HTTP
 * through FileServer, so that the catalog, labels and download progress go through real requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using NorviMex.Backend;
using NorviMex.Tools.Core.AddSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace NorviMex.Tests
{
    public class AddressablesTests : EngineTest
    {
        /// <summary>
        /// The folder is found from where this source file lies, so it does not depend on the
        /// working directory the tests run from.
        /// </summary>
        private static readonly string Data = DataFolder();

        /// <summary>
        /// CallerFilePath fills in the calling source file's path, and here that is this file. The
        /// data sits beside it under Data/Addressables.
        /// </summary>
        private static string DataFolder([CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "Data", "Addressables");

        // What the host and CYDATO do first: the build's scenes, the switchers, the catalog.
        private static void Prepare(string groupBundleName)
        {
            // Each scene, once built, creates one object with a known name, and the tests look for
            // that name to see whether the scene is loaded.
            PlayerLoopStandIn.RegisterScene("Room", () => new GameObject("RoomContent"));
            PlayerLoopStandIn.RegisterScene("Hall", () => new GameObject("HallContent"));
            // The tests that pass "groupA" here expect the group's versions, as the first test
            // gets after it adds the $GBN$ switcher itself.
            ImmersiveAddressable.Initialise(false, "", groupBundleName, null);
            Run(ImmersiveAddressable.LoadCatalogAsync(Path.Combine(Data, "catalog.json")));
        }

        /// <summary>
        /// Result is read only after Run has pumped frames until the task completes. Reading it
        /// earlier would block the thread that has to run those frames.
        /// </summary>
        private static T Await<T>(Task<T> task)
        {
            Run(task);
            return task.Result;
        }

        private static T Loader<T>(string address, params string[] fallbacks) where T : Component
        {
            var loader = new GameObject(address).AddComponent<T>();
            // Each fallback is wrapped in quotes: ("Room", "Hall") gives {"_addressableName":
            // "Room", "_fallbackAddressableNames": ["Hall"]}, and no fallbacks give an empty
            // array.
            string names = string.Join(",", fallbacks.Select(f => "\"" + f + "\""));
            JsonUtility.FromJsonOverwrite("{\"_addressableName\": \"" + address + "\", \"_fallbackAddressableNames\": [" + names + "]}", loader);
            return loader;
        }

        private static (List<Scene> loaded, List<int> failed) Listen(LoadSceneByAddress loader)
        {
            // The failure list stores a 1 for each OnFailed call, so its count is the number of
            // failures.
            var events = (new List<Scene>(), new List<int>());
            // Fresh events replace whatever the component had, so only these listeners run.
            loader.OnLoaded = new UnityEvent<SceneInstance>();
            loader.OnLoaded.AddListener(instance => events.Item1.Add(instance.Scene));
            loader.OnFailed = new UnityEvent();
            loader.OnFailed.AddListener(() => events.Item2.Add(1));
            return events;
        }

        [Fact]
        public void SceneLoaderFallsBackLoadsTheGroupVersionAndReleases()
        {
            Prepare("");
            var loader = Loader<LoadSceneByAddress>("Room", "Hall");
            var (loaded, failed) = Listen(loader);

            loader.Load(); // no group: "Room" is not in the catalog, its fallback "Hall" is
            RunUntil(() => loaded.Count == 1);
            Assert.Equal("Hall", loaded[0].name);
            Assert.NotNull(GameObject.Find("HallContent"));

            loader.Release();
            // Unloading is not immediate: the three frames let it finish before the scene handle
            // and its content are checked.
            PlayerLoopStandIn.RunFrames(3);
            Assert.False(loaded[0].IsValid());
            Assert.Null(GameObject.Find("HallContent"));

            ImmersiveAddressable.AddSwitcher("$GBN$", "_groupA", true);
            loader.Load(); // the group's version, "Room_groupA", comes first
            RunUntil(() => loaded.Count == 2);
            // The entry "Room_groupA" points at the Room scene, so the loaded scene's name carries
            // no group suffix.
            Assert.Equal("Room", loaded[1].name);
            Assert.NotNull(GameObject.Find("RoomContent"));
            Assert.Empty(failed);
        }

        [Fact]
        public void SceneLoaderFailsOnceWithoutOnLoadedWhenNoAddressIsAScene()
        {
            Prepare("groupA");
            var loader = Loader<LoadSceneByAddress>("Nowhere", "Logo"); // "Logo" is a sprite
            var (loaded, failed) = Listen(loader);

            loader.Load();
            RunUntil(() => failed.Count > 0);
            // After the first failure, ten more frames run so that a late second OnFailed, for
            // example from the fallback, would be counted.
            PlayerLoopStandIn.RunFrames(10);
            Assert.Single(failed);
            Assert.Empty(loaded);
        }

        [Fact]
        public void SpriteAndTextureLoadersPutTheAssetIntoTheImageAndTheMaterial()
        {
            Prepare("groupA");
            var logo = Loader<LoadSpriteByAddress>("Logo");
            Image image = logo.gameObject.AddComponent<Image>();
            var wall = Loader<LoadTextureByAddress>("Wall");
            var asset = new Material((Shader)null);
            wall.materialRenderer = wall.gameObject.AddComponent<MeshRenderer>();
            wall.materialRenderer.sharedMaterials = new[] { new Material((Shader)null), asset };
            wall.materialIndex = 1;
            wall.textureProperty = "_BaseMap";

            logo.Load();
            wall.Load();
            // The two loads run side by side. The condition waits for both results, whatever order
            // they finish in.
            RunUntil(() => image.sprite != null && wall.materialRenderer.sharedMaterials[1].GetTexture("_BaseMap") != null);

            // The logo's texture in the test data is 4 by 2 pixels.
            Assert.Equal((4, 2), (image.sprite.texture.width, image.sprite.texture.height));
            Texture texture = wall.materialRenderer.sharedMaterials[1].GetTexture("_BaseMap");
            Assert.Equal("wall_groupA", texture.name); // the group's version
            Assert.Equal(16, texture.width);
            // Slot 1 was set to this asset, yet after loading it reads a texture while the asset
            // does not. The loader must therefore have put its own copy into that slot before
            // setting the texture.
            Assert.Null(asset.GetTexture("_BaseMap")); // the renderer's own copy, not the asset
        }

        [Fact]
        public void SwitchersCatalogFromUrlLabelsNotCachedBundlesAndDownloadProgress()
        {
            ImmersiveAddressable.Initialise(true, "", "", null);
            // The first switcher for a key returns true. The same pair again returns false, and so
            // does a different value for the same key, whatever the last argument is.
            Assert.True(ImmersiveAddressable.AddSwitcher("$PID$", "_42", true));
            Assert.False(ImmersiveAddressable.AddSwitcher("$PID$", "_42", true));
            Assert.False(ImmersiveAddressable.AddSwitcher("$PID$", "_7", false));
            Assert.True(ImmersiveAddressable.AddSwitcher("$GBN$", "_groupA", true));
            // "Wall$PID$" becomes "Wall_42_groupA": the $PID$ marker turns into "_42", and the
            // group suffix ends up last even though the address had no $GBN$ marker.
            Assert.Equal("Wall_42_groupA", ImmersiveAddressable.SwitchValue(ImmersiveAddressable.GetAddressWithModifiers("Wall$PID$")));

            using (var server = new FileServer(Data))
            {
                Run(ImmersiveAddressable.LoadCatalogAsync(server.Url + "catalog.json"));
                var labels = new List<string> { "white_label", ImmersiveAddressable.SharedWhiteLabel, "groupA" };
                labels = Await(ImmersiveAddressable.GetLabelsToDownloadsWithoutDuplicates(labels));
                Assert.Equal(new[] { "white_label", "groupA" }, labels); // the shared white label only brings the logo again
                // The catalog has scenes as well, but only three bundles are counted, because
                // scenes need no download.
                Assert.Equal(3, Await(ImmersiveAddressable.GetNotCachedBundles(labels)).Count); // scenes need no download

                var ticks = new List<DownloadStatus>();
                Run(ImmersiveAddressable.LoadDependenciesTick("white_label", null, (status, progress) => ticks.Add(status)));
                // The white label's bundles are expected to total exactly the sizes of the two
                // image files.
                long bytes = new FileInfo(Path.Combine(Data, "logo.png")).Length + new FileInfo(Path.Combine(Data, "wall.png")).Length;
                Assert.Equal((bytes, bytes, true), (ticks.Last().TotalBytes, ticks.Last().DownloadedBytes, ticks.Last().IsDone));
                // The first tick comes before the download is done, so the callback reports
                // progress and not only the end.
                Assert.False(ticks.First().IsDone);
                // Downloading the white label cached two of the three bundles, and only the
                // group's wall remains.
                Assert.Single(Await(ImmersiveAddressable.GetNotCachedBundles(labels))); // the group's wall is left
            }
        }

        // Serves a folder over http on a free localhost port (GET and HEAD).
        private sealed class FileServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly string Url;

            public FileServer(string folder)
            {
                // BackendServer.FreePort supplies the port, so tests do not collide on a fixed
                // one.
                Url = "http://localhost:" + BackendServer.FreePort() + "/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                Task.Run(async () =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context = await _listener.GetContextAsync();
                        // The request path, without its leading slash, is looked up in the folder:
                        // "/catalog.json" reads Data/Addressables/catalog.json.
                        string path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                        if (!File.Exists(path)) context.Response.StatusCode = 404;
                        else
                        {
                            byte[] bytes = File.ReadAllBytes(path);
                            context.Response.ContentLength64 = bytes.Length;
                            // A HEAD request gets the length header without the body, so size
                            // queries see a file's byte count without downloading it.
                            if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(bytes);
                        }
                        context.Response.Close();
                    }
                });
            }

            /// <summary>
            /// Closing the listener makes IsListening false and ends the serving loop.
            /// </summary>
            public void Dispose() => _listener.Close();
        }
    }
}
