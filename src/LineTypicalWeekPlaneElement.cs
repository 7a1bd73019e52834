/*
 * Row of a line's typical-week view for one aircraft. Init shows the aircraft model and name,
 * loads its skin picture into the texture, and ticks the day boxes for days the aircraft flies.
 * The planning button requests the aircraft's planning and builds agendas for every returned line,
 * preselecting the route's line. It then opens the weekly planning popup with a profile of the
 * aircraft. Event subscriptions last from the request to the response or a connection failure, and
 * they are also removed when the object is destroyed.
 */
using System.Collections.Generic;
using APIJSON.BFA_AIRCRAFT;
using APIJSON.BFA_HUBS;
using APIJSON.BFA_LINE;
using APIJSON.LINE;
using APIJSON.PLANNING;
using Helper;
using UnityEngine;

public class LineTypicalWeekPlaneElement : MonoBehaviour
{
    [SerializeField]
    private UILabel _aircraftNameLabel;
    [SerializeField]
    private UITexture _aircraftTexture;
    [SerializeField]
    private UIDragScrollView _dragScrollView;

    [Header("Week grid")]
    [Tooltip("From Monday to Sunday")]
    [SerializeField]
    private UISprite[] _dayCheckbox;

    private APIJSON.LINE.Aircraft _aircraft;
    private Hub _hub;
    private Route _route;
    private List<LineInfoAgenda> _lineInfoAgendas;
    private Planning _planning;

    public void Init(APIJSON.LINE.Aircraft aircraft, Hub hub, Route route, UIScrollView scrollView)
    {
        _aircraft = aircraft;
        // Lets drags on this row scroll the parent list.
        _dragScrollView.scrollView = scrollView;
        _hub = hub;
        _route = route;

        InitTopPanel();
        InitWeekCheckBox();
    }

    private void InitTopPanel()
    {
        _aircraftNameLabel.text = $"{_aircraft.model.name}{System.Environment.NewLine}{_aircraft.name}";
        Helper.WebTextureHelper.Instantiate(_aircraft.skin.picturePath, _aircraftTexture).Load();
    }

    private void InitWeekCheckBox()
    {
        // Checkbox i matches flightByDay entry i, Monday first, and the sprite is hidden on days
        // without flights. _dayCheckbox needs at least as many entries as flightByDay.
        for (int i = 0; i < _aircraft.flightByDay.Length; i++)
        {
            bool hasFlight = _aircraft.flightByDay[i].hasFlight;
            _dayCheckbox[i].enabled = hasFlight;
        }
    }

    public void OnGoToPlanningButtonClicked()
    {
        StartRequestPlanning();
    }

    private void GoToPlanning()
    {
        // Uses the model id carried by the aircraft and a weak reference to the hub.
        SimpleAircraftProfile simpleProfile = new SimpleAircraftProfile
			(_aircraft.id,
			 _aircraft.name,
			 _aircraft.seats.eco,
			 _aircraft.seats.business,
			 _aircraft.seats.first,
			 _aircraft.payload,
			 new System.WeakReference(_hub),
			 _aircraft.model.id);

        System.Collections.Hashtable data = new System.Collections.Hashtable();
        data.Add("aircraft", simpleProfile);
        data.Add("lines", _lineInfoAgendas);
        data.Add("planning", _planning);

        PopupOpener.HashOpenPlanningWeeklyFlights(data);
    }
    
    public void GoToPlaneDetail()
    {
        System.Collections.Hashtable data = new System.Collections.Hashtable();
        data.Add("id", _aircraft.id);
        PopupOpener.HashOpenAircraftDetails(data);
    }

    private void LoadLines()
    {
        StartRequestPlanning();
    }
    
    /// <summary>
    /// The connection error offers a retry that starts the whole request again, subscribing the
    /// handlers anew.
    /// </summary>
    private void HandleOnBadConnection()
    {
        CleanRequests();
        ErrorPopup.DisplayConnectionError(StartRequestPlanning);
    }
    
    private void StartRequestPlanning()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
        AM.API.Planning.OnAircraftPlanningFinished += HandleOnAircraftPlanningFinished;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        AM.API.Planning.RequestAircraftPlanning(_aircraft.id.ToString());
    }

    private void HandleOnAircraftPlanningFinished(AircraftPlanning json)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // Subscriptions are removed before the status check, so both the success and the failure
        // path leave none behind.
        CleanRequests();

        if (json.status == 0)
        {
            ErrorPopup.DisplayErrorWithContent(json.message);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        _lineInfoAgendas = new List<LineInfoAgenda>();

        // Falls back to an empty agenda rather than null when no returned line matches the route
        // id.
        LineInfoAgenda currentLineInfoAgenda = new LineInfoAgenda();

        for (int i = 0; i < json.lines.Length; i++)
        {
            LineInfoAgenda lineInfoAgenda = new LineInfoAgenda(json.lines[i]);
            _lineInfoAgendas.Add(lineInfoAgenda);

            if (lineInfoAgenda.id == _route.id)
            {
                currentLineInfoAgenda = lineInfoAgenda;
            }
        }

        LineAircraftPlanning[] plannings = json.aircraft.plannings;

        _planning = new Planning(plannings,_lineInfoAgendas,currentLineInfoAgenda);
        GoToPlanning();
    }

    private void CleanRequests()
    {
        AM.API.Planning.OnAircraftPlanningFinished -= HandleOnAircraftPlanningFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
    }

    private void OnDestroy()
    {
        // Unsubscribing here keeps a response that arrives after destruction from reaching this
        // element.
        CleanRequests();
    }
}
