/*
 * Builds, caches and hashes an identifier for the device, and also gives the current epoch time
 * and a fixed device-type string. LoadDeviceIDFromDB loads a previously saved ID from SharedData
 * into RAW_SAVED_DB_DEVICE_ID. GetRawDeviceID then reuses that saved ID, or otherwise reads the
 * Android ID through JNI. Either way it caches the result, writes it back under "DeviceID" and
 * computes the hex hashes. The hash getters call GetRawDeviceID first when no raw ID is cached,
 * which keeps the hashes filled. LoadDeviceIDFromDB must deliver its value before the first
 * GetRawDeviceID for the saved ID to be reused.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Launcher;
using NorviMex.Sauron.Log;
using UnityEngine;

namespace NorviMex.Sauron
{
    /// <summary>
    /// Provide some system tool like Epoch timestamp, Device ID manager etc..
    /// </summary>
    public static class SystemApp
    {
        #region local device id

        /// <summary>
        /// Lowercase hex digests of RAW_DEVICE_ID; they stay empty until HashDeviceID runs.
        /// </summary>
        private static string SHA1_DEVICE_ID = "";
        private static string SHA256_DEVICE_ID = "";
        private static string MD5_DEVICE_ID = "";
        
        /// <summary>
        /// An empty value means the ID has not been built yet.
        /// </summary>
        private static string RAW_DEVICE_ID = "";
        public static string RAW_SAVED_DB_DEVICE_ID { get; private set; }
        /// <summary>
        /// The callback receives the same value that is stored; a null or blank value later makes
        /// BuildRawDeviceID fall back to the Android ID.
        /// </summary>
        public static void LoadDeviceIDFromDB(Action<string> Callback)
        {
            SharedData.GetPropertyString("DeviceID", (r) =>
            {
                RAW_SAVED_DB_DEVICE_ID = r;
                Callback?.Invoke(r);
            });
        }

        /// <summary>
        /// Replaces the cached ID and recomputes the hashes, but does not write the new ID to
        /// SharedData.
        /// </summary>
        public static void SetRawDeviceID(string id)
        {
            RAW_DEVICE_ID = id;
            RAW_SAVED_DB_DEVICE_ID = id;
            HashDeviceID(RAW_DEVICE_ID);
        }
        
        public static string GetRawDeviceID()
        {
            if (string.IsNullOrEmpty(RAW_DEVICE_ID))
            {
                RAW_DEVICE_ID = BuildRawDeviceID();
                // A failed save is only logged; the ID is still hashed and returned.
                try
                {
                    SharedData.SetPropertyString("DeviceID", RAW_DEVICE_ID, null);
                }
                catch (Exception)
                {
                    IFLog.Error = "Couldn't save raw device id in database";
                }
                HashDeviceID(RAW_DEVICE_ID);
             
            }

            return RAW_DEVICE_ID;
        }
        
        public static string GetDeviceID_SHA1()
        {
            // Building the raw ID is what fills the hash field returned below.
            if (string.IsNullOrEmpty(RAW_DEVICE_ID))
            {
                GetRawDeviceID();
            }
            return SHA1_DEVICE_ID;
        }
        
        public static string GetDeviceID_SHA256()
        {
            if (string.IsNullOrEmpty(RAW_DEVICE_ID))
            {
                GetRawDeviceID();
            }
            return SHA256_DEVICE_ID;
        }        
        
        public static string GetDeviceID_MD5()
        {
            if (string.IsNullOrEmpty(RAW_DEVICE_ID))
            {
                GetRawDeviceID();
            }
            return MD5_DEVICE_ID;
        }

        private static string BuildRawDeviceID()
        {
            // A null, empty or whitespace saved ID counts as absent.
            if (string.IsNullOrWhiteSpace(RAW_SAVED_DB_DEVICE_ID))
            {
                #region Android device ID

                // JNI chain: UnityPlayer.currentActivity, then getContentResolver, then
                // Settings.Secure.getString(resolver, "android_id").
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject> ("getContentResolver");
                AndroidJavaClass secure = new AndroidJavaClass ("android.provider.Settings$Secure");
                string android_id = secure.CallStatic<string>("getString", contentResolver, "android_id");
		
                IFLog.Info = "Android device ID: " +  android_id;
                
                #endregion
			
                return android_id;
            }
            
            return RAW_SAVED_DB_DEVICE_ID;
        }

        /// <summary>
        /// Each UTF-8 byte of the digest becomes two lowercase hex digits, so byte 10 gives "0a"
        /// and the results are 40, 64 and 32 characters long.
        /// </summary>
        private static void HashDeviceID(string id)
        {
            SHA1 sha1 = SHA1.Create();
            SHA256 sha256 = SHA256.Create();
            MD5 md5 = MD5.Create();
            SHA1_DEVICE_ID = string.Join("", sha1.ComputeHash(Encoding.UTF8.GetBytes(id)).Select(b => b.ToString("x2")));
            SHA256_DEVICE_ID = string.Join("", sha256.ComputeHash(Encoding.UTF8.GetBytes(id)).Select(b => b.ToString("x2")));
            MD5_DEVICE_ID = string.Join("", md5.ComputeHash(Encoding.UTF8.GetBytes(id)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Percent-encodes the raw ID for use in a URL, so a space becomes "%20".
        /// </summary>
        public static string GetDeviceIDForBackend()
        {
            return Uri.EscapeDataString(GetRawDeviceID());
        }

        #endregion
        

        #region Epoch time
        /// <summary>
        /// System date in epoch timestamp (milliseconds).
        /// </summary>
        public static long DateNow => DateTimeOffset.Now.ToUnixTimeMilliseconds();

        #endregion


        #region local device type

        /// <summary>
        /// Returns the same constant on every device.
        /// </summary>
        public static string GetDeviceType()
        {
            return "QUEST2";
        }
        

        #endregion
    }
}
