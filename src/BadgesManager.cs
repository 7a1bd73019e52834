/*
 * Static registry of notification badges, created on the first add; each badge is stored once, and
 * RefreshBadges calls SetBadge on every badge still alive.
 */
using System.Collections.Generic;

public static class BadgesManager
{
    static List<NotificationBadge> badges;

    public static void AddBadge(NotificationBadge notificationBadge)
    {
        if (badges == null)
        {
            badges = new List<NotificationBadge>();
        }
        if (!badges.Contains(notificationBadge))
        {
            badges.Add(notificationBadge);
        }
    }    

    public static void RefreshBadges()
    {
        if (badges == null)
        {
            return;
        }

        // Drops destroyed badges, which Unity's overloaded == reports as null.
        badges.RemoveAll(b => b == null);
        foreach(NotificationBadge notificationBadge in badges)
        {
            notificationBadge.SetBadge();
        }
    }
}
