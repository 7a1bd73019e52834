// Stand-in for the OneSignal push SDK: no push service is reached, so no device id ever becomes available;
// the tags sent are kept.
using System.Collections.Generic;

public static class OneSignal
{
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    /// <summary>The tags currently set on this device.</summary>
    public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();
    public static int ClearedNotifications { get; private set; }

    public static void SendTag(string tagName, string tagValue) => Tags[tagName] = tagValue;
    public static void DeleteTag(string key) => Tags.Remove(key);
    public static void ClearOneSignalNotifications() => ClearedNotifications++;

    /// <summary>Keeps the callback: the ids never become available without the push service.</summary>
    public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate) => idsAvailable = inIdsAvailableDelegate;

    private static IdsAvailableCallback idsAvailable;
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public Dictionary<string, object> additionalData;
}
