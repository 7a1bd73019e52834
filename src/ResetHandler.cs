/*
 * Registers itself as the static instance in Start, then hides; Open scales it in with a
 * TweenScale, and Close plays the tween backwards and deactivates the object only when the tween
 * finishes.
 */
using UnityEngine;

public class ResetHandler : MonoBehaviour
{
    public static ResetHandler instance;
    /// <summary>
    /// Popup
    /// </summary>
    public TweenScale PopupTweenScale;

    void Start()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Popup
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);

        // Removes the handler that Close adds, so finishing the forward tween does not hide the
        // popup straight away.
        PopupTweenScale.onFinished.Clear();
        PopupTweenScale.PlayForward();
    }

    public void Close()
    {
        EventDelegate.Add(PopupTweenScale.onFinished, DisablePopup);

        PopupTweenScale.PlayReverse();
    }

    private void DisablePopup()
    {
        gameObject.SetActive(false);
    }
}
