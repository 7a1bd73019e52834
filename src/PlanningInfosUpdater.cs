/*
 * Shows a scrollable flight schedule as one row per aircraft, with a flight bar placed and sized
 * by take-off time and duration, and a marker for the current in-game hour. Init subscribes to the
 * planning API and runs WaitBeforeRequestNewPlanning, which clears old rows through UnPopulate
 * before requesting a page. Each page's response goes to FlightCreationCoroutine, which appends
 * rows and clears the loading state. Update hides rows far from the scroll position and advances
 * the hour marker. Dragging past either end of the list reloads page one or fetches the next page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using APIJSON;

public class PlanningInfosUpdater : AMPopup {

	[SerializeField] GameObject flightsRoot;
	[SerializeField] GameObject prefabPlane;
	[SerializeField] GameObject prefabFlight;

	List<GameObject> planes;
	List<Transform> flights;
	/// <summary>
	/// Horizontal offset of hour zero for flight bars; Awake doubles it in HD, like hourPixel and
	/// baseXHour.
	/// </summary>
	private float baseFlightOffset = -333;

	List<GameObject> flightPlanningContainer;

	[SerializeField] Transform categories;

	/// <summary>
	/// Width of one hour on the time axis, used for both bar positions and bar widths.
	/// </summary>
	private float hourPixel = 32;

	[SerializeField] GameObject hourDisplayer;
	[SerializeField] UILabel hourDisplayerLabel;

    private float secondInHour = 3600;
    private float baseXHour = -330;

    private bool runCoroutine = true;

    string type = "all";

    Vector3 bufferScrollVector;
    /// <summary>
    /// Number of rows kept active on each side of the row nearest the scroll position; Update
    /// deactivates the rest.
    /// </summary>
    public int optimizationCap = 8;
    int baseIndice;
    int bufferIndice;
    GameObject bufferParent;

    Vector3 saveRootScroll;

    int pageCount;
    /// <summary>
    /// Pages are counted from 1; pageCount comes from the last response's paging data.
    /// </summary>
    int actualPage = 1;

    /// <summary>
    /// Holds the running UnPopulate so a new request can stop it before starting another.
    /// </summary>
    IEnumerator UnpopulateCoroutine;

    /// <summary>
    /// lastUpdate is the Time.time of the last marker step, and CurrentTime is the in-game clock
    /// the marker shows.
    /// </summary>
    float lastUpdate;
    DateTime CurrentTime;

	/// <summary>
	/// Doubles the pixel constants in HD so positions scale with the larger layout.
	/// </summary>
	void Awake () {

        if (AMTools.isHD) {
			baseFlightOffset *= 2f;
			hourPixel *= 2f;
			baseXHour *= 2f;
        }

    }

    public override void SetParameters()
    {
        base.SetParameters();

		_loadingContainer = gameObject;
        hourDisplayer.SetActive(false);

		EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate() {
            AMPopupManager.ClosePopup();
        });

    }

    /// <summary>
    /// UnPopulate, started here through WaitBeforeRequestNewPlanning, creates the planes, flights
    /// and container lists, so it has to finish before FlightCreationCoroutine runs.
    /// </summary>
    public override void Init()
    {
        base.Init();
        BugHandler.SetCurrentPosition("Planning général");

		if(_indicator == null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000);

		_loading = true;
		AM.API.Planning.OnPlanningRequestFinished += OnPlanningRequestFinished;
		flightsRoot.GetComponent<UIScrollView> ().onDragFinished += OnDragFinished;

        StartCoroutine(WaitBeforeRequestNewPlanning());
        AM.API.User.OnBadConnection += HandleOnBadConnection;

        baseIndice = 0;

        runCoroutine = true;
    }

    void HandleOnBadConnection()
    {
        MainRouter.ErrorHandler.OpenError(new System.Collections.Hashtable {
            { "Request", "Planning" },
            { "type", type }
        });
    }

    /// <summary>
    /// Handlers are removed only when no load is in progress, so a popup closed mid-load keeps its
    /// subscriptions.
    /// </summary>
    public override void Close()
    {
        if(!_loading)
        {
            if(_indicator != null)
                AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
            flightsRoot.GetComponent<UIScrollView>().onDragFinished -= OnDragFinished;
            flights = null;
            flightPlanningContainer = null;
            AM.API.Planning.OnPlanningRequestFinished -= OnPlanningRequestFinished;
            AM.API.User.OnBadConnection -= HandleOnBadConnection;
        }
    }

    void Update() {

        if (flightsRoot != null && planes != null && planes.Count != 0) {

            bufferScrollVector = flightsRoot.transform.localPosition;

            // Row height is 48 units (96 in HD), so the result is the index of the row nearest the
            // top; for example a y of 240 in SD gives row 5.
            baseIndice = Mathf.RoundToInt ((saveRootScroll.y + bufferScrollVector.y) / (AMTools.isHD ? 96 : 48));
            baseIndice = Mathf.Clamp (baseIndice, 0, planes.Count - 1);

            for (int i = 0; i < planes.Count; i++) {

                if (planes [i] != null) {
                    // Row names are their running indices set in FlightCreationCoroutine, so
                    // parsing the name gives the row's position in the list.
                    bufferIndice = int.Parse (planes [i].name);
                    bufferParent = planes [i].gameObject;

                    // With row 5 and a cap of 8, rows above 13 are hidden and rows 0 to 12 are
                    // shown; a row exactly 8 away keeps whatever state it has.
                    if (bufferIndice < (baseIndice - optimizationCap) && bufferParent.activeInHierarchy) {
                        bufferParent.SetActive (false);
                    } else if (bufferIndice > (baseIndice + optimizationCap) && bufferParent.activeInHierarchy) {
                        bufferParent.SetActive (false);
                    } else if (!bufferParent.activeInHierarchy && bufferIndice > (baseIndice - optimizationCap) && bufferIndice < (baseIndice + optimizationCap)) {
                        bufferParent.SetActive (true);
                    }

                }

            }

        }

        if (hourDisplayer != null && hourDisplayer.activeInHierarchy) {

			// Runs about once a real second and moves the clock forward by the user's time
			// multiplier in seconds.
			if (Time.time - lastUpdate > 1f) {

                CurrentTime = CurrentTime.AddSeconds((double)APIJSON.USER.AuthenticatedUser.Instance.multiplier);
                hourDisplayerLabel.text = AMTools.GetHourFromString (CurrentTime.ToString ());


                Vector3 positionHour = hourDisplayer.transform.localPosition;
                // Marker x is baseXHour plus hourPixel times the decimal hour; at 14.5 in SD that
                // is -330 + 32 × 14.5 = 134.
                positionHour.x = (float) (baseXHour + hourPixel * AMTools.GetDecimalFromHours (CurrentTime.ToString ()));
                hourDisplayer.transform.localPosition = positionHour;

				lastUpdate = Time.time;
			}
        }

    }

	void OnPlanningRequestFinished(APIJSON.PLANNING.PlanningTypePage planningTypePage) {

		StartCoroutine (FlightCreationCoroutine (planningTypePage));

    }

	/// <summary>
	/// Acts only while the SpringPanel is easing the list back after a drag.
	/// </summary>
	void OnDragFinished() {
		
		if (flightsRoot.GetComponent<SpringPanel>().enabled) {

			// A spring target more than 50 units (100 in HD) above the current position reloads
			// page one from scratch.
			if ((flightsRoot.GetComponent<SpringPanel>().target.y - flightsRoot.transform.localPosition.y) > (AMTools.isHD ? 100 : 50)) {
                actualPage = 1;
				_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000);
				StartCoroutine(WaitBeforeRequestNewPlanning());
				return;
			}

			if (flightsRoot.GetComponent<SpringPanel> ().target.y < flightsRoot.transform.localPosition.y) {


				// A new page is requested only when no indicator is showing and pages remain; the
				// indicator doubles as a busy flag until FlightCreationCoroutine destroys it.
				if (_indicator == null && actualPage < pageCount) {
					Debug.Log ("Loading next messages");
					actualPage += 1;
					AM.API.Planning.RequestPlanning (type, actualPage);
					flightsRoot.GetComponent<SpringPanel> ().enabled = false;
					_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1, 11000);
				}
			}


		}
	}

	/// <summary>
	/// Appends one page of aircraft rows; the panel stays invisible until the rows and the hour
	/// marker are placed.
	/// </summary>
	IEnumerator FlightCreationCoroutine(APIJSON.PLANNING.PlanningTypePage planningTypePage) {
		
		flightsRoot.GetComponent<UIPanel>().alpha = 0;

        pageCount = planningTypePage.paging.pageCount;

		if (planningTypePage.planning.aircrafts != null) {

			Debug.Log("NB PLANES IN PLANNING:" + planningTypePage.planning.aircrafts.Length);

			GameObject flight = null;

			// New rows continue the numbering of earlier pages, and flightPlanningContainer grows
			// in step with planes, so index i + lastID finds this row's container.
			int lastID = planes.Count;

			for (int i = 0; i < planningTypePage.planning.aircrafts.Length; i++) {

                // Yields one frame before each block of 20 aircraft, including the first, to
                // spread object creation across frames.
                if (i % 20 == 0)
                    yield return null;


				GameObject plane = NGUITools.AddChild(flightsRoot, prefabPlane);
				plane.name = (i + lastID).ToString();
				APIJSON.PLANNING.Aircrafts aircraftNode = planningTypePage.planning.aircrafts[i];


				flightPlanningContainer.Add(plane.transform.Find("FlightContainer").gameObject);

				for (int j = 0; j < aircraftNode.plannings.Length; j++) {

					APIJSON.PLANNING.Planning flightNode = aircraftNode.plannings[j];

					flight = NGUITools.AddChild(flightPlanningContainer[i + lastID], prefabFlight);
					Vector3 tempPos = flight.transform.localPosition;

					// Bar x is the hour-zero offset plus take-off hours times hourPixel; a 7200 s
					// take-off in SD gives -333 + 2 × 32 = -269.
					tempPos.x = baseFlightOffset + (float) flightNode.dailyTakeOffTime / secondInHour * hourPixel;
                    tempPos.y = AMTools.isHD ? -10 : -5;

					flight.transform.localPosition = tempPos;

					// Width is duration in hours times hourPixel, so 5400 s in SD is 48 units
					// wide.
					flight.GetComponent<UISprite>().width = (int) (flightNode.duration / secondInHour * hourPixel);
					flight.GetComponent<UISprite>().color = AMTools.HexToColor(flightNode.line.color);

					// Only flights longer than 6.5 hours add the time text after the line name.
					if((double)aircraftNode.plannings[j].duration / 3600 > 6.5)
						flight.GetComponentInChildren<UILabel>().text = flightNode.line.name + " - " + AMTools.GetFlightDuration((int)flightNode.dailyTakeOffTime, (int)flightNode.duration);
					else
						flight.GetComponentInChildren<UILabel>().text = flightNode.line.name;

					flights.Add(flight.transform);

				}

				string planeName;

				// Names of 11 or more characters keep their first 11 and gain "...", so an exactly
				// 11-character name also gets the suffix.
				if(aircraftNode.name.Length >= 11)
				{
					planeName = aircraftNode.name.Substring(0, Mathf.Min(11, aircraftNode.name.Length)) + "...";
				}
				else
				{
					planeName = aircraftNode.name;
				}


				plane.transform.FindChild("Name").GetComponent<UILabel>().text = planeName;
				plane.transform.FindChild("Avion").GetComponent<UILabel>().text = aircraftNode.model.name;

				planes.Add(plane);

			}


		}

        // Clears the indicator spawned by Init, OnDragFinished or RequestNewPlanning, then lays
        // out the new rows.
        AMTools.DestroyIndicator (_indicator.transform.parent.gameObject);
		flightsRoot.GetComponent<UIGrid>().Reposition();

		CurrentTime = planningTypePage.GetInGameDateTime();

		hourDisplayer.SetActive(true);
        hourDisplayerLabel.text = AMTools.GetHourFromString (CurrentTime.ToString ());

        Vector3 positionHour = hourDisplayer.transform.localPosition;
        positionHour.x = (float) (baseXHour + hourPixel * AMTools.GetDecimalFromHours (CurrentTime.ToString ()));
        hourDisplayer.transform.localPosition = positionHour;

        _loading = false;
        flightsRoot.GetComponent<UIPanel>().alpha = 1;

	}

    /// <summary>
    /// Destroys the current rows, yielding one frame per block of 20, then replaces all three lists
    /// with empty ones.
    /// </summary>
    IEnumerator UnPopulate() {

        if (planes != null) {
            for (int i = 0; i < planes.Count; i++) {

                if (i % 20 == 0)
                    yield return null;

                Destroy (planes [i]);
            }
        }

        Debug.Log("Unpopulate");

        planes = new List<GameObject>();
        flights = new List<Transform>();

        flightPlanningContainer = new List<GameObject>();

        UnpopulateCoroutine = null;
        yield break;
    }

    /// <summary>
    /// Ignored while loading; otherwise switches to the sender's aircraft category, highlights its
    /// button in blue and turns the others black before reloading from page one.
    /// </summary>
    public void RequestNewPlanning(GameObject sender) {
		if (!_loading) {

			flightsRoot.GetComponent<UIPanel>().alpha = 0;

			flights = null;
			flightPlanningContainer = null;

            _loading = true;

            actualPage = 1;
			
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000);


            type = sender.GetComponent<AircraftCategory>().type;

            foreach (Transform child in categories) {

                if (child.gameObject != sender) {
                    child.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                    child.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                    continue;
                }

                child.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                child.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
            }

            StartCoroutine(WaitBeforeRequestNewPlanning());
		}
	}

    /// <summary>
    /// Order matters: old rows are cleared first, the list springs back to the top, and only then
    /// is the request sent, so the response fills empty lists.
    /// </summary>
    IEnumerator WaitBeforeRequestNewPlanning () {

        if (UnpopulateCoroutine != null) {
            StopCoroutine (UnpopulateCoroutine);
            UnpopulateCoroutine = null;
        }

        UnpopulateCoroutine = UnPopulate ();

        yield return UnpopulateCoroutine;

		SpringPanel.Begin(flightsRoot, AMTools.isHD ? new Vector3(0, 14, 0) : new Vector3(0, 7, 0), 100f);

        AM.API.Planning.RequestPlanning (type, actualPage);
        yield break;
    }
}
