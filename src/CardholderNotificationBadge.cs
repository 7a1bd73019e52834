/*
 * Shows an exclamation badge while a free card holder is available, and then replays a rotation
 * tween every four seconds through a coroutine that restarts itself. The tween is rewound each
 * time it finishes.
 */
using UnityEngine;
using System.Collections;

public class CardholderNotificationBadge : NotificationBadge
{
    [SerializeField] private TweenRotation _tweener;
    private IEnumerator WiggleCoroutine;

    public override void SetBadge()
    {
        if (ShouldDisplayBadge())
        {
            BadgeSpriteObject.SetActive(true);
            BadgeCountLabel.text = "!";
            // The running loop is stopped before a new one starts, so repeated SetBadge calls
            // leave only one wiggle loop.
            StopWiggle();
            SetWiggleFinishCallback();
            StartWiggle();
        }
        else
        {
            BadgeSpriteObject.SetActive(false);
            StopWiggle();
        }
    }

    public override bool ShouldDisplayBadge()
    {
        return GameNotificationHandler.instance != null
            && GameNotificationHandler.instance.notification != null
            && GameNotificationHandler.instance.notification.cardHolder.hasOneFree;
    }

    private void StopWiggle()
    {
        if (WiggleCoroutine == null)
        {
            return;
        }
        StopCoroutine(WiggleCoroutine);
        WiggleCoroutine = null;
    }

    private void StartWiggle()
    {
        WiggleCoroutine = Wiggle();

        // StartCoroutine cannot run on an inactive object, so in that case the enumerator is only
        // stored, and no loop runs until SetBadge is called again.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(WiggleCoroutine);
        }
    }

    private void SetWiggleFinishCallback()
    {
        _tweener.onFinished.Clear();
        EventDelegate.Add(_tweener.onFinished, ResetRotation);
    }

    private void ResetRotation()
    {
        _tweener.ResetToBeginning();
    }

    private IEnumerator Wiggle()
    {
        _tweener.PlayForward();

        yield return new WaitForSeconds(4f);

        StartWiggle();
    }
}
