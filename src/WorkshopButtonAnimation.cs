/*
 * Loops a slide-and-fade on one widget. Each run resets alpha to 1 and the widget to its start
 * position, then moves it along X to endPosition while fading it to 0. Both changes last
 * AnimDuration seconds with the shared Curve, and the loop restarts on completion. Start caches
 * the start position and doubles both positions on HD.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class WorkshopButtonAnimation : MonoBehaviour
{
    public UIWidget widget;

    private Vector3 startPosition;

    public Vector3 endPosition;

    private Transform tWidget;

    public AnimationCurve Curve;

    public int AnimDuration = 3;

    private void Start()
    {
        tWidget = widget.transform;
        startPosition = tWidget.localPosition;
        if (AMTools.isHD)
        {
            startPosition *= 2f;
            endPosition *= 2f;
        }
        StartAnimation();
    }

    private void StartAnimation()
    {
        widget.alpha = 1f;
        tWidget.localPosition = startPosition;
        Sequence val = DOTween.Sequence();
        val.Append(tWidget.DOLocalMoveX(endPosition.x, (float)AnimDuration, false).SetEase<Tweener>(Curve));
        val.Join(DOTween.To(()=>widget.alpha, delegate(float x)
        {
            widget.alpha = x;
        }, 0f, (float)AnimDuration).SetEase<TweenerCore<float, float, FloatOptions>>(Curve));
        val.OnComplete<Sequence>(new TweenCallback(StartAnimation));
    }

    /// <summary>
    /// Outside play mode, refreshes startPosition from the widget's current position. A missing
    /// cached transform is filled in first, and the check then runs once more.
    /// </summary>
    private void OnValidate()
    {
        if (!Application.isPlaying && tWidget != null)
        {
            startPosition = tWidget.localPosition;
        }
        else if (tWidget == null)
        {
            tWidget = widget.transform;
            OnValidate();
        }
    }
}
