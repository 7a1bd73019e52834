/*
 * Slides a popup's root panel along x between offscreen points at plus and minus 4096 and the
 * centre, over 0.3 s with an in-out sine ease. Direct backward-forward changes jump with no tween
 * and update neither PopupPosition nor the event. Arriving at the middle makes the popup current
 * in API_AM_Info; leaving forward clears it at once.
 */
using DG.Tweening;
using UnityEngine;

public class PopupAnimationSliding : PopupAnimation
{
    private readonly Vector3 _forwardPosition = new Vector3(4096, 0, 0);
    private readonly Vector3 _middlePosition = new Vector3(0, 0, 0);
    private readonly Vector3 _backwardPosition = new Vector3(-4096, 0, 0);
    /// <summary>
    /// Shared by both directions, so both duration getters return 0.3.
    /// </summary>
    private const float TweenDuration = 0.3f;

    public PopupAnimationSliding(GameObject popup) : base(popup)
    {
        
    }

    public override float GetBackwardTweenDuration()
    {
        return TweenDuration;
    }

    public override float GetForwardTweenDuration()
    {
        return TweenDuration;
    }

    /// <summary>
    /// Nothing to prepare, because each move creates its own tween.
    /// </summary>
    public override void InitAnimationSystem(GameObject popup)
    {
    }

    public override void FromBackwardToForward()
    {
        _context.RootPanel.transform.localPosition = _forwardPosition;
    }

    public override void FromForwardToBackward()
    {
        _context.RootPanel.transform.localPosition = _backwardPosition;
    }

    protected override void GoForward()
    {
        // Cleared when the slide starts, not when it ends; GoBackward leaves the current popup in
        // place.
        API_AM_Info._currentPopup = null;
        _context.RootPanel.transform.DOLocalMove(_forwardPosition, TweenDuration).OnComplete(
            () =>
            {
                // Position and event change only on completion, so during the 0.3 s slide
                // PopupPosition still holds the previous value.
                _context.PopupPosition = AMPopup.Position.Forward;
                ChangedPosition(_context.PopupPosition);
            }).SetEase(Ease.InOutSine);
    }

    protected override void GoBackward()
    {
        _context.RootPanel.transform.DOLocalMove(_backwardPosition, TweenDuration).OnComplete(
            () =>
            {
                _context.PopupPosition = AMPopup.Position.Backward;
                ChangedPosition(_context.PopupPosition);
            }).SetEase(Ease.InOutSine);
    }

    protected override void FromForward()
    {
        _context.RootPanel.transform.DOLocalMove(_middlePosition, TweenDuration).OnComplete(
            () =>
            {
                // The popup becomes current only once it is fully centred.
                API_AM_Info._currentPopup = _context;
                _context.PopupPosition = AMPopup.Position.Middle;
                ChangedPosition(_context.PopupPosition);
            }).SetEase(Ease.InOutSine);
    }

    protected override void FromBackward()
    {
        _context.RootPanel.transform.DOLocalMove(_middlePosition, TweenDuration).OnComplete(
            () =>
            {
                API_AM_Info._currentPopup = _context;
                _context.PopupPosition = AMPopup.Position.Middle;
                ChangedPosition(_context.PopupPosition);
            }).SetEase(Ease.InOutSine);
    }
}
