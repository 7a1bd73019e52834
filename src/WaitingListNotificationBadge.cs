/*
 * Notification badge for the waiting list, kept as a single instance so the static
 * RefreshWaitinglist can redraw it; whether it shows, and the count it shows, come from
 * HomePage.SideOverlay.WaitingList.
 */
using UnityEngine;

public class WaitingListNotificationBadge : NotificationBadge
{
    private static WaitingListNotificationBadge _instance;

    void Awake()
    {
        // A second copy destroys its own GameObject, and the first instance stays registered.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }

    public static void RefreshWaitinglist()
    {
        _instance?.SetBadge();
    }

    public override void SetBadge()
    {
        if (ShouldDisplayBadge())
        {
            BadgeSpriteObject.SetActive(true);
            BadgeCountLabel.text = HomePage.SideOverlay.WaitingList.GetEventCount().ToString();
        }
        else
        {
            BadgeSpriteObject.SetActive(false);
        }
    }

    public override bool ShouldDisplayBadge()
    {
        return HomePage.SideOverlay.WaitingList.ShouldDisplayIconBadge();
    }
}
