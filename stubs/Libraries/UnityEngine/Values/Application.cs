// Stand-in for Unity's UnityEngine.Application, Screen, SystemInfo, QualitySettings, Caching, Handheld and TouchScreenKeyboard:
// a desktop player with a fixed 1280x720 screen; the data folder is $AM_DATA, else AirlineManager under the temp folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>$AM_DATA if set, else "AirlineManager" under the temp folder; created on use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("AM_DATA");
                string p = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "AirlineManager") : env;
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>The game's StreamingAssets folder, shipped beside the program.</summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string identifier => "com.airlinesmanager.standin";
        public static SystemLanguage systemLanguage
        {
            get
            {
                string n = CultureInfo.CurrentUICulture.EnglishName;
                foreach (SystemLanguage l in Enum.GetValues(typeof(SystemLanguage)))
                    if (n.StartsWith(l.ToString(), StringComparison.Ordinal)) return l;
                return CultureInfo.CurrentUICulture.Name.Length == 0 ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }
        /// <summary>Stand-in: settable so that a host or test can cut the network.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = 60;
        /// <summary>Stand-in only: every address given to OpenURL, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        /// <summary>
        /// Opens nothing, unlike Unity, which hands the address to the system to open; here the
        /// call only records it.
        /// </summary>
        public static void OpenURL(string url) { lock (openedURLs) openedURLs.Add(url); }
        /// <summary>Stand-in only: set by Quit; the host decides what to do with it.</summary>
        public static bool quitRequested { get; set; }
        /// <summary>
        /// Unity closes the player here; this stub only sets the flag and returns, so the program
        /// runs on.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// Unity reports the desktop's resolution and refresh rate here; this stub repeats the
        /// window size from width and height, with a fixed 60 Hz.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// The full argument is ignored, where Unity would switch fullscreen mode; only the stored
        /// size changes.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Hashed from the machine and user name, so each account gets its own id, where
                // Unity derives it from the hardware; the result is 40 lowercase hex digits.
                string seed = Environment.MachineName + "|" + Environment.UserName;
                byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
        public static string deviceModel => "Desktop stand-in";
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string graphicsDeviceName => "Null Device";
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Caching
    {
        /// <summary>Asset bundles are not cached by the stand-in: nothing to clear.</summary>
        public static bool ClearCache() => true;
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    public static class Handheld
    {
        /// <summary>Stand-in only: whether the activity indicator is shown.</summary>
        public static bool activityIndicatorShown { get; private set; }
        public static AndroidActivityIndicatorStyle activityIndicatorStyle { get; private set; } = AndroidActivityIndicatorStyle.DontShow;
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) => activityIndicatorStyle = style;
        public static void StartActivityIndicator() => activityIndicatorShown = true;
        public static void StopActivityIndicator() => activityIndicatorShown = false;
    }

    /// <summary>No on-screen keyboard on the desktop stand-in: never visible; an instance only keeps its text and flags.</summary>
    public class TouchScreenKeyboard
    {
        public static bool visible => false;
        public string text { get; set; } = "";
        public bool active { get; set; }
        public bool done { get; set; }
        public bool wasCanceled { get; set; }
    }
}
