/*
 * Schedules and cancels local notifications through the native plugin and keeps a record of the
 * scheduled ones, keyed by the caller's event id, as JSON in player prefs. One persistent instance
 * subscribes to the plugin's launch and receive events in Awake, registers for badge, sound and
 * alert types, and registers for remote notifications. Each change reads the whole record through
 * MyNotifications, edits it and writes it back. Scheduling skips an event id that is already
 * recorded and then drops records older than seven days.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using I2.Loc;

public class NotificationHandler : MonoBehaviour

{
    private static NotificationHandler instance;
    private const string GoToKey = "goto";

    /// <summary>
    /// Each get deserializes a fresh copy from prefs, so edits to the returned object persist only
    /// when assigned back through the setter. With no stored key, an empty list is returned.
    /// </summary>
    private static Notifications MyNotifications
    {
        get
        {
            if (!AMPlayerPrefs.HasNotificationKey)
            {
                return new Notifications { notifications = new List<NotificationInfo>() };
            }

            return JsonUtility.FromJson<Notifications>(AMPlayerPrefs.Notifications);
        }
        set { AMPlayerPrefs.SetNotificationKey(JsonUtility.ToJson(value)); }
    }

    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else
        {
            // Only this component is destroyed, not its GameObject. The early return keeps a
            // duplicate from subscribing to the plugin events a second time.
            Destroy(this);
            return;
        }

        NotificationService.DidLaunchWithLocalNotificationEvent += GameLaunchedWithLocalNotificationEvent;
        NotificationService.DidReceiveLocalNotificationEvent += ReceivedLocalNotificationEvent;
        NotificationService.DidLaunchWithRemoteNotificationEvent += NotificationService_DidLaunchWithRemoteNotificationEvent;
        NotificationService.DidReceiveRemoteNotificationEvent += ReceivedRemoteNotificationEvent;

        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge |
                              NotificationType.Sound | NotificationType.Alert);

        NPBinding.NotificationService.RegisterForRemoteNotifications();
    }

    private static void GameLaunchedWithLocalNotificationEvent(CrossPlatformNotification notification)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Requested:LaunchWithLocalNotification");
    }

    private static void ReceivedLocalNotificationEvent(CrossPlatformNotification notification)
    {
    }

    private static void NotificationService_DidLaunchWithRemoteNotificationEvent(CrossPlatformNotification notification)
    {
        // A payload that is not this dictionary type, or one without the goto key, leaves
        // OriginParameter unchanged.
        var userInfo = notification.UserInfo as Dictionary<string, object>;
        if (userInfo != null && userInfo.ContainsKey(GoToKey))
        {
            OriginManager.OriginParameter = userInfo[GoToKey].ToString();
        }
    }

    private static void ReceivedRemoteNotificationEvent(CrossPlatformNotification notification)
    {
    }

    public static void LaunchNotification(int id, long fireAfterSec, string alertBody, string title = "")
    {
        // A second call with an id that is still recorded schedules nothing. The plugin's returned
        // notification id is stored so CancelNotification can cancel it later.
        if (!MyNotifications.NotificationExists(id))
        {
            var notification = CreateNotification(id, fireAfterSec, eNotificationRepeatInterval.NONE, alertBody, title);
            MyNotifications = MyNotifications.AddNotification(id, NPBinding.NotificationService.ScheduleLocalNotification(notification));
        }

        CleanUpNotifications();
    }

    private static CrossPlatformNotification CreateNotification(int id, long fireAfterSec, eNotificationRepeatInterval _repeatInterval, string alertBody, string title = "")
    {
        var iosSpecific = new CrossPlatformNotification.iOSSpecificProperties { HasAction = false };

        var androidSpecific = new CrossPlatformNotification.AndroidSpecificProperties();
        androidSpecific.ContentTitle = title;
        androidSpecific.TickerText = LocalizationManager.GetTermTranslation("MenuRoot/AnchorDrawerWaitingList/Notification/TicketText/Livraison");
        androidSpecific.LargeIcon = "notify_icon_big.png";

        // FireDate is in local time, so a fireAfterSec of 15 fires about 15 seconds after the
        // call.
        return new CrossPlatformNotification
        {
            AlertBody = alertBody,
            FireDate = DateTime.Now.AddSeconds(fireAfterSec),
            RepeatInterval = _repeatInterval,
            SoundName = "notification.wav",
            iOSProperties = iosSpecific,
            AndroidProperties = androidSpecific
        };
    }

    private static void CleanUpNotifications()
    {
        var myNotifications = MyNotifications;
        // Only the stored records are pruned; the scheduled notifications themselves are not
        // cancelled with the plugin.
        myNotifications.notifications.RemoveAll(IsTooOldNotification);
        MyNotifications = myNotifications;
    }

    /// <summary>
    /// AddNotification writes creationDate as an invariant-culture UtcNow string. A record created
    /// 8 days ago gives TotalDays 8 &gt; 7 and is removed. A date that fails to parse is kept.
    /// </summary>
    private static bool IsTooOldNotification(NotificationInfo notification)
    {
        DateTime result = new DateTime();
        
        if(DateTime.TryParse(notification.creationDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
        {
            return (DateTime.UtcNow - result).TotalDays > 7;
        }
        
        return false;
    }

    /// <summary>
    /// An id with no record does nothing, and the plugin is not called.
    /// </summary>
    public static void CancelNotification(int id)
    {
        var notificationToRemove = MyNotifications.GetNotification(id);
        if (notificationToRemove != null)
        {
            NPBinding.NotificationService.CancelLocalNotification(notificationToRemove.notificationId);
            MyNotifications = MyNotifications.RemoveNotification(id);
        }
    }

    // Update is called once per frame
    public void Update()
    {
    }
    
    public void LaunchTestNotification()
    {
        // Uses id 0, so while a record for 0 is still stored, repeated calls schedule nothing.
        LaunchNotification(0, 15, "Notification Content", "Notification title");
    }
}

[Serializable]
public class NotificationInfo
{
    public int eventId;
    public string notificationId;
    public string creationDate;
    public NotificationInfo(int eventId, string notificationId, string creationDate)
    {
        this.eventId = eventId;
        this.notificationId = notificationId;
        this.creationDate = creationDate;
    }
}

[Serializable]
public class Notifications
{
    public List<NotificationInfo> notifications;
    /// <summary>
    /// Returns this so the caller can assign the result back through MyNotifications. A duplicate
    /// event id leaves the list unchanged, keeping its first notification id and date.
    /// </summary>
    public Notifications AddNotification(int eventId, string notificationId)
    {
        if (NotificationExists(eventId))
        {
            return this;
        }
        notifications.Add(new NotificationInfo(eventId, notificationId, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture)));
        return this;
    }
    /// <summary>
    /// Only the first record with a matching event id is removed.
    /// </summary>
    public Notifications RemoveNotification(int eventId)
    {
        var notification = GetNotification(eventId);
        if (notification != null)
        {
            notifications.Remove(notification);
        }
        return this;
    }
    public NotificationInfo GetNotification(int eventId)
    {
        // Returns null when no record has this event id; CancelNotification relies on that check.
        return notifications.FirstOrDefault(t => t.eventId == eventId);
    }
    public bool NotificationExists(int eventId)
    {
        return notifications.Any(t => t.eventId == eventId);
    }
}
