/*
 * Shows the unread message count as a badge, which is hidden when nothing is unread or no
 * notification exists.
 */
using UnityEngine;

public class MailNotificationBadge : NotificationBadge
{
    public override void SetBadge()
    {
        if (ShouldDisplayBadge())
        {
            BadgeSpriteObject.SetActive(true);
            // The null checks in ShouldDisplayBadge run first, so the handler and notification
            // exist here.
            BadgeCountLabel.text = GameNotificationHandler.instance.notification.messages.unread.ToString();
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
            && GameNotificationHandler.instance.notification.messages.unread > 0;
    }
}
