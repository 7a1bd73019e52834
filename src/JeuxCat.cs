/*
 * Games category panel with three buttons that open the cockpit slot game, the travelcard wheel
 * and the maintenance game intro. It also picks the header icon from the notification badge and
 * re-anchors the buttons on each position change.
 */
using I2.Loc;
using UnityEngine.Serialization;

public class JeuxCat : TransitionAMPopupCat
{
	public UIButton CockpitASousButton;
	public UIButton RoueTravelcardsButton;
	public UIButton JeuMaintenanceButton;

	[FormerlySerializedAs("GamesBadge")]
	public GamesNotificationBadge gamesNotificationBadge;

	public override void SetParams()
	{
		base.SetParams();

		if (CockpitASousButton.onClick.Count == 0)
			EventDelegate.Add(CockpitASousButton.onClick, () => PopupOpener.OpenSlotCockpit(false, false));

		if (RoueTravelcardsButton.onClick.Count == 0)
			EventDelegate.Add(RoueTravelcardsButton.onClick, () => PopupOpener.OpenTCWheel(false, false));

		if (JeuMaintenanceButton.onClick.Count == 0)
			EventDelegate.Add(JeuMaintenanceButton.onClick, () => PopupOpener.OpenBobIntro(false, false));

		// The open icon shows when the badge reports something to display, the closed one
		// otherwise. ApplyIcon then pushes the choice to the header.
		HeaderMenuInfo.HeaderIconSpriteName = gamesNotificationBadge.ShouldDisplayBadge()
			? "Picto_Games_open"
			: "Picto_Games_closed";
		HeaderMenuInfo.ApplyIcon();
	}

	protected override void OnPositionChanged(AMPopup.Position position)
	{
		base.OnPositionChanged(position);

		UpdateButtonAnchor(CockpitASousButton);
		UpdateButtonAnchor(RoueTravelcardsButton);
		UpdateButtonAnchor(JeuMaintenanceButton);
	}
}
