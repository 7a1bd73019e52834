/*
 * Shows one scheduled flight of a line's typical day as a list row. Initialize fills the aircraft,
 * departure time, revenue and doubled capacity labels from a ComplexFlightDetail. The owning popup
 * then calls UpdateRemainingDemand with the demand left after this flight. Both navigation methods
 * do nothing until Initialize has run. The planning one asks the server for the aircraft's
 * planning, subscribing to the completion and bad-connection events only for that request. On
 * success it builds the line agendas and a simple aircraft profile, then opens the weekly planning
 * popup with the selected line preselected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.BFA_AIRCRAFT;
using APIJSON.BFA_HUBS;
using APIJSON.PLANNING;
using APIJSON.FLIGHT.FlightDetail;
using I2.Loc;
using UnityEngine;

public class LineTypicalDayFlightElement : MonoBehaviour
{
    [Header("Flight content links")]
    [SerializeField]
    private GameObject[] _cargoObjects;
    [SerializeField]
    private UITable[] _uiTables;
    [SerializeField]
    private UILabel _aircraftLabel;
    [SerializeField]
    private UILabel _departureLabel;
    [SerializeField]
    private UILabel _revenueCA;

    [Header("Seats and Pax")]
    [SerializeField]
    private UILabel _ecoRemaining;
    [SerializeField]
    private UILabel _busRemaining;
    [SerializeField]
    private UILabel _firstRemaining;
    [SerializeField]
    private UILabel _cargoRemaining;
    [SerializeField]
    private UILabel _ecoCarried;
    [SerializeField]
    private UILabel _busCarried;
    [SerializeField]
    private UILabel _firstCarried;
    [SerializeField]
    private UILabel _cargoCarried;

    /// <summary>
    /// Set by Initialize; the aircraft id is later reused by both navigation methods and by the
    /// planning request.
    /// </summary>
    private ComplexFlightDetail _myFlightDetail;
    private APIJSON.FLIGHT.FlightDetail.Aircraft _myAircraft;
    private Hub _myHub;

    /// <summary>
    /// Guards the navigation methods against clicks that arrive before Initialize has filled the
    /// fields above.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Line id passed to Initialize; it is matched against the returned planning lines to choose
    /// which line the planning popup starts on.
    /// </summary>
    private int _selectedLineId;

    public void Initialize(ComplexFlightDetail flightDetail, Hub hub, int lineID)
    {
        _myFlightDetail = flightDetail;
        _myAircraft = _myFlightDetail.aircraft;
        _myHub = hub;
        _selectedLineId = lineID;

        _aircraftLabel.text = _myAircraft.model.name + "\n" + _myAircraft.name;
        // English uses a pattern with an AM/PM designator, and every other language gets plain
        // hours and minutes.
        _departureLabel.text = AMTools.GetDateTime(_myFlightDetail.takeOffTime.date).ToString(LocalizationManager
            .CurrentLanguage == "English" ? "HH:mm tt" : "HH:mm");
        // The amount is wrapped in one NGUI color tag when strictly positive and in another when
        // zero or negative; [-] closes the tag.
        _revenueCA.text = _myFlightDetail.financialDetails.turnover.ca > 0
            ? "[66ff00]" + AMTools.AddCurrencyAndFormat(_myFlightDetail.financialDetails.turnover.ca) + "[-]"
            : "[fe070f]" + AMTools.AddCurrencyAndFormat(_myFlightDetail.financialDetails.turnover.ca) + "[-]";

        // Carried values are twice each cabin's seat count and twice the payload, so 180 eco seats
        // shows 360.
        _ecoCarried.text = (_myAircraft.seats.eco * 2).ToString();
        _busCarried.text = (_myAircraft.seats.business * 2).ToString();
        _firstCarried.text = (_myAircraft.seats.first * 2).ToString();
        _cargoCarried.text = (_myAircraft.payload * 2).ToString();

        // Cargo widgets are hidden for airlines without cargo, and the tables are repositioned
        // afterwards so their layout follows the visibility change.
        for (int i = 0; i < _cargoObjects.Length; i++)
        {
            _cargoObjects[i].SetActive(AirlineInfo.HasCargo);
        }

        foreach (UITable tab in _uiTables)
        {
            tab.Reposition();
        }

        _initialized = true;
    }

    /// <summary>
    /// Values can be negative when capacity exceeds demand and are only formatted. The cargo label
    /// gets a T suffix whose color depends on whether the remaining value is above zero.
    /// </summary>
    public void UpdateRemainingDemand(int ecoRemaining, int businessRemaining, int firstRemaining, int cargoRemaining)
    {
        _ecoRemaining.text = AMTools.FormatNumberWithSeparator(ecoRemaining);
        _busRemaining.text = AMTools.FormatNumberWithSeparator(businessRemaining);
        _firstRemaining.text = AMTools.FormatNumberWithSeparator(firstRemaining);
        _cargoRemaining.text = AMTools.FormatNumberWithSeparator(cargoRemaining) +
                               (cargoRemaining > 0 ? "[66ff00]T[-]" : "[fe070f]T[-]");
    }

    public void GoToAircraftDetails()
    {
        if (_initialized)
        {
            Hashtable data = new Hashtable();
            data.Add("id", _myAircraft.id);
            PopupOpener.HashOpenAircraftDetails(data);
        }
    }

    public void GoToPlanning()
    {
        if (_initialized)
        {
            RequestPlanning();
        }
    }

    /// <summary>
    /// The loader starts and both handlers are subscribed before sending, so the response or a
    /// connection failure ends the cycle. Each handler removes both subscriptions, so a later
    /// request does not add duplicates.
    /// </summary>
    private void RequestPlanning()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
        AM.API.Planning.OnAircraftPlanningFinished += HandleAircraftPlanningRequestFinished;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        AM.API.Planning.RequestAircraftPlanning(_myAircraft.id.ToString());
    }

    private void HandleAircraftPlanningRequestFinished(AircraftPlanning json)
    {
        AM.API.Planning.OnAircraftPlanningFinished -= HandleAircraftPlanningRequestFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        // A zero status is a refusal from the server; dismissing the error popup also closes this
        // popup.
        if (json.status == 0)
        {
            ErrorPopup.DisplayErrorWithContent(json.message);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        LineAircraftPlanning[] plannings = json.aircraft.plannings;

        LineInfoAgenda selectedLine = null;
        PlanningLine[] lines = json.lines;
        List<LineInfoAgenda> allLines = new List<LineInfoAgenda>();

        // Every planning line becomes an agenda. The one whose id equals the line given to
        // Initialize is kept as the selection, which stays null if nothing matches.
        for (int i = 0; i < lines.Length; i++)
        {
            LineInfoAgenda addedLine = new LineInfoAgenda(lines[i]);
            allLines.Add(addedLine);

            if (addedLine.id == _selectedLineId)
            {
                selectedLine = addedLine;
            }
        }

        // The hub goes into the profile through a weak reference. The model is looked up by name
        // in the loaded model list to get its id, and if no model has that name no popup opens.
        WeakReference weakHubReference = new WeakReference(_myHub);
        var model = LoadingHandler.Models.modelList.FirstOrDefault(candidate => candidate.name == _myAircraft.model.name);

        if (model != null)
        {
            SimpleAircraftProfile simpleProfile
                = new SimpleAircraftProfile(_myAircraft.id, _myAircraft.name, _myAircraft.seats.eco,
                _myAircraft.seats.business, _myAircraft.seats.first, _myAircraft.payload, weakHubReference, model.id);

            Hashtable data = new Hashtable();
            data.Add("aircraft", simpleProfile);
            data.Add("lines", allLines);
            data.Add("planning", new Planning(plannings, allLines, selectedLine));
            PopupOpener.HashOpenPlanningWeeklyFlights(data);
        }
    }

    /// <summary>
    /// Both subscriptions are dropped before the connection error appears; its retry runs
    /// RequestPlanning again, which subscribes them anew.
    /// </summary>
    private void HandleOnBadConnection()
    {
        AM.API.Planning.OnAircraftPlanningFinished -= HandleAircraftPlanningRequestFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        ErrorPopup.DisplayConnectionError(RequestPlanning);
    }
}
