/*
 * Shows a badge with the news count from the shared notification data. It is hidden when there is
 * no handler, no notification or zero news.
 */
using UnityEngine;

public class AllianceNotificationBadge : NotificationBadge
{
    public override void SetBadge()
    {
        if (ShouldDisplayBadge())
        {
            BadgeSpriteObject.SetActive(true);
            // This branch runs only after ShouldDisplayBadge has confirmed that the handler and
            // notification exist.
            BadgeCountLabel.text = GameNotificationHandler.instance.notification.news.count.ToString();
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
            && GameNotificationHandler.instance.notification.news.count > 0;
    }
}
