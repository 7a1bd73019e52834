/*
 * Drives the weekly planning popup for one aircraft on one line. Populate builds a Planning from
 * server JSON and spawns one flight widget for each stored flight. Update then turns presses and
 * drags inside the grid into potential flights that are added, moved, or dropped on the bin. The
 * automatic planner repeatedly places a new flight at the first free slot whose day still has
 * demand for the chosen class, charges twice the aircraft's capacity to that day, and sends all
 * take-off times to the server in one request. Server callbacks either assign flight ids or roll
 * the batch back, and delete-all destroys the widgets and restores demand. State is shared through
 * the static instance, the loader that blocks overlapping requests, and panelOpen, which suspends
 * Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using System;
using I2.Loc;
using APIJSON;
using APIJSON.PLANNING;
using APIJSON.AIRCRAFTS;
/// <summary>
/// Init or InitWithParams must run before any static accessor below, since each accessor reads the
/// instance that they set.
/// </summary>
public class AircraftPlanningUpdater : AMPopup {

	/// <summary>
	/// Seconds used as the earliest take-off of a day: 3600 s is 01:00. BASE_TAKEOFF_TIME * 24 =
	/// 86400 is one day, so (day + 1) * 3600 * 24 + 3600 is 01:00 on the following day.
	/// </summary>
	private const int BASE_TAKEOFF_TIME = 3600;

	public GameObject flightPrefab;

	public GameObject automaticPlanPanel;

	public GameObject automaticFailPanel;

	/// <summary>
	/// While true, Update returns at once, so presses on the grid are ignored. Opening a panel sets
	/// it; CloseAutomaticPlanPanel clears it at once, and WaitBeforeClose clears it half a second
	/// after PanelClosed.
	/// </summary>
	private bool panelOpen;

	public UILabel planningTitle;

	/// <summary>
	/// Capacity of the displayed aircraft per class (eco, buisness, first, cargo payload). Twice
	/// this value is what each planned flight takes from, or gives back to, a day's remaining
	/// demand.
	/// </summary>
	public Demand currentPlanePAX;

	private Planning m_planning;

	/// <summary>
	/// Set in SetParameters to the GameObject of the first AircraftPlanningUpdater found in the
	/// scene. Zone offsets, loader parents and the pointer's local space all use it.
	/// </summary>
	private GameObject root;
	private GameObject rootFlights;
	private GameObject rootFlightAnchorTopLeft;
	private string planeName;
	private LineInfoAgenda lastLine;
	private FlightInfo flightInfos;
	/// <summary>
	/// Every flight widget spawned in the grid, both loaded and automatic. DestroyAutoFlightsBatch
	/// and the delete-all callback remove widgets from it.
	/// </summary>
	private List<GameObject> linesList;

	public Transform bottomLeftBorder;
	public Transform mouseBottomLeftBorder;
	public Transform topRightBorder;
	/// <summary>
	/// Grid rectangle in the root's local units; a press starts a new potential flight only inside
	/// it.
	/// </summary>
	private Rect planningZone;
	/// <summary>
	/// Wider rectangle starting at mouseBottomLeftBorder. Leaving it while pressed hides the
	/// dragged flight, and releasing outside it resets the flight.
	/// </summary>
	private Rect mouseAuthorizedZone;

	private Camera uiCamera;
	private Vector2 mSize;
	/// <summary>
	/// Last pointer position from UpdatePosition, tested against both zones.
	/// </summary>
	private Vector2 mPos = Vector3.zero;
	private static AircraftPlanningUpdater instance;
	/// <summary>
	/// Widget being dragged, shared statically. It is null when no drag is in progress, and Update
	/// uses it to choose between creating, moving, binning or dropping a flight.
	/// </summary>
	public static GameObject CurrentFlightGO = null;
	public static PlanningFlight CurrentPotentialFlight;
	/// <summary>
	/// Loading indicator for the pending server call. Each request path starts only while it is
	/// null, so a second request cannot start while one is running.
	/// </summary>
	private LoadingIndicator loader;

	public UITooltip tooltipDemand;
	public TooltipDemand tooltipDemandInfos;

	/// <summary>
	/// Reset in Populate and set after a successful automatic save. EndAll reads it to start the
	/// next-plane countdown and to update the tutorial state.
	/// </summary>
	public static bool PlanningUpdated;
	/// <summary>
	/// Flights created by the current automatic run. They are matched to server results and to grid
	/// widgets by takeOffTime.
	/// </summary>
	private List<FlightInfo> automaticFlights;

	private GameObject ecoButton;
	private GameObject busButton;
	private GameObject firstButton;
	private GameObject cargoButton;
	/// <summary>
	/// Class chosen for the last automatic run; the success callback uses it to explain empty days.
	/// </summary>
	private string lastClassName;
	private GameObject deleteAllPanel;

	private GameObject autoPanelClass;
	private GameObject autoPanelFail;
	private UILabel labelInfoPanelFail;

	private PlanningTuto tuto;

	/// <summary>
	/// Seven day labels and 24 hour labels, filled in SetParameters and recoloured by
	/// IlluminateInfos.
	/// </summary>
	private UILabel[] daysLabel;
	private UILabel[] hoursLabel;
	public GameObject daysParent;
	public GameObject hoursParent;

	public Color illuminateColor;
	public Color normalColor;

	public Planning planning {
		get { return m_planning; }
		set {
			// Every assignment is logged.
			Debug.Log("Planning modification");
			m_planning = value;
		}
	}

	public override void Init () {
		// Registers the instance used by all static accessors, then subscribes LocalizeEvent to
		// language changes.
		instance = this;
		linesList = new List<GameObject>();
		base.Init ();

		LocalizationManager.OnLocalizeEvent += LocalizeEvent;
		tooltipDemandInfos.Init();
	}

	public override void InitWithParams (Hashtable hash) {
		instance = this;
		linesList = new List<GameObject>();
		// Expects the hash keys planning (a JSONNode) and line (a LineInfoAgenda); the as casts
		// yield null for a missing or mistyped entry. _loading stays true during base init and
		// Populate.
		_loading = true;
		base.InitWithParams(hash);
		// Logs each parameter pair.
		foreach (DictionaryEntry element in hash) Debug.Log(string.Format("{0},{1}", element.Key, element.Value));
		Populate(hash["planning"] as JSONNode, hash["line"] as LineInfoAgenda);
		tooltipDemandInfos.Init();
		_loading = false;
	}

	public override void SetParameters()
	{
		base.SetParameters();

		// Root and the flight containers are resolved here and used by every later step that
		// spawns widgets or converts positions.
		root = FindObjectOfType<AircraftPlanningUpdater>().gameObject;
		rootFlights = transform.FindChild("Flights").gameObject;
		rootFlightAnchorTopLeft = rootFlights.transform.FindChild("AnchorTopLeft").gameObject;

		// Both rectangles add the y of the root's TweenPosition target to the local positions of
		// the border transforms.
		planningZone = new Rect(bottomLeftBorder.localPosition.x, bottomLeftBorder.localPosition.y + root.transform.GetComponent<TweenPosition>().to.y, topRightBorder.localPosition.x - bottomLeftBorder.localPosition.x, topRightBorder.localPosition.y - bottomLeftBorder.localPosition.y);
		mouseAuthorizedZone = new Rect(mouseBottomLeftBorder.localPosition.x, mouseBottomLeftBorder.localPosition.y + root.transform.GetComponent<TweenPosition>().to.y, topRightBorder.localPosition.x - mouseBottomLeftBorder.localPosition.x, topRightBorder.localPosition.y - mouseBottomLeftBorder.localPosition.y);

		EventDelegate.Add(transform.Find("AutoPlanButton").GetComponent<UIEventTrigger>().onClick, OpenAutomaticPlanPanel);
		EventDelegate.Add(automaticPlanPanel.transform.Find("ReturnButton").GetComponent<UIEventTrigger>().onClick, CloseAutomaticPlanPanel);

		ecoButton = automaticPlanPanel.transform.Find("EcoButton").gameObject;
		busButton = automaticPlanPanel.transform.Find("BussButton").gameObject;
		firstButton = automaticPlanPanel.transform.Find("FirstButton").gameObject;
		cargoButton = automaticPlanPanel.transform.Find("CargoButton").gameObject;
		// Each class button passes the name that ScheduleAutomaticFlight and the success callback
		// switch on; the strings must match exactly.
		EventDelegate.Add(ecoButton.GetComponent<UIEventTrigger>().onClick, () => AutomaticPlan("Eco"));
		EventDelegate.Add(busButton.GetComponent<UIEventTrigger>().onClick, () => AutomaticPlan("Business"));
		EventDelegate.Add(firstButton.GetComponent<UIEventTrigger>().onClick, () => AutomaticPlan("First"));
		EventDelegate.Add(cargoButton.GetComponent<UIEventTrigger>().onClick, () => AutomaticPlan("Cargo"));

		labelInfoPanelFail = root.transform.Find("AutomaticFailPanel/InfoText").GetComponent<UILabel>();
		autoPanelFail = root.transform.Find("AutomaticFailPanel").gameObject;
		autoPanelClass = root.transform.Find("AutomaticPlanPanel").gameObject;
		deleteAllPanel = root.transform.Find("DeleteAllPanel").gameObject;

		// Assumes hoursParent has 24 children, each holding a UILabel in its first child, and
		// daysParent has 7 children that are labels.
		hoursLabel = new UILabel[24];
		for(int i=0; i < hoursLabel.Length; i++)
		{
			hoursLabel[i] = hoursParent.transform.GetChild(i).GetChild(0).GetComponent<UILabel>();
		}

		daysLabel = new UILabel[7];
		for (int i=0; i < daysLabel.Length; i++)
		{
			daysLabel[i] = daysParent.transform.GetChild(i).GetComponent<UILabel>();
        }

		MainRouter.TutoButton.tuto = MainRouter.PlanningTuto;

		// Outside the tutorial, the close button closes the popup; in the tutorial, no handler is
		// attached here.
		if (!API_AM_Info._isInTuto) 
			EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, () => AMPopupManager.ClosePopup());

		/* TUTO */
		if (!PlayerPrefs.HasKey("TutoPlanningDisplayed"))
		{
			// The tutorial is shown automatically only the first time; the PlayerPrefs key keeps
			// it from showing again.
			MainRouter.TutoButton.tuto.Display();
			PlayerPrefs.SetInt ("TutoPlanningDisplayed", 1);
		}
	}

	public void OpenDeleteAllPanel()
	{
		Debug.Log("SETTING PANEL OPEN TO TRUE");
		panelOpen = true;
		deleteAllPanel.GetComponent<TweenScale>().PlayForward();
		deleteAllPanel.transform.Find("Choices").gameObject.SetActive(true);
		deleteAllPanel.transform.Find("Error").gameObject.SetActive(false);
	}

	private void OpenAutomaticPlanPanel()
	{
		// Stops any guided tour and hides the tutorial first. It then enables only the class
		// buttons for which the aircraft has capacity above zero; a disabled button also loses its
		// collider, so it cannot be clicked.
		if (GuidedTourManager.instance.isGuidedVisiteInProgress)
			GuidedTourManager.StopAll();
		if(tuto.tutoOpen)
		{
			tuto.Hide();
		}

		automaticPlanPanel.SetActive(true);
		automaticPlanPanel.GetComponent<TweenScale>().PlayForward();

		if (currentPlanePAX.eco > 0)
		{
			ecoButton.GetComponent<BoxCollider>().enabled = true;
			ecoButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			ecoButton.GetComponent<BoxCollider>().enabled = false;
			ecoButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
		}
		if (currentPlanePAX.buisness > 0)
		{
			busButton.GetComponent<BoxCollider>().enabled = true;
			busButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			busButton.GetComponent<BoxCollider>().enabled = false;
			busButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
		}
		if (currentPlanePAX.first > 0)
		{
			firstButton.GetComponent<BoxCollider>().enabled = true;
			firstButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			firstButton.GetComponent<BoxCollider>().enabled = false;
			firstButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
		}
		if (currentPlanePAX.cargo > 0)
		{
			cargoButton.GetComponent<BoxCollider>().enabled = true;
			cargoButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			cargoButton.GetComponent<BoxCollider>().enabled = false;
			cargoButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
		}
		panelOpen = true;
	}

	private void CloseAutomaticPlanPanel()
	{
		panelOpen = false;
		UICamera.mHover = this.gameObject;
		StartCoroutine(CloseAutomaticPanelRoutine());
	}

    private bool isPressed = false;
	
	private void AutomaticPlan(string className)
	{
		if (loader == null)
		{
			CloseAutomaticPlanPanel();

			loader = AMTools.SpawnLoadingPrefab(PrefabLoading, root, 1f, 11000);
			automaticFlights = new List<FlightInfo>();
			lastClassName = className;
			StartCoroutine(AutomaticPlanCoroutine(className));
		}
	}

	private IEnumerator AutomaticPlanCoroutine(string className)
	{
		// Waits for the class panel's closing tween before planning.
		yield return new WaitForSeconds(automaticPlanPanel.GetComponent<TweenScale>().duration);

		// Makes sure every day index in remainingDemand has a list in weekFlights. Later code
		// indexes weekFlights by day without checking for the key.
		for (int i = 0; i < lastLine.remainingDemand.Length; i++)
		{
			Debug.Log("Jour : " + i);
			Debug.Log("Eco : " + lastLine.remainingDemand[i].eco + " / Business : " + lastLine.remainingDemand[i].buisness + " / First : " + lastLine.remainingDemand[i].first);
			Debug.Log("PAX : " + (lastLine.remainingDemand[i].eco + lastLine.remainingDemand[i].buisness + lastLine.remainingDemand[i].first));

			List<FlightInfo> listFlight;
			if (planning.weekFlights.ContainsKey((Planning.DAYS) i))
			{
				listFlight = planning.weekFlights[(Planning.DAYS) i];
			}
			else
			{
				listFlight = new List<FlightInfo>();
				planning.weekFlights.Add((Planning.DAYS) i, listFlight);
			}
		}

		// Creates flights until no slot remains. Only then are both result handlers subscribed,
		// and each handler removes both when called, so they serve this one request.
		yield return StartCoroutine(CreateAutomaticFlight(className));
		AM.API.Planning.OnAircraftPlanningSavedAuto += AM_API_Planning_OnAircraftPlanningSavedAuto;
		AM.API.Planning.OnAircraftPlanningSaveAutoFailed += AM_API_Planning_OnAircraftPlanningSaveAutoFailed;
		// Sends only the take-off times, in creation order, together with the line id; flight ids
		// come back in the success callback.
		AM.API.Planning.SaveAircraftPlanningAuto(API_AM_Info.currentPlaneDisplayedInPlanning, automaticFlights.Select(f => f.takeOffTime).ToArray(), lastLine.id);
	}

	private void AM_API_Planning_OnAircraftPlanningSaveAutoFailed(PlanningAddAuto planningAdd)
	{
		FindObjectOfType<PlanningNotificationHandler>().NotifyFailed();
		PanelClosed();

		StartCoroutine(DestroyAutoFlightsBatch());

		AM.API.Planning.OnAircraftPlanningSavedAuto -= AM_API_Planning_OnAircraftPlanningSavedAuto;
		AM.API.Planning.OnAircraftPlanningSaveAutoFailed -= AM_API_Planning_OnAircraftPlanningSaveAutoFailed;
	}
	
	private IEnumerator DestroyAutoFlightsBatch()
	{
		if(linesList != null)
		{
			int i = 0;
			while (i < linesList.Count)
			{
				// Yields a frame whenever i is a multiple of five. Because i does not advance
				// after a removal, the same index can yield on several passes.
				if (i % 5 == 0)
					yield return null;
				FlightInfo info = automaticFlights.FirstOrDefault(f => f.takeOffTime == linesList[i].GetComponent<PlanningFlight>().OpenInfos().takeOffTime);

				if (info != null)
				{
					LineInfoAgenda lInfoAgenda = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == info.lineID);
					if (lInfoAgenda != null)
					{
						lInfoAgenda.remainingDemand[(int) info.flightDay] += GetCurrentPlanePAX() * 2;
					}
					if (planning.weekFlights.ContainsKey(info.flightDay))
						planning.weekFlights[info.flightDay].RemoveAll(f => f.takeOffTime == info.takeOffTime);

					Destroy(linesList[i]);
					// RemoveAt shifts the next widget into index i, so i only advances when
					// nothing was removed.
					linesList.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}

			linesList.TrimExcess();
		}
		else
		{
			// With no list, reports a NullReferenceException through AMTools.CallBackFunction,
			// naming linesList as the suspect.
			Dictionary<string, object> suspects = new Dictionary<string, object>();
			suspects.Add("linesList", linesList);
			AMTools.CallBackFunction<NullReferenceException>("AircraftPlanning.DestroyAutoFlighsBatch", root, suspects, () => {throw new NullReferenceException();});
		}

		// The loader is stopped on both branches.
		StopLoading();
	}
	
	private void AM_API_Planning_OnAircraftPlanningSavedAuto(PlanningAddAuto planningAdd)
	{
		PlanningUpdated = true;
		isPressed = false;
		FindObjectOfType<PlanningNotificationHandler>().NotifySuccess();
		StopLoading();
		
		for(int i = 0; i < planningAdd.planning.Length; i++)
		{
			// First pass: copies each server id onto the flight of this run with the same take-off
			// time.
			FlightInfo flightToChange = automaticFlights.FirstOrDefault(f => f.takeOffTime == planningAdd.planning[i].takeOffTime);
			if(flightToChange != null)
			{
				flightToChange.flightID = planningAdd.planning[i].id;
			}
		}
		
		for(int i = 0; i < planningAdd.planning.Length; i++)
		{
			// Second pass does the same for the planning's own day lists. It indexes days 0 to
			// Count - 1, which AutomaticPlanCoroutine made present.
			for(int j = 0; j < GetPlanning().weekFlights.Count; j++)
			{
				
				FlightInfo flightInfo = GetPlanning().weekFlights[(Planning.DAYS)j].FirstOrDefault(f => f.takeOffTime == planningAdd.planning[i].takeOffTime);
				if(flightInfo != null)
				{
					flightInfo.flightID = planningAdd.planning[i].id;
				}
			}
		}

		// Collects the days that received at least one automatic flight. Each of the seven days
		// not among them becomes a line in the fail panel.
		List<Planning.DAYS> daysWithFlight = new List<Planning.DAYS>();
		for(int i = 0; i < automaticFlights.Count; i++)
		{
			if(!daysWithFlight.Contains(automaticFlights[i].flightDay))
			{
				daysWithFlight.Add(automaticFlights[i].flightDay);
			}
		}
		List<Planning.DAYS> daysWithoutFlight = new List<Planning.DAYS>();
		if(!daysWithFlight.Contains(Planning.DAYS.Lundi))
		{
			daysWithoutFlight.Add(Planning.DAYS.Lundi);
		}
		if(!daysWithFlight.Contains(Planning.DAYS.Mardi))
		{
			daysWithoutFlight.Add(Planning.DAYS.Mardi);
		}
		if(!daysWithFlight.Contains(Planning.DAYS.Mercredi))
		{
			daysWithoutFlight.Add(Planning.DAYS.Mercredi);
		}
		if(!daysWithFlight.Contains(Planning.DAYS.Jeudi))
		{
			daysWithoutFlight.Add(Planning.DAYS.Jeudi);
		}
		if(!daysWithFlight.Contains(Planning.DAYS.Vendredi))
		{
			daysWithoutFlight.Add(Planning.DAYS.Vendredi);
		}
		if(!daysWithFlight.Contains(Planning.DAYS.Samedi))
		{
			daysWithoutFlight.Add(Planning.DAYS.Samedi);
		}
		if(!daysWithFlight.Contains(Planning.DAYS.Dimanche))
		{
			daysWithoutFlight.Add(Planning.DAYS.Dimanche);
		}

		// panelOpen stays true while the fail panel is shown; otherwise input is re-enabled after
		// the delay in PanelClosed.
		if(daysWithoutFlight.Count > 0)
		{
			Debug.Log("SETTING PANELOPEN TO TRUE");
			panelOpen = true;
			string infoString = string.Empty;
			for(int i = 0; i < daysWithoutFlight.Count; i++)
			{
				int j = (int) daysWithoutFlight[i];
				if(i != 0)
                {
					infoString += "\n";
				}
				// Each line reads "- DAY : reason". The reason is the demand message when the
				// day's remaining demand in the chosen class, minus twice the capacity, is
				// negative, and the planned message otherwise. For example, eco demand 150 with
				// 100 eco seats gives 150 - 200 = -50, so the demand message.
				infoString += "- " + ScriptLocalization.Get(AMTools.GetEnumDescription(daysWithoutFlight[i])).ToUpperInvariant() + " : ";

				if(lastClassName == "Eco")
				{
					if((lastLine.remainingDemand[j] - currentPlanePAX*2).eco < 0)
					{
						infoString += ScriptLocalization.Get("Popup/PopupPlanningAgenda/AutomaticFailPanel/DemandFail");
						continue;
					}
				}
				else if(lastClassName == "Business")
				{
					if((lastLine.remainingDemand[j] - currentPlanePAX*2).buisness < 0)
					{
						infoString += ScriptLocalization.Get("Popup/PopupPlanningAgenda/AutomaticFailPanel/DemandFail");
						continue;
					}
				}
				else if(lastClassName == "First")
				{
					if((lastLine.remainingDemand[j] - currentPlanePAX*2).first < 0)
					{
						infoString += ScriptLocalization.Get("Popup/PopupPlanningAgenda/AutomaticFailPanel/DemandFail");
						continue;
					}
				}
				else if(lastClassName == "Cargo")
				{
					if((lastLine.remainingDemand[j] - currentPlanePAX*2).cargo < 0)
					{
						infoString += ScriptLocalization.Get("Popup/PopupPlanningAgenda/AutomaticFailPanel/DemandFail");
						continue;
					}
				}
				infoString += ScriptLocalization.Get("Popup/PopupPlanningAgenda/AutomaticFailPanel/PlannedFail");
			}
			autoPanelFail.SetActive(true);
			autoPanelFail.GetComponent<TweenScale>().PlayForward();
			labelInfoPanelFail.text = infoString;
		}
		else
		{
			PanelClosed();
		}

		AM.API.Planning.OnAircraftPlanningSavedAuto -= AM_API_Planning_OnAircraftPlanningSavedAuto;
		AM.API.Planning.OnAircraftPlanningSaveAutoFailed -= AM_API_Planning_OnAircraftPlanningSaveAutoFailed;
	}

	public void PanelClosed()
	{
        // Unity's overloaded equality makes this compare to null once the component is destroyed,
        // so a late callback does not start a coroutine.
        if( this != null ) {
		    StartCoroutine(WaitBeforeClose());
        }
    }
	
	private IEnumerator WaitBeforeClose()
	{
		// After half a second, makes this popup the hovered object through
		// AMTools.CallBackFunction, passing the objects involved as suspects. It then re-enables
		// input and clears the press flag.
		yield return new WaitForSeconds(0.5f);
		Dictionary<string, object> suspects = new Dictionary<string, object>();
		suspects.Add("this.gameObject", this.gameObject);
		suspects.Add("UICamera.mHover", UICamera.mHover);
		AMTools.CallBackFunction<NullReferenceException>("WaitBeforeClose", root, suspects, () => {
			UICamera.mHover = this.gameObject;
			});
		
		panelOpen = false;
		isPressed = false;
	}

	public override void Close()
	{
		// Detaches the planning tutorial from the tutorial button.
		MainRouter.TutoButton.tuto = null;
	}

	private IEnumerator CreateAutomaticFlight(string className)
	{
		// Recursive coroutine. Each call waits 0.02 s, spawns a potential flight, and asks
		// ScheduleAutomaticFlight for a slot starting at 01:00 on the first day.
		yield return new WaitForSeconds(0.02f);

		GameObject newFlight = NGUITools.AddChild(rootFlights, flightPrefab);
		PlanningFlight pf = newFlight.GetComponent<PlanningFlight>();
		pf.InitPotentialFlightData();

		int time = ScheduleAutomaticFlight(BASE_TAKEOFF_TIME, pf, className);
		// 604800 is the number of seconds in a week and means no slot was found, so the unused
		// widget is destroyed and the recursion ends.
		if (time >= 604800)
        {
			Destroy(newFlight);
			yield break;
		}
        
		pf.PlayAutoAnimation();

		// Day index from the week time: 90000 / 86400 = 1.04, floored to 1.
		int day = Mathf.FloorToInt(time / 86400f);
		// Charges twice the aircraft capacity to the flight's day. ScheduleAutomaticFlight checks
		// this remaining demand before accepting a slot, so the charge limits how many flights
		// each day can take.
		lastLine.remainingDemand[(int) pf.info.flightDay] = lastLine.remainingDemand[(int) pf.info.flightDay] - this.currentPlanePAX * 2;
		pf.SaveInfos();

		automaticFlights.Add(pf.OpenInfos());
		linesList.Add(newFlight);
		planning.weekFlights[(Planning.DAYS) day].Add(pf.info);

		yield return StartCoroutine(CreateAutomaticFlight(className));
	}

	private int ScheduleAutomaticFlight(int time, PlanningFlight pf, string className)
	{
		pf.ScheduleFlightAtWeekTime(time, false, false);

		FlightInfo flCollide = pf.GetFlightWhichCollide();

		if (flCollide == null)
		{
			// A flight shorter than a day that lands more than an hour past midnight moves to
			// 01:00 the next day. For example, take-off 79200 (22:00) with duration 14400 ends at
			// 93600, which is 7200 s past midnight, so it retries at (day + 1) * 86400 + 3600.
			if (pf.info.duration < 86400 && pf.info.dailyTakeOffTime + pf.info.duration > 86400 && pf.info.dailyTakeOffTime + pf.info.duration - 86400 > BASE_TAKEOFF_TIME)
			{
				return ScheduleAutomaticFlight(((int) pf.info.flightDay + 1) * BASE_TAKEOFF_TIME * 24 + BASE_TAKEOFF_TIME, pf, className);
			}

			// For a day outside remainingDemand, the index error is reported through
			// AMTools.CallBackFunction, and the time is returned without a demand check.
			if (((int) pf.info.flightDay) >= this.lastLine.remainingDemand.Length)
			{
				Dictionary<string, object> suspects = new Dictionary<string, object>();
				suspects.Add("index", (int) pf.info.flightDay);
				AMTools.CallBackFunction<IndexOutOfRangeException>("AircraftPlanningUpdater", root, suspects, () => {throw new IndexOutOfRangeException();});
			}
			else
			{
				// If the day cannot take twice the capacity in the chosen class, days 0 to 5 retry
				// at 01:00 the next day, and day 6 gives up with 604800. An unknown class name
				// skips the check.
				switch (className)
				{
					case "Eco":
						if ((this.lastLine.remainingDemand[(int) pf.info.flightDay] - this.currentPlanePAX * 2).eco < 0)
						{
							if (((int) pf.info.flightDay) < 6)
							{
								return ScheduleAutomaticFlight(((int) pf.info.flightDay + 1) * BASE_TAKEOFF_TIME * 24 + BASE_TAKEOFF_TIME, pf, className);
							}
                            return 604800;
                        }
						break;
					case "Business":
						if ((this.lastLine.remainingDemand[(int) pf.info.flightDay] - this.currentPlanePAX * 2).buisness < 0)
						{
							if (((int) pf.info.flightDay) < 6)
							{
								return ScheduleAutomaticFlight(((int) pf.info.flightDay + 1) * BASE_TAKEOFF_TIME * 24 + BASE_TAKEOFF_TIME, pf, className);
							}
							return 604800;
						}
						break;
					case "First":
						if ((this.lastLine.remainingDemand[(int) pf.info.flightDay] - this.currentPlanePAX * 2).first < 0)
						{
							if (((int) pf.info.flightDay) < 6)
							{
								return ScheduleAutomaticFlight(((int) pf.info.flightDay + 1) * BASE_TAKEOFF_TIME * 24 + BASE_TAKEOFF_TIME, pf, className);
							}
							return 604800;
						}
						break;
					case "Cargo":
						if ((this.lastLine.remainingDemand[(int) pf.info.flightDay] - this.currentPlanePAX * 2).cargo < 0)
						{
							if (((int) pf.info.flightDay) < 6)
							{
								return ScheduleAutomaticFlight(((int) pf.info.flightDay + 1) * BASE_TAKEOFF_TIME * 24 + BASE_TAKEOFF_TIME, pf, className);
							}
							return 604800;
						}
						break;
				}
			}
            return time;
        }
		// On a collision, a flight that would run past the end of the week gives up.
		if (flCollide != null && time + pf.info.duration > 604800)
		{
			return 604800;
		}
		// If the colliding flight lands before 01:00 the next day, the search jumps to 01:00 on
		// the day after the colliding flight's day.
		if (flCollide.duration < 86400 && flCollide.dailyTakeOffTime + flCollide.duration > 86400 && flCollide.dailyTakeOffTime + flCollide.duration - 86400 < BASE_TAKEOFF_TIME)
		{
			return ScheduleAutomaticFlight(((int) flCollide.flightDay + 1) * BASE_TAKEOFF_TIME * 24 + BASE_TAKEOFF_TIME, pf, className);
		}
		// Otherwise retries at the moment the colliding flight ends; for example, take-off 10000
		// with duration 5000 retries at 15000.
		return ScheduleAutomaticFlight(flCollide.takeOffTime + flCollide.duration, pf, className);
	}

	private IEnumerator CloseAutomaticPanelRoutine()
	{
		// Plays the panel's scale tween backwards and deactivates the panel once the tween's
		// duration has passed.
		automaticPlanPanel.GetComponent<TweenScale>().PlayReverse();
		yield return new WaitForSeconds(automaticPlanPanel.GetComponent<TweenScale>().duration);
		automaticPlanPanel.SetActive(false);
	}

	public void Populate(JSONNode planningNode, LineInfoAgenda lineInfos)
	{
		// Reads root at the end, so SetParameters must have set it. It builds the title from the
		// seat counts, stores capacity and line, rebuilds the Planning from the JSON and spawns
		// the widgets.
		PlanningUpdated = false;
		AircraftProfile planeClass = API_AM_Info.currentPlaneInPlanning;
		// The aircraft name is cut to at most 8 characters.
		planeName = planeClass.name.Substring(0, Mathf.Min(planeClass.name.Length, 8));
		string planningTitleString = "PLANNING #NAME (CONF. : #NBPAX PAX (#ECO, #BUSINESS, #FIRST, #PAYLOAD T))";
		planningTitleString = planningTitleString.Replace("#NAME", planeName);
		planningTitleString = planningTitleString.Replace("#NBPAX", (planeClass.seats.eco + planeClass.seats.business + planeClass.seats.first).ToString());
		planningTitleString = planningTitleString.Replace("#ECO", planeClass.seats.eco.ToString());
		planningTitleString = planningTitleString.Replace("#FIRST", planeClass.seats.first.ToString());
		planningTitleString = planningTitleString.Replace("#BUSINESS", planeClass.seats.business.ToString());
		planningTitleString = planningTitleString.Replace("#PAYLOAD", planeClass.payload.ToString());
		planningTitle.text = planningTitleString;
		lastLine = lineInfos;
		// Payload is cast to int to fill the cargo slot of the capacity.
		currentPlanePAX = new Demand(planeClass.seats.eco, planeClass.seats.business, planeClass.seats.first, (int)planeClass.payload);
		planning = new Planning(planningNode, lineInfos);
		AddFlightsToPlanning();
		tuto = root.transform.parent.FindChild("TutoPlanning").GetComponent<PlanningTuto>();
	}

	private void AddFlightsToPlanning()
	{
		Planning.DAYS tempDay = Planning.DAYS.Lundi;
		for (int i = 0; i <= 6; i++)
		{
			if (planning.weekFlights.ContainsKey(tempDay))
			{
				for (int j = 0; j < planning.weekFlights[(Planning.DAYS) i].Count; j++)
				{
					FlightInfo flightInfo = planning.weekFlights[tempDay][j];
					CreateFlight(i, flightInfo);
				}
			}
			tempDay = (Planning.DAYS) (i + 1);
		}
	}

	public void CreateFlight(int dayInt, FlightInfo flightInfo)
	{
		GameObject newFlight = NGUITools.AddChild(rootFlights, flightPrefab);
		PlanningFlight pf = newFlight.GetComponent<PlanningFlight>();
		pf.InitFlightData(flightInfo, dayInt);
		linesList.Add(newFlight);
	}

	public void DeleteAllFlights()
	{
		// Ignored while a loader exists; this loader is parented to the delete panel rather than
		// to the root.
		if (loader == null)
		{
			deleteAllPanel.transform.Find("Error").gameObject.SetActive(false);

			loader = AMTools.SpawnLoadingPrefab(PrefabLoading, deleteAllPanel, 1f, 11000);

			AM.API.Planning.OnAircraftPlanningDeleteAll += AM_API_Planning_OnAircraftPlanningDeleteAll;
			AM.API.Planning.OnAircraftPlanningDeleteAllFailed += AM_API_Planning_OnAircraftPlanningDeleteAllFailed;
			AM.API.Planning.DeleteAircraftPlanningAll(API_AM_Info.currentPlaneDisplayedInPlanning);
		}
	}

	private void AM_API_Planning_OnAircraftPlanningDeleteAllFailed(JSONNode json)
	{
		deleteAllPanel.transform.Find("Error").gameObject.SetActive(true);
		deleteAllPanel.transform.Find("Error").GetComponent<UILabel>().text = ScriptLocalization.Get("ErrorMessage") + json["errorCode"].AsInt;
		deleteAllPanel.transform.Find("Choices").gameObject.SetActive(true);

		PanelClosed();
		StopLoading();

		AM.API.Planning.OnAircraftPlanningDeleteAll -= AM_API_Planning_OnAircraftPlanningDeleteAll;
		AM.API.Planning.OnAircraftPlanningDeleteAllFailed -= AM_API_Planning_OnAircraftPlanningDeleteAllFailed;
	}
	
	private void AM_API_Planning_OnAircraftPlanningDeleteAll(JSONNode json)
	{
		PanelClosed();
		deleteAllPanel.GetComponent<TweenScale>().PlayReverse();
		FindObjectOfType<PlanningNotificationHandler>().NotifySuccess();
		StopLoading();

		foreach (GameObject line in linesList)
		{
			Destroy(line);
		}

		foreach (KeyValuePair<Planning.DAYS, List<FlightInfo>> kvp in planning.weekFlights)
		{
			foreach (FlightInfo flight in kvp.Value)
			{
				LineInfoAgenda lInfoAgenda = LineAgendaProgUpdater.lines.FirstOrDefault(l => l.id == flight.lineID);
				if (lInfoAgenda != null)
				{
					lInfoAgenda.remainingDemand[(int) flight.flightDay] += GetCurrentPlanePAX() * 2;
				}
			}
		}

		GetPlanning().RemoveAllFlights();
		linesList.Clear();

		AM.API.Planning.OnAircraftPlanningDeleteAll -= AM_API_Planning_OnAircraftPlanningDeleteAll;
		AM.API.Planning.OnAircraftPlanningDeleteAllFailed -= AM_API_Planning_OnAircraftPlanningDeleteAllFailed;
	}

	private void LocalizeEvent()
	{
		string planningTitleString = "PLANNING #NAME (CONF. : #NBPAX PAX (#ECO, #BUSINESS, #FIRST, #PAYLOAD T))";
		planningTitleString = planningTitleString.Replace("#NAME", planeName);
		planningTitleString = planningTitleString.Replace("#NBPAX", (currentPlanePAX.eco + currentPlanePAX.buisness + currentPlanePAX.first).ToString());
		planningTitleString = planningTitleString.Replace("#ECO", currentPlanePAX.eco.ToString());
		planningTitleString = planningTitleString.Replace("#FIRST", currentPlanePAX.buisness.ToString());
		planningTitleString = planningTitleString.Replace("#BUSINESS", currentPlanePAX.first.ToString());
		planningTitleString = planningTitleString.Replace("#PAYLOAD", currentPlanePAX.cargo.ToString());
	}
	
	public void Update()
    {
		// Input is ignored while any panel, the agenda, the drawer, the waiting list or the bug
		// report is open, or while the popup is not centred.
		if (panelOpen || PopupPosition != PopupPositioning.CENTER || MainRouter.AgendaUpdater.isOpened || MainRouter.DrawerMover.isOpened || MainRouter.WaitingListMover.isOpened || BugHandler.instance.opened)
		{
			return;
		}

		// Refreshes mPos before any zone test below.
		UpdatePosition();

		// Skips when the pointer hovers another widget not tagged FlightPlanning, unless a press
		// is already under way, so a drag can continue over other widgets.
		if (UICamera.mHover && !UICamera.mHover.Equals(gameObject) && UICamera.mHover.tag != "FlightPlanning" && !isPressed) return;

		// A held mouse button or a touch that just began starts a press; a mouse release or a
		// touch end finishes it.
		if(Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began))
		{
				isPressed = true;
		}
		else if(Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended))
		{
				isPressed = false;
		}
		
        if (isPressed)
        {
			if(mouseAuthorizedZone.Contains(mPos))
			{
				// With no dragged flight, a press creates one only inside the grid zone.
				if (CurrentFlightGO == null && planningZone.Contains(mPos))
				{
					CurrentPotentialFlight = CreatePotentialFlight();
					flightInfos = CurrentPotentialFlight.UpdatePotentialFlight();
					IlluminateInfos(true);
				}
				else if (CurrentFlightGO != null && CurrentFlightGO.activeSelf)
				{
					// Over the bin, the flight snaps to the bin at full opacity and the highlights
					// are cleared.
					if (AgendaBin.isOverBin(UICamera.lastWorldPosition.x, UICamera.lastWorldPosition.y))
					{
						CurrentPotentialFlight.newFlightSprite.alpha = 1f;
						CurrentPotentialFlight.SetFlightPosition(AgendaBin.GetBinPosition());
						IlluminateInfos(false);
					}
					else
					{
						flightInfos = CurrentPotentialFlight.UpdatePotentialFlight();
						IlluminateInfos(true);
					}
				}
				else if (CurrentFlightGO != null)
				{
					// A hidden flight is shown again when the pointer returns to the zone.
					CurrentFlightGO.SetActive(true);
				}
			}
			else
			{
				IlluminateInfos(false);
				if (CurrentFlightGO != null)
				{
					CurrentFlightGO.SetActive(false);
				}
			}
		}
        else if (CurrentFlightGO != null)
		{
			if(mouseAuthorizedZone.Contains(mPos))
			{
				// A release over the bin asks the server to remove the flight under a loader,
				// unless a removal is already running. CurrentFlightGO is not cleared on this
				// path.
				if (AgendaBin.isOverBin(UICamera.lastWorldPosition.x, UICamera.lastWorldPosition.y) && CurrentFlightGO != null && loader == null && !CurrentPotentialFlight.RemoveInProgress)
				{
					AgendaBin.SwitchMode(false);
					loader = AMTools.SpawnLoadingPrefab(PrefabLoading, root, 1f, 11000);
					CurrentPotentialFlight.RemoveFlightOnServer();
				}
				else if (CurrentFlightGO != null)
				{
					// A release elsewhere in the zone commits the flight and ends the drag.
					CurrentPotentialFlight.AddFlightToPlanning();
					CurrentFlightGO = null;
					flightInfos = null;
				}
			}
			else
			{
				// A release outside the zone puts the flight back and ends the drag.
				AgendaBin.SwitchMode(false);
				CurrentPotentialFlight.ResetPosition();
				CurrentFlightGO = null;
				flightInfos = null;
			}
			IlluminateInfos(false);
		}
	}

	private void IlluminateInfos(bool illuminate)
	{
		if (illuminate)
		{
			for(int i=0; i < daysLabel.Length; i++)
			{
				if(i == (int)flightInfos.flightDay)
				{
					daysLabel[i].color = illuminateColor;
				}
				else
				{
					daysLabel[i].color = normalColor;
				}
			}
			for(int i=0; i < hoursLabel.Length; i++)
			{
				if(i == flightInfos.takeOffHour)
				{
					hoursLabel[i].color = illuminateColor;
				}
				else
				{
					hoursLabel[i].color = normalColor;
				}
			}
		}
		else
		{
			for (int i = 0; i < daysLabel.Length; i++)
			{
				daysLabel[i].color = normalColor;
			}
			for (int i = 0; i < hoursLabel.Length; i++)
			{
				hoursLabel[i].color = normalColor;
			}
		}
	}

	private PlanningFlight CreatePotentialFlight()
	{
		CurrentFlightGO = NGUITools.AddChild(rootFlights, flightPrefab);
		PlanningFlight pf = CurrentFlightGO.GetComponent<PlanningFlight>();
		pf.InitPotentialFlightData();
		return pf;
	}

	private Vector2 UpdatePosition()
	{
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);

		mPos = Input.mousePosition;
		mPos = uiCamera.GetComponent<Camera>().ScreenToWorldPoint(mPos);
		mPos = root.transform.InverseTransformVector(mPos);
		return mPos;
	}

	public void EndAll() {
		// Hides the tutorial and resets the detail flags. In the tutorial, it records the planning
		// state, then either starts the countdown and closes the step or goes to the next slide,
		// and finally steps back. Outside the tutorial, it reverses the fade bars, starts the
		// countdown only if the planning changed, and closes all popups.
		PlanningTuto t = FindObjectOfType<PlanningTuto>();
		if(t != null) {
			t.Hide();
		}

		API_AM_Info._fromIllust = false;
		API_AM_Info.readyToOpenDetails = true;
		
		if (API_AM_Info._isInTuto)
		{
			if (PlanningUpdated)
				TutoManager.SetPlanningState(PlanningUpdated);

			if (TutoManager._instance._isPlanningSet)
			{
				FindObjectOfType<TimerScriptNextPlane>().RunCountdown();
				TutoManager.CloseCurrent();
			}
			else
			{
				TutoManager._instance.GoToNextSlide(true);
			}
		}
		else
		{
			FindObjectOfType<FadeBars>().PlayTweenReverse(false);
			if (PlanningUpdated)
				FindObjectOfType<TimerScriptNextPlane>().RunCountdown();
		}
		if (!API_AM_Info._isInTuto)
		{
			AMPopupManager.CloseAllPopupWithoutAnimation(true);
			MainRouter.TutoButton.tuto = null;
		}
		else
		{
			GoBackward();
		}
	}

	public static void StopLoading()
	{
		if (instance.loader != null)
		{
			AMTools.DestroyIndicator(instance.loader.transform.parent.gameObject);
		}
	}

	public static Vector2 GetMousePos()
	{
		return instance.UpdatePosition();
	}

	public static Planning GetPlanning()
	{
		return instance.planning;
	}

	public static LineInfoAgenda GetLastLine()
	{
		return instance.lastLine;
	}

	public static Transform GetBottomLeftBorder()
	{
		return instance.bottomLeftBorder;
	}

	public static Transform GetTopRightBorder()
	{
		return instance.topRightBorder;
	}

	public static GameObject GetRoot()
	{
		return instance.root;
	}

	public static GameObject GetRootFlightAnchorTopLeft()
	{
		return instance.rootFlightAnchorTopLeft;
	}

	public static List<GameObject> GetLinesList()
	{
		return instance.linesList;
	}

	public static UITooltip GetDemandTooltip()
	{
		return instance.tooltipDemand;
	}

	public static Demand GetCurrentPlanePAX()
	{
		return instance.currentPlanePAX;
	}
}
