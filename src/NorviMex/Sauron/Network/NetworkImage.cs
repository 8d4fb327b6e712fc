/*
 * Fetches an image from an http or https URL only when it is first needed, and keeps the texture
 * and a sprite built from it so later requests reuse them. TryGetSprite relies on TryGetTexture,
 * which calls HttpsNetwork.LoadImage when nothing is held. ChangeImage swaps in a supplied
 * texture, and ForceReload or Dispose destroy the engine objects. The finalizer posts Dispose to
 * the context captured at construction.
 */
using System;
using System.Threading;
using UnityEngine;

using NorviMex.Sauron.Log;

namespace NorviMex.Sauron.Network
{
    public class NetworkImage
    {
        private Texture2D texture;
        private Sprite sprite;
        // The engine destroys objects on the main thread only, never on the finalizer's
        private readonly SynchronizationContext mainThreadContext = SynchronizationContext.Current;

        public string networkPath { get; private set; }

        public NetworkImage(string path)
        {
            networkPath = path;
            texture = null;
            sprite = null;
        }

        ~NetworkImage()
        {
            // If no SynchronizationContext was set when the instance was built, the captured
            // context is null and nothing is destroyed here.
            mainThreadContext?.Post(_ => Dispose(), null);
        }

        public void ChangeImage(Texture2D tex)
        {
            ForceReload();
            // With the path cleared, a later ForceReload leaves nothing to fetch, so TryGetTexture
            // logs and returns null.
            networkPath = "";
            texture = tex;
        }

        /// <summary>
        /// Force Reload next time
        /// </summary>
        public void ForceReload()
        {
            // Dispose destroys the objects but keeps the references, so they are nulled here to
            // make the next Get call rebuild them.
            Dispose();
            sprite = null;
            texture = null;
        }

        /// <summary>
        /// Clean the current obtains textures and sprites
        /// </summary>
        public void Dispose()
        {
            // The engine's bool conversion is false for objects already destroyed, so a second
            // call skips them.
            if (sprite)
                GameObject.Destroy(sprite);
            if (texture)
                GameObject.Destroy(texture);
        }

        //NETWORK GET

        public void TryGetTexture(Action<Texture2D> callback)
        {
            if (texture != null)
            {
                callback?.Invoke(texture);
                return;
            }

            if (string.IsNullOrEmpty(networkPath))
            {
                IFLog.Info = "Network path is empty";
                callback?.Invoke(null);
                return;
            }

            if (!NetworkUtility.IsValidNetworkPath(networkPath))
            {
                IFLog.Error = "Network path [" + networkPath + "] is invalid";
                callback?.Invoke(null);
                return;
            }

            HttpsNetwork.LoadImage(networkPath, (tex) =>
           {
               texture = tex;
               callback?.Invoke(texture);
           });
        }

        public void TryGetSprite(Action<Sprite> callback)
        {
            if (sprite != null)
            {
                callback?.Invoke(sprite);
                return;
            }

            if (texture != null)
            {
                CreateSprite();
                callback?.Invoke(sprite);
                return;
            }

            //texture is not loaded yet
            TryGetTexture((tex) =>
            {
                // If the load produced no texture, CreateSprite leaves sprite unchanged.
                CreateSprite();
                callback?.Invoke(sprite);
            });
        }

        private void CreateSprite()
        {
            if (texture != null)
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        //HELPERS

        public static string TextureToBase64(Texture2D tex)
        {
            return Convert.ToBase64String(TextureToBytes(tex));
        }

        public static byte[] TextureToBytes(Texture2D tex)
        {
             return tex.EncodeToPNG();
        }

        public static Texture2D BytesToTexture(int width, int height, byte[] bytes)
        {
            // Empty input returns a blank texture of the given size. Otherwise LoadImage resizes
            // the texture to the decoded image's own dimensions.
            Texture2D tex = new Texture2D(width, height);
            if (bytes == null || bytes.Length == 0)
                return tex;

            tex.LoadImage(bytes);
            return tex;
        }

        public static Texture2D Base64ToTexture(int width, int height, string base64)
        {
            return BytesToTexture(width, height, Convert.FromBase64String(base64));
        }
    }
}
