/*
 * Shows network status on a panel. While the panel is visible, Update periodically runs a silent
 * backend check and, only after that check has failed, also pings a fixed public IP through
 * Unity's ping. Results come back through callbacks into the display methods, which choose sprite
 * and color from success and round-trip time and keep a shared failure counter that can pull the
 * next check forward. The onlineCheckRunning and immersiveCheckRunning flags keep at most one
 * request of each kind in flight, and cancelOnlineCheck lets a backend success drop a pending ping
 * result. The outcome of one version request is cached to report whether an update is available.
 */
using System;
using System.IO.IsolatedStorage;
using NorviMex.Sauron;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network.Command;
using NorviMex.Tools;
using NorviMex.Tools.Errors;
using NorviMex.Tools.Extension;
using NorviMex.Tools.UI.Display;
using NorviMex.Tools.UI.Display.Ping;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Ping = System.Net.NetworkInformation.Ping;
using PingReply = System.Net.NetworkInformation.PingReply;
using PingOptions = System.Net.NetworkInformation.PingOptions;
using IPStatus = System.Net.NetworkInformation.IPStatus;
using IPAddress = System.Net.IPAddress;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

public class DeviceInfoUI : MonoBehaviour
{
    public const string GOOGLE_STATIC_IP = "8.8.8.8";
    public const string CLOUDFLARE_STATIC_IP = "1.1.1.1";
    /// <summary>
    /// Thresholds in milliseconds: at or below 1200 is good, at or above 5000 is high, anything in
    /// between is medium.
    /// </summary>
    private const float PING_MEDIUM_THRESHOLD = 1200;
    private const float PING_HIGH_THRESHOLD = 5000;

    [Header("Device")]
    [SerializeField] private DefaultPanel panel;

    [Tooltip("Time to wait before rechecking online status (seconds)"), SerializeField]
    private float onlineCheckDelay = 8f;

    [Tooltip("Time to wait before rechecking online status (seconds)"), SerializeField]
    private float onFailedCheckDelay = 3;

    [Tooltip("Time to wait before rechecking online status (seconds)"), SerializeField]
    private float onFailedUrgentCheckDelay = 0.5f;

    [Header("UI References")]
    public Image displayOnlineStatus;
    public Image displayImmersiveStatus;
    public Text displayImmersivePing;

    [Header("Sprite References")]
    public Sprite spriteIsOnline;
    public Sprite spriteIsOffline;
    public Color colorIsOnline = Color.green;
    public Color colorMediumPing =  Color.yellow;
    public Color colorHighPing = Color.red;
    public Color colorDeviceNotConnected = Color.black;
    public Color colorIsOffline = Color.red;

    /// <summary>
    /// Upper bound, in game time, on how long CheckPingWithUnity polls for a reply.
    /// </summary>
    private float onlineCheckTimeoutSeconds = 10f;

    /// <summary>
    /// None and Failed allow a new request, RequestSend rejects callers, and NeedUpdate and
    /// UpToDate answer from the cached result.
    /// </summary>
    enum UpdateStatus
    {
        None, Failed, UpToDate, RequestSend, NeedUpdate,
    }
    UpdateStatus updateStatus;

    bool immersiveCheckRunning;

    float nextOnlineTick = 0;
    /// <summary>
    /// Counts consecutive failed backend checks and resets to zero on a success; while it is above
    /// zero, Update uses onFailedCheckDelay and adds the IP ping.
    /// </summary>
    int immersiveCheckFailedCount = 0;

    float requestDurationGoogle;

    void Awake()
    {
        immersiveCheckFailedCount = 0;
        updateStatus = UpdateStatus.None;
        // The first check fires once game time passes three seconds.
        nextOnlineTick = 3f;
    }

    void Update()
    {
        // Ticks are absolute game times that keep advancing while the panel is hidden, so a check
        // fires on the first visible frame after the delay has passed.
        if (panel.IsVisible && nextOnlineTick < Time.time)
        {
            if (immersiveCheckFailedCount > 0)
            {
                //backend verification failed
                nextOnlineTick = Time.time + onFailedCheckDelay;
            }
            else
            {
                nextOnlineTick = Time.time + onlineCheckDelay;
            }
            
            // The direct IP ping runs only after at least one backend failure; while the backend
            // is healthy, the online icon is set from the backend result alone.
            if (displayOnlineStatus != null && immersiveCheckFailedCount > 0)
            {
                CheckPingWithUnity(GOOGLE_STATIC_IP, DisplayOnlineStatus);
            }

            if (displayImmersiveStatus != null)
            {
                CheckImmersiveWebsite(DisplayImmersiveStatus);
            }
        }
    }

    /// <summary>
    /// A failed result gets colorDeviceNotConnected when Unity reports no reachability at all,
    /// otherwise the offline or ping-based color.
    /// </summary>
    void DisplayOnlineStatus(bool isOnline, long ping)
    {
        displayOnlineStatus.sprite = GetSpriteIsOnline(isOnline);
        if (!isOnline && !IsUnityDeviceStatus())
        {
            displayOnlineStatus.color = colorDeviceNotConnected;
        }
        else
        {
            displayOnlineStatus.color = GetColorIsOnline(isOnline, ping);
        }
    }

    /// <summary>
    /// On the first failure the online icon is marked offline at once and the next check is pulled
    /// forward; the second failure only pulls it forward, and later failures keep the normal failed
    /// delay. Example: a check starts at t=20 with no failures, so the next tick is 28; if the
    /// failure arrives at t=21, the tick moves to 21.5.
    /// </summary>
    void DisplayImmersiveStatus(bool isOnline, long ping)
    {
        if (!isOnline)
        {
            immersiveCheckFailedCount++;
            if (immersiveCheckFailedCount == 1)
            {
                DisplayOnlineStatus(isOnline, ping);
                SetUrgentRecheck();
            }
            else if (immersiveCheckFailedCount == 2)
            {
                SetUrgentRecheck();
            }
        }
        else
        {
            // Stops a pending Unity ping from invoking its callback, so an older ping result
            // cannot overwrite this online state.
            cancelOnlineCheck = true;
            immersiveCheckFailedCount = 0;
            DisplayOnlineStatus(isOnline, ping);
        }
        displayImmersiveStatus.sprite = GetSpriteIsOnline(isOnline);
        displayImmersiveStatus.color = GetColorIsOnline(isOnline, ping);
        DisplayImmersivePing(ping);
    }

    /// <summary>
    /// Only moves the next check earlier, never later.
    /// </summary>
    private void SetUrgentRecheck()
    {
        var urgentTick = Time.time + onFailedUrgentCheckDelay;
        if (urgentTick < nextOnlineTick)
        {
            nextOnlineTick = urgentTick;
        }
    }

    void DisplayImmersivePing(long ping)
    {
        // Unity's bool conversion treats an unassigned or destroyed Text as false. Example: 1500
        // gives the medium color and 5000 gives the high color.
        if (displayImmersivePing)
        {
            displayImmersivePing.text = ping + "ms";
            if (ping >= PING_HIGH_THRESHOLD)
            {
                displayImmersivePing.color = colorHighPing;
            }
            else if (ping >= PING_MEDIUM_THRESHOLD)
            {
                displayImmersivePing.color = colorMediumPing;
            }
            else
            {
                displayImmersivePing.color = colorIsOnline;
            }
        }
    }

    /// <summary>
    /// True when Unity sees any carrier or local network route; this does not prove that the
    /// internet is reachable.
    /// </summary>
    public bool IsUnityDeviceStatus()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    bool onlineCheckRunning;

    /// <summary>
    /// Shares onlineCheckRunning with CheckPingWithUnity, so only one ping of either kind runs at a
    /// time; a call made while one is running returns without invoking Callback. Being async void,
    /// it handles its own exceptions and cannot be awaited.
    /// </summary>
    public async void CheckPingWithDotNet(string address, Action<bool,long> Callback)
    {
        if (onlineCheckRunning)
        {
            return;
        }
        onlineCheckRunning = true;
        try
        {
            using (Ping ping = new Ping())
            {
                byte[] data = new byte[32];
                // Sends a 32-byte zero payload with a 9000 ms timeout, TTL 119 and don't-fragment
                // set; any status other than Success, such as TimedOut, counts as offline.
                PingReply ret = await ping.SendPingAsync(IPAddress.Parse(address), 9000, data, new PingOptions(119, true));
                bool isOnline = (ret.Status == IPStatus.Success);
                onlineCheckRunning = false;
                IFLog.Info = "[PING] "+address + " >  " + ret.RoundtripTime + " > " + ret.Status + " > " + ret;
                ping.Dispose();
                Callback?.Invoke(isOnline, ret.RoundtripTime);
            }
        }
        catch (Exception e)
        {
            onlineCheckRunning = false;
            Debug.LogError(e.Message);
            // Any exception, including an address that IPAddress.Parse rejects, is reported as
            // offline with 0 ms.
            Callback?.Invoke(false, 0);
        }
    }

    bool cancelOnlineCheck = false;

    public async void CheckPingWithUnity(string address, Action<bool,long> Callback)
    {
        if (onlineCheckRunning)
        {
            return;
        }
        onlineCheckRunning = true;
        // Reset here so that a cancel left over from an earlier run does not abort this one.
        cancelOnlineCheck = false;
        try
        {
            var ping = new UnityEngine.Ping(address);
            float endTimeOut = Time.time + onlineCheckTimeoutSeconds;
            // Polls every 10 ms until a reply arrives (time becomes non-negative), the timeout
            // passes, or a backend success sets cancelOnlineCheck.
            while (ping.time <0 && endTimeOut > Time.time && !cancelOnlineCheck)
            {
                await Task.Delay(10);
            }
            onlineCheckRunning = false;
            if (!cancelOnlineCheck)
            {
                IFLog.Info = "[UNITY_PING] " + address + " >  " + ping.time + " > " + (ping.time > 0) +"/"+(ping.isDone);
                // On timeout ping.time is still negative, so the callback gets false with that
                // value, and GetColorIsOnline returns the offline color.
                Callback?.Invoke(ping.time >= 0, ping.time);
            }
            else
            {
                IFLog.Info = "[UNITY_PING] Canceled ";
            }
            // The ping is released on both the completed and the cancelled paths.
            ping.DestroyPing();
        }
        catch (Exception e)
        {
            onlineCheckRunning = false;
            Debug.LogError(e.Message);
            Callback?.Invoke(false, 0);
        }
    }

    /// <summary>
    /// Returns false without calling Callback while a check is in flight. The duration is game time
    /// from request to callback, so 0.35 s gives 350 ms, including any frame delay before the
    /// callback runs.
    /// </summary>
    public bool CheckImmersiveWebsite(Action<bool, long> Callback)
    {
        if (immersiveCheckRunning)
        {
            return false;
        }
        immersiveCheckRunning = true;
        float requestStartTime = Time.time;

        ErrorProvider.CheckErrorByCodeSilent("NET-001", (bool hasError) => {
            // The in-flight flag is cleared before Callback runs, so a new check can start from
            // within the callback.
            immersiveCheckRunning = false;
            long pingDurationImmersive = (long)((Time.time - requestStartTime) * 1000);
            IFLog.Info = "[BACKEND_PING] norvimex.com/backend >  " + pingDurationImmersive + " > " + !hasError;
            Callback?.Invoke(!hasError, pingDurationImmersive);
        });

        return true;
    }



    public Sprite GetSpriteIsOnline(bool isOnline)
    {
        if (isOnline)
        {
            return spriteIsOnline;
        }
        return spriteIsOffline;
    }

    /// <summary>
    /// A negative ping, which Unity reports before any reply, counts as offline. Examples: 800
    /// gives the online color, 3000 medium and 6000 high.
    /// </summary>
    public Color GetColorIsOnline(bool isOnline, float ping = 0)
    {
        if (!isOnline || ping < 0)
        {
            return colorIsOffline;
        }
        else if (ping <= PING_MEDIUM_THRESHOLD)
        {
            return colorIsOnline;
        }
        else if (ping >= PING_HIGH_THRESHOLD)
        {
            return colorHighPing;
        }
        else
        {
            return colorMediumPing;
        }
    }

    /// <summary>
    /// At most one version request is in flight at a time. After NeedUpdate or UpToDate, later
    /// calls answer without a new request, and only a failed request is retried on the next call.
    /// </summary>
    public void IsUpdateAvailable(Action<bool> Callback, Action<RequestError> ErrorCallback)
    {
        if (updateStatus == UpdateStatus.None || updateStatus == UpdateStatus.Failed)
        {
            var cmd = new GET_DRMVersion();
            updateStatus = UpdateStatus.RequestSend;
            cmd.Send(() =>
            {
                if (cmd.HasError)
                {
                    updateStatus = UpdateStatus.Failed;
                    ErrorCallback?.Invoke(cmd.RequestErrorData);
                }
                else
                {
                    // System.Version compares component by component, so 1.10 is newer than 1.9;
                    // both strings must parse as versions.
                    Version latestVersion = new Version(cmd.outputData.version);
                    Version localVersion = new Version(Application.version);

                    if (latestVersion > localVersion)
                    {
                        // The server's result is stored only when its version is newer than the
                        // local one.
                        updateResult = cmd.outputData;
                        updateStatus = UpdateStatus.NeedUpdate;
                        Callback?.Invoke(true);
                    }
                    else
                    {
                        updateStatus = UpdateStatus.UpToDate;
                        Callback?.Invoke(false);
                    }
                }
            });
        }
        else if (updateStatus == UpdateStatus.RequestSend)
        {
            ErrorCallback?.Invoke(new RequestErrorLocal(2, "Update request already running"));
        }
        else if (updateStatus == UpdateStatus.NeedUpdate)
        {
            Callback?.Invoke(true);
        }
        else
        {
            Callback?.Invoke(false);
        }
    }

    GET_DRMVersion.Result updateResult;
}
