/*
 * Android product handler. Installing runs in three steps: InstallLastVersion, then DownloadApk,
 * which saves the build's APK into the app cache, then InstallApk, which gives the file to the
 * system installer through a FileProvider content URI. Each step reports through its callback, and
 * buildInfo must already be set. The installed package name is stored in executableName, and
 * Launch later reads it to ask the PackageManager for a launch intent.
 */
using System;
using System.IO;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using UnityEngine;
using UnityEngine.Networking;

namespace NorviMex.Sauron.Launcher
{
    public class ProductAndroid : AbstractProduct
    {
        static string TEMPORARY_PATH = UnityEngine.Application.temporaryCachePath;

        public ProductAndroid(InstalledProduct prd) : base(prd)
        {
        }

        /// <summary>
        /// Reads the package name from an APK file by calling PackageManager.getPackageArchiveInfo
        /// with flags 0. For the launcher's own product it returns Application.productName instead
        /// and reads no archive.
        /// </summary>
        public override string FindExecutable(string apkLocation)
        {
            if (installInfo.id == ProductLauncher.CurrentProductID)
            {
                return Application.productName;
            }

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject info = packageManager.Call<AndroidJavaObject>("getPackageArchiveInfo", apkLocation, 0);
            return info.Get<string>("packageName");
        }

        /// <summary>
        /// The download result decides the path: on success the callback is passed on to
        /// InstallApk, otherwise it is called with false at once.
        /// </summary>
        public override void InstallLastVersion(bool directLaunch, Action<bool> SuccessCallback)
        {
            IFLog.Info = "[LAUNCHER] Install last version of android app : ";
            DownloadApk((bool succ, string path) =>
            {
                if (succ)
                {
                    InstallApk(path, SuccessCallback);
                    return;
                }

                SuccessCallback?.Invoke(false);
            });
        }

        public void DownloadApk(System.Action<bool, string> Callback)
        {
            // The server file name is used both in the download URL and as the file name inside
            // the cache folder.
            string link = NetworkData.MediaURL + buildInfo.file;
            string tmpFile = Path.Combine(TEMPORARY_PATH, buildInfo.file);
            IFLog.Info = "[LAUNCHER] download to " + tmpFile;
            HttpsNetwork.DownloadFile(link, tmpFile, (success) => {
                if (success)
                {
                    IFLog.Info = "[LAUNCHER] download success ! ";
                    // Callback is invoked without a null check, so callers must pass one; on
                    // failure the path is still reported.
                    Callback.Invoke(true, tmpFile);
                }
                else
                {
                    Callback.Invoke(false, tmpFile);
                }
            });
        }

        private void InstallApk(string apkPath, System.Action<bool> SuccessCallback)
        {
            try
            {
                IFLog.Info = "[LAUNCHER] try install ! ";
                AndroidJavaClass UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

                AndroidJavaObject currentActivity = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject AppContext = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
                
                string packageName = AppContext.Call<string>("getPackageName");
                // getUriForFile needs a FileProvider declared with exactly this authority (package
                // name + ".fileprovider"), otherwise it throws and the catch reports false.
                string authority = packageName + ".fileprovider";

                AndroidJavaClass AndroidIntentClass = new AndroidJavaClass("android.content.Intent");
                string ACTION_VIEW = AndroidIntentClass.GetStatic<string>("ACTION_VIEW");
                AndroidJavaObject AndroidIntent = new AndroidJavaObject("android.content.Intent", ACTION_VIEW);

                int FLAG_ACTIVITY_NEW_TASK = AndroidIntentClass.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
                int FLAG_GRANT_READ_URI_PERMISSION = AndroidIntentClass.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION");

                AndroidJavaObject AndroidInstallerFile = new AndroidJavaObject("java.io.File", apkPath);

                AndroidJavaClass AndroidUriParserClass = new AndroidJavaClass("android.support.v4.content.FileProvider");
                AndroidJavaObject fileUri = AndroidUriParserClass.CallStatic<AndroidJavaObject>("getUriForFile", AppContext, authority, AndroidInstallerFile);

                
                // The APK MIME type makes the system route the ACTION_VIEW intent to the package
                // installer.
                AndroidIntent.Call<AndroidJavaObject>("setDataAndType", fileUri, "application/vnd.android.package-archive");
                AndroidIntent.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK);
                // Without the read grant the installer could not open the content URI.
                AndroidIntent.Call<AndroidJavaObject>("addFlags", FLAG_GRANT_READ_URI_PERMISSION);

                // startActivity only opens the installer screen and returns, so true here means
                // the installer was started, not that the package is installed.
                currentActivity.Call("startActivity", AndroidIntent);
                IFLog.Info = "[LAUNCHER] install ok ! ";

                // The package name is read from the downloaded APK and kept for Launch.
                installInfo.executableName = FindExecutable(apkPath);
                SuccessCallback.Invoke(true);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                IFLog.Info = "[LAUNCHER] install failed ! ";
                SuccessCallback.Invoke(false);
            }
        }

        /// <summary>
        /// args is not passed to the intent; the package is started by name only.
        /// </summary>
        public override void Launch(string args, Action<bool> SuccessCallback = null)
        {
            bool hasError = false;
            String launchPackage = installInfo.executableName; // The package name running on your device

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject launchIntent = null;

            try
            {
                IFLog.Info = "[UPDATER] Try launch app: " + launchPackage;
                // getLaunchIntentForPackage returns null when the package is not installed or has
                // no launcher activity.
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", launchPackage);
                hasError = launchIntent == null; // the package is not installed
            }
            catch (Exception e)
            {
                hasError = true;
                IFLog.Error = e.Message;
            }

            if (hasError)
            {
                Application.OpenURL("https://google.com");
            }
            else
            {
                currentActivity.Call("startActivity", launchIntent);
            }

            // The Java references are released after use; launchIntent may still be null, hence
            // the null-conditional call.
            unity.Dispose();
            currentActivity.Dispose();
            packageManager.Dispose();
            launchIntent?.Dispose();

            // Reports true only when a launch intent was found and started.
            SuccessCallback?.Invoke(!hasError);
        }

        public override void Launch(Action<bool> SuccessCallback = null)
        {
            Launch("", SuccessCallback);
        }

        public override void Uninstall(Action<bool> SuccessCallback)
        {
        }
    }
}
