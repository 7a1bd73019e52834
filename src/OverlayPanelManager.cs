/*
 * A sliding side panel with a dimming backdrop, or exitter, whose collider is enabled while the
 * panel is open. Start waits 0.2 seconds, takes the panel's current position as the open end of
 * the tween, and rewinds the tween to its hidden start. Open, Close and Toggle play the panel and
 * backdrop tweens and track _isOpened. Open is refused while OtherOverlay is open. SetDisplayType
 * chooses which SideOverlay is shown inside the panel, and CloseIfOpened closes that overlay
 * before sliding the panel shut.
 */
using System.Collections;
using HomePage.SideOverlay;
using UnityEngine;

public class OverlayPanelManager : MonoBehaviour
{
    #region Fields

    public OverlayPanelManager OtherOverlay;

    public TweenPosition PanelTweenPosition;
    public TweenAlpha TweenAlphaExitter;
    public BoxCollider ExitterCollider;

    private bool _isOpened = false;
    /// <summary>
    /// This flag is read only by Open, so changing it doesn't affect a panel that is already open.
    /// </summary>
    private bool _enableExitter = true;

    public bool IsOpened => _isOpened;
    [SerializeField] Header.SideOverlayHeaderHandler _headerHandler;
    #endregion

    #region Unity Lifecycle

    public SideOverlay[] SideOverlays;
    protected SideOverlay CurrentOverlay;

    protected virtual IEnumerator Start()
    {
        // The exitter collider stays off until the panel is first opened.
        ExitterCollider.enabled = false;
        yield return new WaitForSeconds(0.2f);
        // After every slide the collider's widget is marked as changed, so its bounds are
        // refreshed.
        PanelTweenPosition.AddOnFinished(RefreshColliderWidget);
        PanelTweenPosition.SetEndToCurrentValue();
        PanelTweenPosition.ResetToBeginning();
    }
    #endregion

    #region Public methods

    public void Open(bool withSound = true)
    {
        // Only one side panel can be open at a time; while the other one is open, this call does
        // nothing.
        if (!OtherOverlay.IsOpened)
        {
            ExitterCollider.enabled = _enableExitter;

            TweenAlphaExitter.PlayForward();

            PanelTweenPosition.PlayForward();

            // The open sound plays only when the panel goes from closed to open, not when Open is
            // called again on an open panel.
            if (!_isOpened && withSound)
            {
                AudioManager.Instance.PlayOneShot("event:/Feedbacks/slider_open");
            }

            FlightsInit.instance.LinesHandler.FadeOutLines();

            _isOpened = true;
        }
    }

    public void Close()
    {
        ExitterCollider.enabled = false;
        TweenAlphaExitter.PlayReverse();

        // Close doesn't check _isOpened; it always rewinds the tweens and plays the close sound.
        PanelTweenPosition.PlayReverse();

        _isOpened = false;

        AudioManager.Instance.PlayOneShot("event:/Feedbacks/slider_close");

        CrashlyticsCustomKeys.SetScreenKey("HomeScreen");
    }

    public void Toggle()
    {
        if (_isOpened)
        {
            Close();
        }
        else
        {
            // Open is called with its default, so toggling open always plays the sound.
            Open();
        }
    }

    public void ReturnButtonUsed()
    {
        CloseIfOpened();
    }

    void RefreshColliderWidget()
    {
        ExitterCollider.GetComponent<UIWidget>().MarkAsChanged();
    }

    public void SetDisplayType(SideOverlay overlay)
    {
        // The overlay that matches is shown and becomes CurrentOverlay, and every other one is
        // hidden. If none match, all are hidden and CurrentOverlay keeps its previous value.
        foreach (var item in SideOverlays)
        {
            if (overlay == item)
            {
                item.Display();
                CurrentOverlay = item;
            }
            else
            {
                item.Hide();
            }
        }
    }

    public void CloseIfOpened()
    {
        // The early return keeps a closed panel from playing the close sound again.
        if (!_isOpened)
        {
            return;
        }

        if (CurrentOverlay != null)
        {
            CurrentOverlay.Close();
        }

        // Since _isOpened is true here, Toggle goes to Close.
        Toggle();
    }

    public void EnableNavigationButtons(bool enable)
    {
        _enableExitter = enable;
        _headerHandler.EnableNavigationButtons(enable);
    }

    #endregion
}
