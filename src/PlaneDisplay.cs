using UnityEngine;

/// <summary>
/// Shows or hides the planes flying on the planisphere, as the player chose (SettingsPlayerPrefs: the settings and the
/// home map's aircraft button write that choice; the older "EnablePlane" key that FlightsInit.Wait reads first is
/// written by nothing in this version).
/// </summary>
public class PlaneDisplay : MonoBehaviour
{
	public static bool activated = true;

	// Applies the player's choice to every plane of the map.
	public void EnablePlane()
	{
		activated = SettingsPlayerPrefs.EnablePlaneSettings;
		if (FlightsInit.Flights == null)
			return;
		foreach (FlightHandler flight in FlightsInit.Flights)
		{
			if (flight != null)
				flight.planesEnabled = activated;
		}
	}
}
