// Stand-in for the Heyzap ads SDK: no ad is ever available; a fetch reports "fetch_failed" and a show reports "failed"
// to the display listener, so a rewarded video never rewards and an interstitial is never shown. A fetch answers on a later
// frame, as the SDK does (its callers start listening after they ask).
namespace Heyzap
{
    public static class HeyzapAds
    {
        public static string PublisherId { get; private set; }
        public static void Start(string publisherId, int options = 0) => PublisherId = publisherId;
    }

    public class HZIncentivizedShowOptions
    {
        public string Tag { get; set; } = "default";
    }

    public class HZShowOptions
    {
        public string Tag { get; set; } = "default";
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        private static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;
        public static bool IsAvailable(string tag = "default") => false;
        public static void ShowWithOptions(HZShowOptions showOptions)
            => listener?.Invoke("failed", showOptions?.Tag ?? "default");
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        private static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;
        public static void Fetch(string tag = "default") => UnityEngine.Engine.pendingOps.Add(() => listener?.Invoke("fetch_failed", tag));
        public static bool IsAvailable(string tag = "default") => false;
        public static void ShowWithOptions(HZIncentivizedShowOptions showOptions)
            => listener?.Invoke("failed", showOptions?.Tag ?? "default");
    }
}
