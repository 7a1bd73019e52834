/*
 * Shows an exclamation badge only when play is allowed and at least one game remains, so "allowed"
 * with 0 remaining games keeps it hidden. A missing handler or notification also hides it.
 */
using UnityEngine;

public class CasNotificationBadge : NotificationBadge
{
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

    public override bool ShouldDisplayBadge()
    {
        return GameNotificationHandler.instance != null
            && GameNotificationHandler.instance.notification != null
            && GameNotificationHandler.instance.notification.cockpitASous.isAllowToPlay
            && GameNotificationHandler.instance.notification.cockpitASous.nbRemainingGames > 0;
    }
}
