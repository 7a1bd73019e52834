using UnityEngine;

/// <summary>
/// Shows or hides the planes flying on the planisphere (the "EnablePlane" preference: 0 shows them).
/// </summary>
public class PlaneDisplay : MonoBehaviour
{
	public static bool activated = true;

	// Applies the current state to every plane of the map.
	public void EnablePlane()
	{
		if (FlightsInit.Flights == null)
			return;
		foreach (FlightHandler flight in FlightsInit.Flights)
		{
			if (flight != null)
				flight.planesEnabled = activated;
		}
	}
}
