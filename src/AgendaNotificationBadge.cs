/*
 * Shows the agenda badge with the number of remaining objectives and, while any remain, replays a
 * rotation tween every four seconds through a coroutine that restarts itself. The tween's finish
 * callback rewinds it, so each replay starts from the beginning.
 */
using UnityEngine;
using System.Collections;

public class AgendaNotificationBadge : NotificationBadge
{
    public TweenRotation AgendaSpriteRotation;
    private IEnumerator WiggleCoroutine;

    public override void SetBadge()
    {
        if (ShouldDisplayBadge())
        {
            BadgeSpriteObject.SetActive(true);
            BadgeCountLabel.text = ObjectiveManager.RemainingObjectivesCount.ToString();
            // Stopping first means a repeated SetBadge call while the badge is already shown still
            // leaves only one wiggle loop running.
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
        return (ObjectiveManager.RemainingObjectivesCount > 0);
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
        StartCoroutine(WiggleCoroutine);
    }

    private void SetWiggleFinishCallback()
    {
        // Clearing before adding keeps repeated SetBadge calls from stacking duplicate reset
        // callbacks.
        AgendaSpriteRotation.onFinished.Clear();
        EventDelegate.Add(AgendaSpriteRotation.onFinished, ResetRotation);
    }

    private void ResetRotation()
    {
        AgendaSpriteRotation.ResetToBeginning();
    }

    private IEnumerator Wiggle()
    {
        AgendaSpriteRotation.PlayForward();

        yield return new WaitForSeconds(4f);

        StartWiggle();
    }
}
