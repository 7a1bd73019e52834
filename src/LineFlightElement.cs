/*
 * Fills one row that describes a flight on a line: aircraft names, departure and arrival times,
 * passenger and cargo counts, revenue and result. Flights still in the future get a different
 * background and extra previsional panels. Init must run first; it resolves the aircraft's model
 * from the loaded model list and builds the profile that GoToPlanification needs, while
 * InitDemandLeft fills the remaining demand separately. GoToPlanification requests the aircraft's
 * planning, and its one-shot handler opens the weekly planning popup with the line that matches
 * the stored line id preselected.
 */
using System;
using APIJSON.BFA_AIRCRAFT;
using APIJSON.BFA_HUBS;
using APIJSON.BFA_MODEL;
using APIJSON.FLIGHT.FlightDetail;
using APIJSON.PLANNING;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = System.Object;
using TimeSpan = System.TimeSpan;

public class LineFlightElement : MonoBehaviour
{
    #region Private Serialized Field

    [SerializeField] private UILabel _modelName;
    [SerializeField] private UILabel _aircraftName;

    [SerializeField] private UILabel _departure;
    [SerializeField] private UILabel _arrival;
    
    [SerializeField] private UILabel _seatsConfigLabel;
    [SerializeField] private UILabel _seatsConfigCargoLabel;

    [SerializeField] private UILabel _ecoRemaining;
    [SerializeField] private UILabel _ecoCarried;

    [SerializeField] private UILabel _busRemaining;
    [SerializeField] private UILabel _busCarried;

    [SerializeField] private UILabel _firstRemaining;
    [SerializeField] private UILabel _firstCarried;

    [SerializeField] private UILabel _cargoRemaining;
    [SerializeField] private UILabel _cargoCarried;

    [SerializeField] private UILabel _revenue;
    [SerializeField] private UILabel _revenueCA;
    
    
    
    [Header("Object links")]
    [SerializeField] private GameObject _paxCarriedObject;
    [SerializeField] private GameObject _seatsConfigObject;
    [SerializeField] private GameObject _demandObject;
    [SerializeField] private GameObject[] _cargoObjects;
    [SerializeField] private GameObject _previsionalCAObject;
    [SerializeField] private GameObject _previsionalResultsObject;
    [SerializeField] private UITable _seatsUiTable;
    [SerializeField] private UITable _uiTableCA;
    [SerializeField] private UITable _uiTableResults;

    [Header("Background Style")]
    [SerializeField] private UISpriteStyleApplier _backgroundStyleApplier;
    [SerializeField] private UISpriteStyleData _aircraftInFutureStyle;
    [SerializeField] private UISpriteStyleData _aircraftInPastStyle;

    private Aircraft _aircraft;
    /// <summary>
    /// Built only when a loaded model matches the aircraft's model name; otherwise it stays null,
    /// and GoToPlanification then does nothing.
    /// </summary>
    private SimpleAircraftProfile _selectedAircraft;
    private string _hubIata;
    private int _selectedLineId;
    /// <summary>
    /// Set at the end of Init; GoToAircraftDetails does nothing until then.
    /// </summary>
    private bool _initialized;
    private ComplexFlightDetail _flightDetail;

    #endregion
    
    #region Init

    public void Init(ComplexFlightDetail complexFlightDetail, string hubIata, int lineID)
    {
        _flightDetail = complexFlightDetail;
        _hubIata = hubIata;
        _selectedLineId = lineID;

        _aircraft = _flightDetail.aircraft;

        // The hub is looked up by IATA among the loaded hubs and wrapped in a WeakReference, which
        // does not keep it alive; the target is null when no hub matches.
        var hubReference = new WeakReference(LoadingHandler.Hubs.hubList.FirstOrDefault(hub => hub.airport.iata == _hubIata));
        // The model is matched by name; its id is what the profile stores.
        var model = LoadingHandler.Models.modelList.FirstOrDefault(m => m.name == _aircraft.model.name);

        int ecoCarried, buCarried, firstClassSeats, aircraftPayload;
        if (model != null)
        {
            var modelID = model.id;
            _selectedAircraft = new SimpleAircraftProfile(_aircraft.id, _aircraft.name, _aircraft.seats.eco, _aircraft.seats.business,
                                                          _aircraft.seats.first, _aircraft.payload, hubReference, modelID);
        }
        
        _modelName.text    = _aircraft.model.name;
        _aircraftName.text = _aircraft.name;
        
        // English appends an AM/PM marker to the 24-hour HH:mm, giving e.g. 14:05 PM; other
        // languages show only HH:mm.
        _departure.text = AMTools.GetDateTime(_flightDetail.takeOffTime.date).ToString(I2.Loc.LocalizationManager.CurrentLanguage == "English" ? "HH:mm tt" : "HH:mm");
        _arrival.text   = AMTools.GetDateTime(_flightDetail.endTime.date).ToString(I2.Loc.LocalizationManager.CurrentLanguage == "English" ? "HH:mm tt" : "HH:mm");

        // Future flights show doubled seat counts (eco 150 shows 300); past flights show the
        // carried figures from the financial details.
        _ecoCarried.text   = _flightDetail.isInFuture ? AMTools.FormatNumberWithSeparator(_aircraft.seats.eco * 2) :
                             AMTools.FormatNumberWithSeparator(_flightDetail.financialDetails.turnover.carriedCa.carried.eco);
        _busCarried.text   = _flightDetail.isInFuture ? AMTools.FormatNumberWithSeparator(_aircraft.seats.business * 2) : 
                             AMTools.FormatNumberWithSeparator(_flightDetail.financialDetails.turnover.carriedCa.carried.bus);
        _firstCarried.text = _flightDetail.isInFuture ? AMTools.FormatNumberWithSeparator(_aircraft.seats.first * 2) :
                             AMTools.FormatNumberWithSeparator(_flightDetail.financialDetails.turnover.carriedCa.carried.first);
        _cargoCarried.text = _flightDetail.isInFuture ? AMTools.FormatNumberWithSeparator(_aircraft.payload * 2) + "T" : 
                             AMTools.FormatNumberWithSeparator(_flightDetail.financialDetails.turnover.carriedCa.carried.payload) + "T";
        
        // These doubled values feed the configuration labels for every flight, past or future.
        ecoCarried = _aircraft.seats.eco * 2;
        buCarried = _aircraft.seats.business * 2;
        firstClassSeats = _aircraft.seats.first * 2;
        aircraftPayload = _aircraft.payload * 2;
        
        // Example: eco 150, business 20 and first 10 double to 300, 40 and 20, shown as 360
        // (300,40,20).
        _seatsConfigLabel.text      = AMTools.FormatNumberWithSeparator(ecoCarried + buCarried + firstClassSeats) + " (" +
                                       AMTools.FormatNumberWithSeparator(ecoCarried) + "," + AMTools.FormatNumberWithSeparator(buCarried) + "," +
                                       AMTools.FormatNumberWithSeparator(firstClassSeats) + ")";
        _seatsConfigCargoLabel.text = string.Format("{0}T", aircraftPayload);

        // Cargo widgets follow the airline's cargo flag, independent of this flight.
        for (var i = 0; i < _cargoObjects.Length; i++)
            _cargoObjects[i].SetActive(AirlineInfo.HasCargo);

        _revenueCA.text = AMTools.AddCurrencyAndFormat(_flightDetail.financialDetails.turnover.ca, ":dollars:");
        // Benefits above zero get the first color tag; zero or negative benefits take the second.
        _revenue.text   = _flightDetail.financialDetails.benefits > 0
                              ? "[66ff00]" + AMTools.AddCurrencyAndFormat(_flightDetail.financialDetails.benefits, ":dollars:") + "[-]"
                              : "[fe070f]" + AMTools.AddCurrencyAndFormat(_flightDetail.financialDetails.benefits, ":dollars:") + "[-]";

        _initialized = true;

        // Called after all labels are set, so the tables reposition around the final content.
        SetDisplayType();
    }
    
    private void SetDisplayType()
    {
        // Future flights switch the previsional panels on; the three tables are repositioned after
        // the visibility changes.
        _backgroundStyleApplier.SetStyle(_flightDetail.isInFuture ? _aircraftInFutureStyle : _aircraftInPastStyle);
        
        _previsionalCAObject.SetActive(_flightDetail.isInFuture);
        _previsionalResultsObject.SetActive(_flightDetail.isInFuture);
        
        _uiTableCA.Reposition();
        _uiTableResults.Reposition();
        _seatsUiTable.Reposition();
    }

    public void InitDemandLeft(int ecoRemaining, int businessRemaining, int firstRemaining, int cargoRemaining)
    {
        _ecoRemaining.text   = AMTools.FormatNumberWithSeparator(ecoRemaining, false, false, true);
        _busRemaining.text   = AMTools.FormatNumberWithSeparator(businessRemaining, false, false, true);
        _firstRemaining.text = AMTools.FormatNumberWithSeparator(firstRemaining, false, false, true);
        // The unit T takes the first color tag when remaining cargo is positive and the second
        // when it is zero or less.
        _cargoRemaining.text = AMTools.FormatNumberWithSeparator(cargoRemaining, false, false, true) + 
                               (cargoRemaining > 0 ? "[66ff00]T[-]" : "[fe070f]T[-]");
    }

    #endregion
    
    #region Footer actions
    
    public void GoToPlanification()
    {
        // Needs the profile from Init; subscribes before requesting, so the handler receives the
        // response.
        if (_selectedAircraft != null) {
            AM.API.Planning.OnAircraftPlanningFinished += HandleOnAircraftPlanningFinished;
            FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
            AM.API.Planning.RequestAircraftPlanning(_selectedAircraft.id.ToString());
        }
    }

    public void GoToAircraftDetails()
    {
        if (!_initialized) return;
        
        var hash = new Hashtable {{"id", _aircraft.id}};
        PopupOpener.HashOpenAircraftDetails(hash, false, false, true, false);

    }

    private void HandleOnAircraftPlanningFinished(AircraftPlanning json)
    {
        AM.API.Planning.OnAircraftPlanningFinished -= HandleOnAircraftPlanningFinished;

        // Status 0 is handled as failure: the loader closes and the server message is shown.
        if (json.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorWithContent(json.message);

            return;
        }
        
        var lineAircraftPlannings = json.aircraft.plannings;
        LineInfoAgenda selectedLine = null;
        var planningLines = json.lines;
        var lines = new List<LineInfoAgenda>();
        // Wraps every planning line and remembers the one whose id equals the line given to Init;
        // selectedLine stays null if none matches.
        for (var i = 0; i < planningLines.Length; i++)
        {
            var lineInfo = new LineInfoAgenda(planningLines[i]);
            lines.Add(lineInfo);

            if (lineInfo.id == _selectedLineId)
                selectedLine = lineInfo;
        }

        // The popup gets the profile, all wrapped lines and a Planning built from the aircraft's
        // plannings with the preselected line.
        var hash = new Hashtable
                   {
                       {"aircraft", _selectedAircraft},
                       {"lines", lines},
                       {"planning", new Planning(lineAircraftPlannings, lines, selectedLine)}
                   };
        PopupOpener.HashOpenPlanningWeeklyFlights(hash, false, false, true, true);
    }
    
    #endregion
}
