/*
 * Switch button that raises OnOwnTypeAvailableAircraftChanged with the state held before the
 * press, then lets the base toggle it and refresh the icon and label.
 */
using APIJSON;

public class FooterSwitchOwnTypeAircraftButton : FooterSwitchButton
{
	public delegate void OnOwnTypeAircraftChangedHandler(bool state);
	public static event OnOwnTypeAircraftChangedHandler OnOwnTypeAvailableAircraftChanged;

	private void OwnTypeAvailableAircraftChanged(bool state)
	{
		if (OnOwnTypeAvailableAircraftChanged != null)
		{
			OnOwnTypeAvailableAircraftChanged(state);
		}
	}

	protected override void ButtonPressed()
	{
		OwnTypeAvailableAircraftChanged(state);
		base.ButtonPressed();
	}
}
