/*
 * Popup that lists the flights of one line for a chosen day, loaded page by page from the API.
 * InitWithParams stores the line id and base timestamp, subscribes to the flight-result, drag and
 * bad-connection events, and requests page 1. Each result arrives in
 * AM_API_Lines_OnShowFlightEnded, which adds one row per flight, repositions the grid, relabels
 * the day buttons with dates and removes the loading indicator. Day buttons, wired in
 * SetParameters, call ReloadByDay to clear the list and load another day; pulling the list past
 * its top reloads it, and pulling past its end fetches the next page. currentTimestamp, page,
 * pageCount, Flights and _indicator are shared by all of these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using APIJSON.FLIGHT.FLIGHT_DETAIL_1_17;
using I2.Loc;

public class VolLigneUpdater : AMPopup {
    [SerializeField]
    private GameObject      _prefabFlight;

    /// <summary>
    /// Assigned in Start, so it refers to the most recently started instance.
    /// </summary>
    public static VolLigneUpdater _instance;


    [SerializeField]
	private GameObject				FlightParent = null;
	[SerializeField]
	private GameObject				DaysParent = null;

	private string					lineID = string.Empty;
	/// <summary>
	/// Base day as a string of seconds; ReloadByDay parses it as an int and adds day offsets to it.
	/// </summary>
	private string					timestamp = string.Empty;
	/// <summary>
	/// The day actually displayed; refresh, paging and the error report all request this timestamp,
	/// not the base one.
	/// </summary>
	private string					currentTimestamp = string.Empty;
	List<GameObject>				Flights = null;
	/// <summary>
	/// Pages are 1-based; pageCount comes from the latest response, and no further page is
	/// requested once page reaches it.
	/// </summary>
	private int						page = 1;
	private int						pageCount = 0;
    /// <summary>
    /// While true, ReloadByDay does nothing; InitWithParams sets it and the result handler clears
    /// it.
    /// </summary>
    private bool 					loadingDay = false;

    /// <summary>
    /// Maps each day offset, parsed from a button's name, to that button's date label.
    /// </summary>
    private Dictionary<int, UILabel>Days = null;

    void Start()
    {
        _instance = this;
    }

    public override void SetParameters()
    {
        base.SetParameters();
        _loadingContainer       = this.gameObject;

        Days                    = new Dictionary<int, UILabel>();
        // Each child must be named with an integer and hold a UIButton and a "Date" child with a
        // UILabel; int.Parse throws on other names and Dictionary.Add throws on duplicate offsets.
        // The delegate's two parameters are bound to the offset and the button so ReloadByDay
        // receives both.
        foreach (Transform item in DaysParent.transform)
        {
            EventDelegate del =  new EventDelegate(this, "ReloadByDay");
            del.parameters[0].value = int.Parse(item.name);
            del.parameters[1].value = item.GetComponent<UIButton>();
            EventDelegate.Add(item.GetComponent<UIButton>().onClick, del);

            Days.Add(int.Parse(item.name), item.FindChild("Date").GetComponent<UILabel>());
        }

        foreach (UIButton button in DaysParent.GetComponentsInChildren<UIButton>())
        {
            // The button for offset 0, the base day, starts highlighted blue.
            if (int.Parse(button.name) == 0)
            {
                button.defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                button.SetState(UIButtonColor.State.Normal, false);
            }
        }
		EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate{AMPopupManager.ClosePopup();});
    }

    public void ReloadByDay(int nbDayFromTimestamp, UIButton source)
    {
        if(!loadingDay)
        {
            Unpopulate();
            page = 1;
            if (_indicator != null)
            {
                AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
            }
            _indicator              = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1.0f);
            // Each offset adds whole days in seconds: with timestamp "1000" and offset 2, 1000 +
            // 86400 * 2 gives "173800".
            currentTimestamp = (int.Parse(timestamp) + 3600 * 24 * nbDayFromTimestamp).ToString();
            AM.API.Lines.ShowFlight(lineID, currentTimestamp, page);

            // Only the clicked button is highlighted blue; all other day buttons are reset to
            // black.
            foreach (UIButton button in DaysParent.GetComponentsInChildren<UIButton>())
            {
                if (source == button)
                {
                    source.defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                    source.SetState(UIButtonColor.State.Normal, false);
                }
                else
                {
                    button.defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                    button.SetState(UIButtonColor.State.Normal, true);
                }
            }
        }
    }
	
	public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        _loading = true;
        // Reuses an existing indicator instead of spawning a second one.
        if (_indicator == null)
        {
            _indicator          = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject, 1.0f);
        }
        lineID = hash["ligneId"].ToString();
        timestamp = hash["timestamp"].ToString();
        currentTimestamp = timestamp;
		

		BugHandler.SetCurrentPosition("Vols sur la ligne");
		Flights = new List<GameObject>();

		// Removing each handler before adding it keeps repeated calls from subscribing the same
		// handler twice.
		AM.API.Lines.OnShowFlightEnded -= AM_API_Lines_OnShowFlightEnded;
        AM.API.Lines.OnShowFlightEnded += AM_API_Lines_OnShowFlightEnded;
        loadingDay = true;
        AM.API.Lines.ShowFlight(lineID, timestamp, page);
        
		FlightParent.GetComponent<UIScrollView>().onDragFinished -= OnDragFinished;
        FlightParent.GetComponent<UIScrollView>().onDragFinished += OnDragFinished;

		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		AM.API.User.OnBadConnection += HandleOnBadConnection;
	}

    /// <summary>
    /// Drops the indicator and detaches the API handlers so responses and connection errors no
    /// longer reach this popup.
    /// </summary>
    public override void Close()
    {
        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
        BugHandler.SetCurrentPosition("Liste des lignes");
        AM.API.Lines.OnShowFlightEnded -= AM_API_Lines_OnShowFlightEnded;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
    }

    void OnDragFinished()
    {
        // An enabled SpringPanel means the list is springing back after being pulled past an edge;
        // the direction of its target tells which edge.
        if (FlightParent.GetComponent<SpringPanel>().enabled)
        {
            if (FlightParent.GetComponent<SpringPanel>().target.y > FlightParent.transform.localPosition.y)
            {
                // A pull past the top by more than 100 units (HD) or 50 units reloads page 1 of
                // the displayed day.
                if (FlightParent.GetComponent<SpringPanel>().target.y - FlightParent.transform.localPosition.y > (AMTools.isHD ? 100 : 50)) 
                {
                    Unpopulate();
                    page = 1;
                    AM.API.Lines.ShowFlight(lineID, currentTimestamp, page);
                    _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1.0f);
                    
                }
            }
            // The _indicator check blocks a second next-page request while one is still loading.
            if (FlightParent.GetComponent<SpringPanel>().target.y < FlightParent.transform.localPosition.y && _indicator == null)
            {
                if (page < pageCount)
                {
                    Debug.Log("Loading next Statements");
                    page++;
                    AM.API.Lines.ShowFlight(lineID, currentTimestamp, page);
                    // Stops the spring so the list is not moved while the new rows are added.
                    FlightParent.GetComponent<SpringPanel>().enabled = false;
                    _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject, 1.0f);
                
                }
            }
        }
	}

	void HandleOnBadConnection()
	{
		// Hands the error handler the request name and the current line, day and page so the
		// failed request can be described.
		ErrorHandler hand = MainRouter.ErrorHandler;
		Hashtable hash = new Hashtable();
		hash.Add("Request", "ShowFlights");
		hash.Add("lineID", lineID);
		hash.Add("timestamp", currentTimestamp);
		hash.Add("page", page);
        hand.OpenError(hash);
	}
    void Unpopulate()
    {
        // Rows are destroyed immediately rather than at frame end, so the grid never lays out
        // stale rows alongside new ones.
        FlightParent.GetComponent<UIScrollView>().ResetPosition();
        foreach (var item in Flights)
        {
            DestroyImmediate(item);
        }
        Flights.Clear();
    }

	void AM_API_Lines_OnShowFlightEnded (APIJSON.FLIGHT.FlightDetail.Line_ShowFlightsResult json)
	{
        loadingDay = false;
		pageCount = json.paging.pageCount;
		// Rows are appended, not replaced, so successive pages accumulate; i is the row's index
		// within this page only.
		for(int i = 0 ; i < json.flights.Length ; ++i)
		{
			GameObject child 	= NGUITools.AddChild(FlightParent, _prefabFlight);
			child.GetComponent<FlightOnLine>().InitFlight(json.flights[i], i, lineID);
			Flights.Add(child);
		}

		UIGrid grid = FlightParent.GetComponent<UIGrid>();
        grid.Reposition();
		// Date labels are the response's in-game date plus each button's offset, written as
		// dd/MM/yyyy for French and MM/dd/yyyy otherwise.
		System.DateTime time = json.GetInGameDateTime();
        foreach (var item in Days)
        {
            if (LocalizationManager.CurrentLanguage == "French")
            {
                item.Value.text = time.AddDays(item.Key).ToString("dd/MM/yyyy");
            }
            else
            {
                item.Value.text = time.AddDays(item.Key).ToString("MM/dd/yyyy");
            }
        }
		if (_indicator != null) {
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);	
		}
    }

    /// <summary>
    /// Orders rows by ascending departure date, returning 1, -1 or 0 in the form a
    /// Comparison&lt;Transform&gt; expects; each transform must carry a FlightOnLine.
    /// </summary>
    int Compare(Transform t1, Transform t2)
    {
        DateTime d1 = t1.GetComponent<FlightOnLine>().dateDeparture;
        DateTime d2 = t2.GetComponent<FlightOnLine>().dateDeparture;
        if (d1 > d2)
            return 1;
        if (d1 < d2)
            return -1;
        return 0;
    }
}
