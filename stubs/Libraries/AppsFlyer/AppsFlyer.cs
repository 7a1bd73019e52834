// Stand-in for the AppsFlyer SDK: no service is reached; its settings and the events sent are kept.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }
    public static bool DeviceTrackingDisabled { get; private set; }
    public static bool Started { get; private set; }

    /// <summary>The rich events sent so far (name, values), oldest first.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void setAppsFlyerKey(string key) => DevKey = key;
    public static void setAppID(string appleAppId) => AppId = appleAppId;
    public static void setDeviceTrackingDisabled(bool state) => DeviceTrackingDisabled = state;

    public static void init(string devKey, string callbackObject)
    {
        DevKey = devKey;
        Started = true;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
        => Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string>(eventValues ?? new Dictionary<string, string>())));
}
