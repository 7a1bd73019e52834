/*
 * Rebroadcasts each press of this switch button as a static event carrying the switch's state
 * after the base press handling runs.
 */
using static AM; // AM is the API root class
using APIJSON.FLIGHT;
using UnityEngine;

public class FooterSwitchGroupFlightCashAccountButton : FooterSwitchButton
{
	public delegate void OnGroupFlightChangedHandler(bool state);
	public static event OnGroupFlightChangedHandler OnGroupFlightChanged;

	private void GroupFlightChanged(bool state)
	{
		if (OnGroupFlightChanged != null)
		{
			OnGroupFlightChanged(state);
		}
	}

	protected override void ButtonPressed()
	{
		base.ButtonPressed();
		GroupFlightChanged(state);
	}
}
