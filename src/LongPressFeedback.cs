/*
 * Shows a close indicator during a long press. StartFeedback fades in a panel and legend, then
 * fills two sprites over about a second; StopFeedback plays a short reverse. Update moves the
 * indicator to the first touch once per start, lifted slightly above it. Only one sequence runs at
 * a time, because a playing one is killed before the next is built.
 */
using DG.Tweening;
using UnityEngine;

public class LongPressFeedback : MonoBehaviour
{
    public static LongPressFeedback instance;

    public UIPanel ClosePanel;
    public Transform CloseTransform;

    public UISprite BackgroundFiller;
    public UISprite CrossFiller;
    public UISprite LegendBackground;
    public UILabel LabelLegend;

    Sequence animSequence;

    Camera myCamera;
    bool updatePosition;

    void Start()
    {
        // If several instances exist, the one whose Start ran last is the one held here.
        instance = this;
        updatePosition = false;
        myCamera = GetComponentInParent<Camera>();
    }

    public void StartFeedback()
    {
        // Killing stops the tweens where they are, so the new sequence animates from the current
        // alpha and fill values.
        if (animSequence != null && animSequence.IsPlaying())
            animSequence.Kill();

        updatePosition = true;

        animSequence = DOTween.Sequence();
        animSequence.Append(DOTween.To(() => ClosePanel.alpha, x => ClosePanel.alpha = x, 1f, 0.1f));
        // Total run time is 0.1 s panel fade, 0.1 s legend slide and fade, then 1.1 s fill, about
        // 1.3 s.
        animSequence.Append(LegendBackground.transform.DOLocalMoveX(AMTools.IsHd ? -334 : -167, 0.1f));
        animSequence.Join(DOTween.To(() => LegendBackground.alpha, x => LegendBackground.alpha = x, 0.8f, 0.1f));
        animSequence.Join(DOTween.To(() => LabelLegend.alpha, x => LabelLegend.alpha = x, 1f, 0.1f));

        animSequence.Append(DOTween.To(() => BackgroundFiller.fillAmount, x => BackgroundFiller.fillAmount = x, 1f, 1.1f));
        animSequence.Join(DOTween.To(() => CrossFiller.fillAmount, x => CrossFiller.fillAmount = x, 1f, 1.1f));
    }

    public void StopFeedback()
    {
        if (animSequence != null && animSequence.IsPlaying())
            animSequence.Kill();

        animSequence = DOTween.Sequence();
        animSequence.Append(LegendBackground.transform.DOLocalMoveX(AMTools.IsHd ? -76 : -38, 0.1f));
        animSequence.Join(DOTween.To(() => LegendBackground.alpha, x => LegendBackground.alpha = x, 0.0f, 0.1f));
        animSequence.Join(DOTween.To(() => LabelLegend.alpha, x => LabelLegend.alpha = x, 0f, 0.1f));

        animSequence.Append(DOTween.To(() => ClosePanel.alpha, x => ClosePanel.alpha = x, 0f, 0.1f));
        animSequence.Append(DOTween.To(() => BackgroundFiller.fillAmount, x => BackgroundFiller.fillAmount = x, 0f, 0.1f));
        animSequence.Join(DOTween.To(() => CrossFiller.fillAmount, x => CrossFiller.fillAmount = x, 0.0f, 0.1f));
        animSequence.OnComplete(() =>
        {
            // Cleared only if the hide sequence finishes; a StartFeedback during it kills it and
            // sets the flag itself.
            updatePosition = false;
        });
    }

    void Update()
    {
        if (updatePosition && Input.touchCount > 0)
        {
            var pos1 = myCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
            var pos2 = CloseTransform.position;
            pos2.x = pos1.x;
            pos2.y = pos1.y;
            pos2.z = 0;
            CloseTransform.position = pos2;
            Vector3 offset = CloseTransform.localPosition;
            // Added in local space after the world snap, so the lift of 40 on HD or 20 otherwise
            // is measured in the parent's units.
            offset.y += AMTools.IsHd ? 40 : 20;
            CloseTransform.localPosition = offset;
            // Cleared after one move, so the indicator stays where the press began rather than
            // following the finger.
            updatePosition = false;
        }
    }
}
