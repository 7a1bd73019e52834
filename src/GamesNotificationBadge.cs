/*
 * Combines other badges: when any related badge would display, it shows an exclamation and
 * switches the luggage icon to its open sprite, and otherwise to the closed sprite.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;

public class GamesNotificationBadge : NotificationBadge
{
    public UISprite LuggageSprite;

    public const string openedLuggage = "Picto_Games_open";
    public const string closedLuggage = "Picto_Games_closed";

    /// <summary>
    /// FormerlySerializedAs keeps the values that were saved under the old field name
    /// RelatedBadges.
    /// </summary>
    [FormerlySerializedAs("RelatedBadges")]
    public NotificationBadge[] relatedNotificationBadges;


    public void SetLuggageSprite(bool hasEvent)
    {
        LuggageSprite.spriteName = hasEvent ? openedLuggage : closedLuggage;
        // MarkAsChanged makes the UI rebuild the sprite after its name changes.
        LuggageSprite.MarkAsChanged();
    }

    public override bool ShouldDisplayBadge()
    {
        return relatedNotificationBadges.Any(badge => badge.ShouldDisplayBadge());
    }

    public override void SetBadge()
    {
        if (ShouldDisplayBadge())
        {
            BadgeSpriteObject.SetActive(true);
            BadgeCountLabel.text = "!";
            SetLuggageSprite(true);
        }
        else
        {
            BadgeSpriteObject.SetActive(false);
            SetLuggageSprite(false);
        }
    }
}
