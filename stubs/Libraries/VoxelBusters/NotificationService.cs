// Stand-in for VoxelBusters Cross-Platform Native Plugins (NPBinding, notifications): no device shows anything;
// registrations and the local notifications scheduled (until cancelled) are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public string SoundName { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }
    }

    public class NotificationService
    {
        public delegate void ReceivedNotificationResponse(CrossPlatformNotification notification);

        /// <summary>
        /// Nothing in this class ever raises these four events, so no handler runs here; in the
        /// plugin they fire when a notification is received or launches the app.
        /// </summary>
        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveRemoteNotificationEvent;

        private int lastId;

        public NotificationType RegisteredTypes { get; private set; }
        public bool RegisteredForRemoteNotifications { get; private set; }

        /// <summary>The local notifications scheduled and not cancelled, by id.</summary>
        public Dictionary<string, CrossPlatformNotification> ScheduledNotifications { get; } = new Dictionary<string, CrossPlatformNotification>();

        public void RegisterNotificationTypes(NotificationType notificationTypes) => RegisteredTypes = notificationTypes;
        public void RegisterForRemoteNotifications() => RegisteredForRemoteNotifications = true;

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            string id = "local-" + ++lastId;
            ScheduledNotifications[id] = notification;
            return id;
        }

        public void CancelLocalNotification(string notificationID) => ScheduledNotifications.Remove(notificationID ?? "");
    }
}

public static class NPBinding
{
    public static NotificationService NotificationService { get; } = new NotificationService();
}
