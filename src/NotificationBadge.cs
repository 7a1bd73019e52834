/*
 * Base badge that registers with BadgesManager on Start and sets its state once; subclasses decide
 * its visibility and content.
 */
using UnityEngine;

public abstract class NotificationBadge : MonoBehaviour, I_Badgeable
{
    public GameObject BadgeSpriteObject;
    public UILabel BadgeCountLabel;

    private void Start()
    {
        BadgesManager.AddBadge(this);
        SetBadge();
    }

    public abstract void SetBadge();

    public virtual bool ShouldDisplayBadge()
    {
        return false;
    }
}
