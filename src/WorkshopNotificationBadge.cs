/*
 * Shows an exclamation badge when the notification data lists at least one workshop gift.
 */
using UnityEngine;

public class WorkshopNotificationBadge : NotificationBadge
{
    public override bool ShouldDisplayBadge()
    {
        // A null gift array counts as no gifts, as does an empty one, so either case hides the
        // badge.
        if (GameNotificationHandler.instance != null 
            && GameNotificationHandler.instance.notification != null
            && GameNotificationHandler.instance.notification.workshopGifts != null)
        {
            return GameNotificationHandler.instance.notification.workshopGifts.Length > 0;
        }
        return false;
    }

    public override void SetBadge()
    {
        if (ShouldDisplayBadge())
        {
            BadgeSpriteObject.SetActive(true);
            BadgeCountLabel.text = "!";
        }
        else
        {
            BadgeSpriteObject.SetActive(false);
        }
    }
}
