// Members of the newer planisphere that its callers use: the routes' handler, a flight by aircraft, the refreshes.
public partial class FlightsInit
{
	public LinesHandler LinesHandler;

	// The plane on the map flown by that aircraft, if it is on the map.
	public FlightHandler GetFlightHandler(int aircraftId)
	{
		if (Flights == null)
			return null;
		string id = aircraftId.ToString();
		foreach (FlightHandler flight in Flights)
		{
			if (flight != null && flight.flight != null && flight.flight.aircraftId == id)
				return flight;
		}
		return null;
	}

	// No plane stays selected (after an aircraft's panel is closed): each takes back its running colour.
	public static void ResetAllFlights()
	{
		if (Flights == null)
			return;
		foreach (FlightHandler flight in Flights)
		{
			if (flight == null)
				continue;
			flight.selected = false;
			flight.currentColor = flight.run ? UnityEngine.Color.white : API_AM_Info._inactivePlane;
		}
	}

	// The flights changed (a line or hub was bought): ask the server for them once more.
	public static void UpdateFlightsOnce()
	{
		if (instance == null || instance.lines == null)
			return;
		AM.API.Flights.OnFlightsRequestFinished -= instance.OnFlightsRequestFinished;
		AM.API.Flights.OnFlightsRequestFinished -= instance.OnRefreshFlights;
		AM.API.Flights.OnFlightsRequestFinished += instance.OnRefreshFlights;
		AM.API.Flights.RequestFlights();
	}
}
