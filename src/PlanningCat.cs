/// <summary>
/// Planning category panel: one button opens the daily flights popup, the other opens hub selection
/// for scheduling flights. Handlers are added once, and both buttons re-anchor on each position
/// change.
/// </summary>
public class PlanningCat : TransitionAMPopupCat
{
	public UIButton PlanningJourButton;
	public UIButton PlannifierVolsButton;

	public override void SetParams()
	{
		base.SetParams();

		if (PlanningJourButton.onClick.Count == 0)
			EventDelegate.Add(PlanningJourButton.onClick, () => PopupOpener.OpenDailyFlights(false, false));

		if (PlannifierVolsButton.onClick.Count == 0)
			EventDelegate.Add(PlannifierVolsButton.onClick, () => PopupOpener.OpenPlanningHubSelection(false, true));
	}

	protected override void OnPositionChanged(AMPopup.Position position)
	{
		base.OnPositionChanged(position);

		UpdateButtonAnchor(PlanningJourButton);
		UpdateButtonAnchor(PlannifierVolsButton);
	}
}
