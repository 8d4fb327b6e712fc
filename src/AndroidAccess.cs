/*
 * Reads a device id through Unity's Java bridge by passing the current Android activity to a
 * static GetDeviceID method of a Java provider utility class.
 */
using UnityEngine;

public class AndroidAccess {

    public static string GetDeviceID () {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        try {
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass providerProvider = new AndroidJavaClass("com.norvimex.provider.ProviderUtility");
            return providerProvider.CallStatic<string>("GetDeviceID", currentActivity);
        } catch (System.Exception e) { Debug.LogError(e.Message); }

        // Any bridge or Java failure is logged and becomes an empty string, which callers treat as
        // having no id.
        return "";
    }
}
