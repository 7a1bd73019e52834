/*
 * Micro popup with two action buttons. SetAction1 and SetAction2 add click handlers to them, and
 * closing removes those handlers.
 */
using UnityEngine;

public class TwoChoicesMicroPopup : MicroPopup
{
    [Header("Two Choices Micro Popup")]
    public UIButton Action1Button;
    public UIButton Action2Button;

    public void SetAction1(EventDelegate.Callback callback)
    {
        EventDelegate.Add(Action1Button.onClick, callback);
    }

    public void SetAction2(EventDelegate.Callback callback)
    {
        EventDelegate.Add(Action2Button.onClick, callback);
    }

    /// <summary>
    /// Closes but leaves both buttons' handlers attached, so they still fire if the popup is opened
    /// again.
    /// </summary>
    public void CloseWithoutClear()
    {
        base.Close();
    }

    /// <summary>
    /// Clearing after base.Close means handlers added during close callbacks are removed as well.
    /// </summary>
    public override void Close()
    {
        base.Close();
        
        Action1Button.onClick.Clear();
        Action2Button.onClick.Clear();
    }

    public override void CloseWithoutAnimation()
    {
        base.CloseWithoutAnimation();
        
        Action1Button.onClick.Clear();
        Action2Button.onClick.Clear();
    }
}
