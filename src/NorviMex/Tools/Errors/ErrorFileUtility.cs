using System.IO;
using UnityEngine;
namespace NorviMex.Tools.Errors

{

    public static class ErrorFileUtility
    {
        /// <summary>
        /// Give device read & write accessible path
        /// </summary>
        public static string DevicePrivateFolder()
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.LinuxPlayer ||
                Application.platform == RuntimePlatform.LinuxEditor)
            {
                return Application.persistentDataPath;
            }
            return "";
        }

        /// <summary>
        /// Save Log on Device private path
        /// </summary>
        /// <param name="filename">File name to create</param>
        /// <param name="content">File Content</param>
        /// <returns>Save Done</returns>
        public static bool SaveToPrivate(string filename, string content)
        {
            string path = DevicePrivateFolder();
            if (string.IsNullOrWhiteSpace(path))
            {
                PlayerPrefs.SetString(filename, content);
                return PlayerPrefs.HasKey(filename);
            }

            string realPath = Path.Combine(path, filename) + ".json";
            File.WriteAllText(realPath, content);
            return File.Exists(realPath);

        }

        /// <summary>
        /// Loag log from device storage (auto check of available storage)
        /// </summary>
        /// <param name="filename">Name of the file to load (without extension)</param>
        /// <returns>Return string content of the file</returns>
        public static string LoadFromPrivate(string filename)
        {
            string path = DevicePrivateFolder();
            if (string.IsNullOrWhiteSpace(path))
            {
                return PlayerPrefs.GetString(filename);
            }

            string realPath = Path.Combine(path, filename) + ".json";
            if (File.Exists(realPath))
            {
                return File.ReadAllText(realPath);
            }
            return "";
        }


        public static bool SaveToPublic(string filename, string content)
        {
            string path = DevicePublicFolder();
            if (string.IsNullOrWhiteSpace(path))
            {
                return false; // cannot auto save
            }

            string realPath = Path.Combine(path, filename) + ".json";
            try
            {
                File.WriteAllText(realPath, content);
                return File.Exists(realPath);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }

        }




        /// <summary>
        /// Find public accessible folder on device (THIS METHOD CAN FAIL)
        /// </summary>
        /// <returns>Return Device Folder or Empty is device does not allow it (test permission before)</returns>
        public static string DevicePublicFolder()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass jc = new AndroidJavaClass("android.os.Environment");
                return jc.CallStatic<AndroidJavaObject>("getExternalStoragePublicDirectory", jc.GetStatic<string>("DIRECTORY_DOWNLOADS")).Call<string>("getAbsolutePath");
            }

            else if (Application.platform == RuntimePlatform.WindowsPlayer ||
                 Application.platform == RuntimePlatform.WindowsEditor ||
                 Application.platform == RuntimePlatform.LinuxPlayer ||
                 Application.platform == RuntimePlatform.LinuxEditor)
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }

            return "";
        }
    }
}
