/*
 * Small static helpers for leaving the app: opening a URL, and quitting, optionally after a delay
 * that is first announced through an event.
 */
using System.Threading.Tasks;
using UnityEngine;
using NorviMex.Tools.Core.Event;

public static class AppRequest
{
    public static void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }

    public static async void Quit(float delayInSeconds = 0)
    {
        Get.Event.Trigger(new OnRequestQuitStarted() { delay = delayInSeconds });
        // The delay is rounded up to whole milliseconds, so 0.0015 seconds waits 2 ms; zero or a
        // negative delay quits at once.
        if (delayInSeconds > 0 ) { await Task.Delay(Mathf.CeilToInt(delayInSeconds * 1000)); }
        Application.Quit();
    }
}
