/*
 * Builds the addressables example: it registers two buildable scenes, gives three loader
 * components their addresses by overwriting their serialized fields from JSON, and puts each
 * loader's Load or Release method on a canvas button. When a catalog argument is given, it passes
 * ImmersiveAddressable.Initialise an async callback. That callback loads the catalog, narrows a
 * label list to the labels it must download, and logs how many bundles are not cached. It then
 * downloads each label in turn and logs the progress.
 */
using System;
using System.Collections.Generic;
using NorviMex.Tools.Core.AddSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// 007's loaders, started as `addressables &lt;catalog path or URL&gt; [group bundle]`. At the start the host
        /// does what CYDATO (009) does: the switchers, the catalog, the labels and bundles to download, the downloads.
        /// The buttons load and release the scene at "Room" (fallback "Hall"), the sprite "Logo" and the texture "Wall"
        /// (the catalog's scene entries name the scenes "Room" or "Hall").
        /// </summary>
        private static void BuildAddressables()
        {
            PlayerLoopStandIn.RegisterScene("Room", () => Create("Room").AddComponent<Text>().text = "the room");
            PlayerLoopStandIn.RegisterScene("Hall", () => Create("Hall").AddComponent<Text>().text = "the hall");

            GameObject canvas = Create("Canvas");
            var room = Create("RoomLoader").AddComponent<LoadSceneByAddress>();
            // FromJsonOverwrite writes only the fields named in the JSON into the existing
            // component, private serialized ones included, and leaves every other field at its
            // current value.
            JsonUtility.FromJsonOverwrite("{\"_addressableName\": \"Room\", \"_fallbackAddressableNames\": [\"Hall\"]}", room);
            // AddComponent<Image> returns the Image, so the sprite loader is added to the same
            // Logo object that carries it.
            var logo = Create("Logo", canvas.transform).AddComponent<Image>().gameObject.AddComponent<LoadSpriteByAddress>();
            JsonUtility.FromJsonOverwrite("{\"_addressableName\": \"Logo\", \"_fallbackAddressableNames\": []}", logo);
            var wall = Create("Wall").AddComponent<MeshRenderer>();
            // The cast picks the Material(Shader) constructor over the Material(Material) copy
            // overload.
            wall.sharedMaterial = new Material((Shader)null) { name = "Wall" };
            var wallTexture = wall.gameObject.AddComponent<LoadTextureByAddress>();
            wallTexture.materialRenderer = wall;
            JsonUtility.FromJsonOverwrite("{\"_addressableName\": \"Wall\", \"_fallbackAddressableNames\": []}", wallTexture);

            Button(canvas, "LoadRoom", room.Load);
            Button(canvas, "ReleaseRoom", room.Release);
            Button(canvas, "LoadLogo", logo.Load);
            Button(canvas, "LoadWall", wallTexture.Load);

            // GetCommandLineArgs puts the executable first, so index 1 is the scene, 2 the catalog
            // and 3 the optional group bundle. For "example addressables cat.json grp" the catalog
            // is cat.json and the group is grp. With fewer than three entries nothing is prepared.
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 2) PrepareAddressables(args[2], args.Length > 3 ? args[3] : "");
        }

        private static void Button(GameObject canvas, string name, UnityAction onClick)
            => Create(name, canvas.transform).AddComponent<Button>().onClick.AddListener(onClick);

        private static void PrepareAddressables(string catalog, string groupBundleName)
        {
            ImmersiveAddressable.Initialise(false, "", groupBundleName, async () =>
            {
                await ImmersiveAddressable.LoadCatalogAsync(catalog);
                var labels = new List<string> { "white_label", ImmersiveAddressable.SharedWhiteLabel, groupBundleName };
                // The list is replaced by the one the method returns, so the log and the downloads
                // below see only the labels it keeps.
                labels = await ImmersiveAddressable.GetLabelsToDownloadsWithoutDuplicates(labels);
                Debug.Log("labels to download: " + string.Join(", ", labels) + "; bundles not cached: " + (await ImmersiveAddressable.GetNotCachedBundles(labels)).Count);
                // Each label's download is awaited before the next starts, so labels download one
                // after another.
                foreach (string label in labels)
                {
                    // Starts at -1 so the first callback is logged even at 0 bytes. Repeated
                    // callbacks at, say, 500 bytes log once, and the done status is logged even
                    // when the count has not moved.
                    long shown = -1;
                    await ImmersiveAddressable.LoadDependenciesTick(label, null, (status, progress) =>
                    {
                        if (status.DownloadedBytes == shown && !status.IsDone) return;
                        shown = status.DownloadedBytes;
                        Debug.Log("downloading " + label + ": " + status.DownloadedBytes + "/" + status.TotalBytes + " bytes" + (status.IsDone ? ", done" : ""));
                    });
                }
            });
        }
    }
}
