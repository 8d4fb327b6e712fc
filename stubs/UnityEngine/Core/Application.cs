// Stand-in for Unity's Application and SystemInfo: a Linux player. persistentDataPath defaults to Unity's
// Linux folder and moves with the setting UNITY_PERSISTENT_DATA_PATH; OpenURL only logs; Quit ends the loop.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        /// <summary>
        /// Fixed to true here, while Unity's reports whether the player window has focus.
        /// </summary>
        public static bool isFocused => true;

        // The player settings of the build.
        public static string productName { get; set; } = "NorviMex";
        public static string companyName { get; set; } = "NorviMex";
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.norvimex.xyz";

        /// <summary>
        /// A Data folder beside the assembly, while Unity's Linux player returns the executable's
        /// own _Data folder.
        /// </summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Reachable when an interface other than the loopback one is up, as the device would report it.
        public static NetworkReachability internetReachability
            => NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ? NetworkReachability.ReachableViaLocalAreaNetwork
                : NetworkReachability.NotReachable;

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit() => Quit(0);

        /// <summary>
        /// exitCode is ignored here, while Unity's desktop player ends the process with it as the
        /// exit code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            Debug.Log("Application.Quit");
            quitting?.Invoke();
            PlayerLoopStandIn.QuitRequested = true;
        }

        // The language of the process's culture (LANG), as the player reads the system's; Unknown when it has no such name.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (!culture.IsNeutralCulture && !culture.Parent.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
                return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void Reset()
        {
            logMessageReceived = null;
            quitting = null;
        }
    }

    public static class SystemInfo
    {
        // The laptop battery where the machine has one (0..1), else -1 as Unity reports on desktop.
        public static float batteryLevel
        {
            get
            {
                const string root = "/sys/class/power_supply";
                if (!Directory.Exists(root)) return -1f;
                foreach (string dir in Directory.GetDirectories(root, "BAT*"))
                {
                    string capacity = Path.Combine(dir, "capacity");
                    if (File.Exists(capacity) && int.TryParse(File.ReadAllText(capacity).Trim(), out int percent)) return percent / 100f;
                }
                return -1f;
            }
        }

        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                using (MD5 md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(id)).Select(b => b.ToString("x2")));
            }
        }

        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
    }
}
