/*
 * Declares two GET commands that ask the backend about a product by numeric id, and a selector
 * that picks per-platform behaviour from Application.platform. The selector supplies a product
 * handler, a default installation path read lazily from the launcher data asset, and a folder for
 * downloads. Platforms outside the listed ones get null or an empty string, so callers must check
 * the result.
 */
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Launcher;
using NorviMex.Tools.Core.Async;
using System;
using System.IO;
using UnityEngine;
using Application = UnityEngine.Application;

namespace NorviMex.Sauron.Launcher
{
    public class GET_ProductVersion : NorviMex.Sauron.Network.Command.GetCommand<GET_ProductVersion.Output>
    {
        /// <summary>
        /// The id is added as a URL variable of the "product/last-version" request, and the reply
        /// is read into Output.
        /// </summary>
        public GET_ProductVersion(int id)
        {
            isWrapped = false;
            AddUrlVariable(id.ToString());
        }

        public override string RequestURL => "product/last-version";

        [Serializable]
        public struct Output
        {
            public string lastVersion;
        }
    }

    /// <summary>
    /// Same request shape as GET_ProductVersion, but on the "product" path, with the reply read
    /// into ProductData.
    /// </summary>
    public class GET_ProductData : NorviMex.Sauron.Network.Command.GetCommand<ProductData>
    {
        public GET_ProductData(int id)
        {
            isWrapped = false;
            AddUrlVariable(id.ToString());
        }

        public override string RequestURL => "product";
    }
}

namespace NorviMex.Sauron
{
    /// <summary>
    /// A static class that select the correct Implementation depending on platform
    /// </summary>
    public class ImplementationSelector
    {
        /// <summary>
        /// Filled on the first DefaultInstallationPath call and kept for the rest of the run;
        /// nothing here resets it.
        /// </summary>
        static LauncherData launcherData = null;

        /// <summary>
        /// Depending on platform, returns the correct product handler for managing download & version checks
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static AbstractProduct GetProductHandler(InstalledProduct product)
        {
            // Android gets ProductAndroid, and Windows and Linux players and editors share
            // ProductWindow; every other platform, macOS and iOS included, gets null.
            if (Application.platform == RuntimePlatform.Android)
            {
                return new ProductAndroid(product);
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.LinuxEditor)
            {
                return new ProductWindow(product);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return null;
            }
            return null;
        }


        /// <summary>
        /// Depending on platform, returns the correct default installation path
        /// </summary>
        /// <returns></returns>
        public static string DefaultInstallationPath()
        {
            // The macOS path is returned only for OSXPlayer; the macOS editor, like iOS and
            // unlisted platforms, gets an empty string.
            if (launcherData == null)
            {
                launcherData = ProductLauncher.GetLauncherData();
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                return launcherData.androidDefaultInstallationPath;
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.LinuxEditor)
            {
                return launcherData.windowsDefaultInstallationPath;
            }
            else if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                return launcherData.macDefaultInstallationPath;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "";
            }
            return "";
        }

        /// <summary>
        /// Depending on platform, returns a temporary path for saving zip on android
        /// </summary>
        /// <returns></returns>
        public static string DeviceTemporaryFolder()
        {
            // On Android this is the public Downloads directory from
            // Environment.getExternalStoragePublicDirectory, with the Java references disposed by
            // the using blocks. On Windows and Linux it is the user profile joined with
            // AppData/LocalLow/NorviMex, built the same way on both. Elsewhere it is empty, and
            // the folder is not created here.
            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass envClass = new AndroidJavaClass("android.os.Environment"))
                using (AndroidJavaObject directory = envClass.CallStatic<AndroidJavaObject>("getExternalStoragePublicDirectory", envClass.GetStatic<string>("DIRECTORY_DOWNLOADS")))
                {
                    return directory.Call<string>("getAbsolutePath");
                }
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.LinuxEditor)
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "LocalLow", "NorviMex");
            }
            else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "";
            }
            return "";
        }
    }
}
