/*
 * Describes how a popup moves between three positions: backward, middle and forward. The base
 * class routes each move into or out of the middle to four protected steps, leaves the direct
 * backward-forward jumps and the durations to subclasses, and raises OnPositionChanged when a
 * subclass reports an arrival.
 */
using UnityEngine;

public interface I_PopupAnimation
{
    public abstract void InitAnimationSystem(GameObject popup);
    public abstract float GetForwardTweenDuration();
    public abstract float GetBackwardTweenDuration();
    
    public abstract void FromBackwardToForward();
    public abstract void FromBackwardToMidle();

    public abstract void FromForwardToBackward();
    public abstract void FromForwardToMidle();

    public abstract void FromMidleToForward();
    public abstract void FromMidleToBackward();
}


public abstract class PopupAnimation:I_PopupAnimation
{
    public delegate void OnPositionChangedHandler(AMPopup.Position position);
    public event OnPositionChangedHandler OnPositionChanged;

    protected AMPopup _context;

    public abstract void InitAnimationSystem(GameObject popup);

    public abstract float GetForwardTweenDuration();

    public abstract float GetBackwardTweenDuration();

    public abstract void FromBackwardToForward();
    
    public virtual void FromBackwardToMidle()
    {
        FromBackward();
    }

    public abstract void FromForwardToBackward();
    
    public virtual void FromForwardToMidle()
    {
        FromForward();
    }

    public virtual void FromMidleToBackward()
    {
        GoBackward();
    }

    public virtual void FromMidleToForward()
    {
        GoForward();
    }

    protected abstract void GoForward();
    protected abstract void GoBackward();

    protected abstract void FromForward();
    protected abstract void FromBackward();

    protected void ChangedPosition(AMPopup.Position position)
    {
        // Does nothing when no handler is subscribed.
        OnPositionChanged?.Invoke(position);
    }

    /// <summary>
    /// The AMPopup is fetched first so _context is set; InitAnimationSystem is a virtual call made
    /// before the subclass constructor body runs, so overrides must not depend on anything that
    /// body assigns.
    /// </summary>
    protected PopupAnimation(GameObject popup)
    {
        SetAMPopup(popup.GetComponent<AMPopup>());
        InitAnimationSystem(popup);
    }

    public void SetAMPopup(AMPopup popup)
    {
        _context = popup;
    }

}
