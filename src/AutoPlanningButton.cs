/// <summary>
/// Pressing this footer button raises the static OnPopupDisplay event, and does nothing when no
/// handler is subscribed.
/// </summary>
public class AutoPlanningButton : FooterSimpleButton
{
    public delegate void OnNeedToDisplayAutoPlanningPopup();

    public static event OnNeedToDisplayAutoPlanningPopup OnPopupDisplay;

    protected override void ButtonPressed()
    {
        OnPopupDisplay?.Invoke();
    }
}
