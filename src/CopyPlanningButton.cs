/// <summary>
/// Pressing this footer button raises the static OnGoingToCopyPlanningPopup event. The null check
/// skips the call when nothing is subscribed, because invoking a null event would throw.
/// </summary>
public class CopyPlanningButton : FooterSimpleButton
{
	public delegate void OnNeedToGoToCopyPlanningPopup();

	public static event OnNeedToGoToCopyPlanningPopup OnGoingToCopyPlanningPopup;

	protected override void ButtonPressed()
	{
		if (CopyPlanningButton.OnGoingToCopyPlanningPopup != null)
		{
			CopyPlanningButton.OnGoingToCopyPlanningPopup();
		}
	}
}
