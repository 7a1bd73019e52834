/*
 * Lists an aircraft's flights for one in-game day. InitWithParams reads the aircraft and day from
 * the hash, subscribes to the flights answer and requests the first page. The answer handler
 * unsubscribes, then either shows the server error and closes the popup, or rebuilds the grid and
 * the benefits total.
 */
using System.Collections;
using APIJSON.AIRCRAFTS;
using APIJSON.FLIGHT.FLIGHT_DETAIL_1_17;
using UnityEngine;

// "Vols Aircraft" (the aircraft details panel's flights button, hash "aircraft" = its AircraftProfile, "timestamp" = the
// in-game day): asks the server for the aircraft's flights (AM.API.Aircrafts.ShowFlight, first page) and lists them, one
// FlightOnAircraft row each, with their total benefits.
public class AircraftFlightsPopup : AMPopupStandard
{
    public UILabel aircraftName;
    public UILabel benefits;
    public UIGrid grid;
    public FlightOnAircraft flightPrefab;

    private AircraftProfile _aircraft;
    private int _timestamp;

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        // Both casts throw if the key is missing or holds another type; unboxing null into int
        // fails.
        _aircraft = (AircraftProfile)hash["aircraft"];
        _timestamp = (int)hash["timestamp"];
        aircraftName.text = _aircraft.name;

        // Subscribes before the request so the answer cannot arrive unheard.
        AM.API.Aircrafts.OnAircraftFlightsFinished += OnAircraftFlightsFinished;
        SetRetryAction(RequestFlights);
        RequestFlights();
    }

    private void RequestFlights()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Aircrafts.ShowFlight(_aircraft.id.ToString(), _timestamp.ToString(), 1);
    }

    private void OnAircraftFlightsFinished(Aircraft_ShowFlightsResult json)
    {
        // Unsubscribes first so one answer is handled once.
        AM.API.Aircrafts.OnAircraftFlightsFinished -= OnAircraftFlightsFinished;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        if (json.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(json);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        // Clears previous rows so a repeated request does not stack duplicates.
        NGUITools.DestroyChildren(grid.transform);
        ComplexFlightDetail_1_17[] flights = json.aircraftFlightsData.flights;
        for (int i = 0; i < flights.Length; i++)
        {
            GameObject row = NGUITools.AddChild(grid.gameObject, flightPrefab.gameObject);
            row.name = i.ToString();
            row.GetComponent<FlightOnAircraft>().InitFlight(flights[i], i);
        }
        grid.Reposition();
        benefits.text = AMTools.FormatNumberWithSpace(json.aircraftFlightsData.sumBenefits) + "$";
    }

    protected override void Clean()
    {
        base.Clean();
        // Also unsubscribes here for a popup closed before the answer came.
        AM.API.Aircrafts.OnAircraftFlightsFinished -= OnAircraftFlightsFinished;
    }
}
