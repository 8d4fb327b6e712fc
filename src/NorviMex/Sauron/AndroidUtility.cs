/*
 * Reads the Android API level once through the Java Build.VERSION class and caches it for the two
 * version checks. It also walks a list of runtime permissions one at a time, requesting each one
 * the user has not yet granted, and calls a single callback once the list is used up. The walk
 * continues from Unity's permission callbacks rather than a loop, so control returns to the caller
 * before the requests finish.
 */
using NorviMex.Sauron.Log;
using NorviMex.Tools.Localization;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.Android;

namespace NorviMex.Sauron
{
    public static class AndroidUtility
    {
        const int SDK_ANDROID_11 = 30;
        const int SDK_ANDROID_10 = 29;

        /// <summary>
        /// Zero means not read yet; a failed read leaves it at zero, so the next call tries again,
        /// and both version checks return false until a read succeeds.
        /// </summary>
        static int SDK_CURRENT = 0;

        public static bool Is_Android11_Or_More()
        {
            return GetAndroidSDK() >= SDK_ANDROID_11;
        }

        public static bool Is_Android10_Or_More()
        {
            return GetAndroidSDK() >= SDK_ANDROID_10;
        }


        //Get the current android SDK
        public static int GetAndroidSDK()
        {
            if (SDK_CURRENT != 0) return SDK_CURRENT;

            try
            {
                // This is how Unity finds android.os.Build$VERSION.SDK_INT:
                // https://github.com/Unity-Technologies/
                // UnityCsReference/blob/0313ddad4b2026b871c8c7a19c43279b4eb367b8/
                // Runtime/Export/RuntimeInitializeOnLoadAttribute.cs#L229
                using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
                {
                    SDK_CURRENT = version.GetStatic<int>("SDK_INT");
                }
            }
            catch (AndroidJavaException e)
            {
                IFLog.Error = "Error getting SDK_INT: " + e.Message;
            }
            IFLog.Info = "ANDROID SDK_INT: " + SDK_CURRENT;
            return SDK_CURRENT;
        }

        /// <summary>
        /// Consumes the caller's list, removing one entry per step, and moves on after grant,
        /// denial or never-ask-again alike. The callback gets no result, so check
        /// HasUserAuthorizedPermission inside it. Example: with [A, B] and A already granted, A is
        /// skipped, B is requested, and the callback runs once B gets any answer.
        /// </summary>
        public static void RequestUserPermissionRecursive(List<string> permissionsToRequest, Action Callback)
        {
            if(permissionsToRequest.Count == 0)
            {
                Callback?.Invoke();
                return;
            }
            string permission = permissionsToRequest[0];
            permissionsToRequest.RemoveAt(0);
            if (!UnityEngine.Android.Permission.HasUserAuthorizedPermission(permission))
            {
                PermissionCallbacks permissionCallbacks = new PermissionCallbacks();
                permissionCallbacks.PermissionDenied += (r) => { RequestUserPermissionRecursive(permissionsToRequest, Callback); };
                permissionCallbacks.PermissionDeniedAndDontAskAgain += (r) => { RequestUserPermissionRecursive(permissionsToRequest, Callback); };
                permissionCallbacks.PermissionGranted += (r) => { RequestUserPermissionRecursive(permissionsToRequest, Callback); };
                UnityEngine.Android.Permission.RequestUserPermission(permission, permissionCallbacks);
            }
            else
            {
                RequestUserPermissionRecursive(permissionsToRequest, Callback);
            }
        }




    }


}
