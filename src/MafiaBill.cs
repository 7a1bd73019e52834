/*
 * Slides a sprite down into its resting spot while fading it in, and back up while fading out,
 * using DOTween. Start records the resting spot and hides the sprite above it. The displayed flag
 * makes repeat calls do nothing, and each call kills a still-playing sequence first.
 */
using DG.Tweening;
using UnityEngine;

public class MafiaBill : MonoBehaviour
{
    private Vector3 StartPosition;
    private Vector3 EndPosition;

    public UISprite sprite;

    private bool displayed;

    private Sequence seq;
    // Use this for initialization
    void Start()
    {
        EndPosition = transform.localPosition;
        StartPosition = EndPosition;
        // A resting local y of 100 gives a hidden y of 150.
        StartPosition = StartPosition + Vector3.up * 50;
        transform.localPosition = StartPosition;
        sprite.alpha = 0;
    }

    public void EnableBill(AnimationCurve curve, float duration = 0.5f)
    {
        if (!displayed)
        {
            if (seq != null && seq.IsPlaying())
                seq.Kill(false);

            seq = DOTween.Sequence();

            // The true argument snaps the position to whole values.
            seq.Append(transform.DOLocalMove(EndPosition, duration, true).SetEase(curve));
            // Join runs the fade alongside the move over the same duration.
            seq.Join(DOTween.To(() => { return sprite.alpha; }, x => { sprite.alpha = x; }, 1, duration).SetEase(curve));

            displayed = true;
        }
    }

    public void DisableBill(AnimationCurve curve, float duration = 0.5f)
    {
        if (displayed)
        {
            if (seq != null && seq.IsPlaying())
                seq.Kill(false);

            seq = DOTween.Sequence();

            seq.Append(transform.DOLocalMove(StartPosition, duration, true).SetEase(curve));
            seq.Join(DOTween.To(() => { return sprite.alpha; }, x => { sprite.alpha = x; }, 0, duration).SetEase(curve));

            displayed = false;
        }
    }

}
