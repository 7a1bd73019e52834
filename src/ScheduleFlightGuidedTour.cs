/*
 * Guides the player through scheduling a flight in five steps bound in Start: open the schedule
 * menu, choose in the hub, plane and line agenda popups, then the planning popup. Each popup step
 * waits for its popup through WaitForPopup, lets its loading finish, and hands its buttons to the
 * base class's SetNextRoutine. The tour stops when the planning-saved event fires; ScheduleLine
 * subscribes to that event before it opens the last popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScheduleFlightGuidedTour : GuidedTour 
{	
	#region schedule flight guide related

	[Header ("Schedule flight guide related")]
	public UIEventTrigger scheduleMenuButton;

	private HubAgendaProgUpdater hubAgendaProgUpdater;

	private PlaneAgendaProgUpdater planeAgendaProgUpdater;

	private LineAgendaProgUpdater lineAgendaProgUpdater;

	private AircraftPlanningUpdater aircraftPlanningUpdater;

	#endregion


	protected override void Start ()
	{
		base.Start ();

		// steps needs at least five entries, or these lines throw.
		EventDelegate.Add( steps[0].Actions, this.OpenScheduleMenuStep );
		EventDelegate.Add( steps[1].Actions, this.ChooseHub );
		EventDelegate.Add( steps[2].Actions, this.ChoosePlane );
		EventDelegate.Add( steps[3].Actions, this.ChooseLine );
		EventDelegate.Add( steps[4].Actions, this.ScheduleLine );

		// The target is resolved from the string NextStepWithIndex, so renaming that method breaks
		// this only at run time.
		exitDelegate = new EventDelegate( this, "NextStepWithIndex");
		exitDelegate.parameters[0].value = 0;
	}

	public override void StartGuidedTour()
	{
		if (initPosition)
		{
			InitStepPositionRoutine();
			initPosition = false;
		}
		
		base.StartGuidedTour();
	}

	/// <summary>
	/// Only the first box is offset here: a menu button at (0,-200,0) and a box at (0,50,0) give
	/// (0,-150,0)*0.8 = (0,-120,0).
	/// </summary>
	void InitStepPositionRoutine()
	{
		// Taking computue to put message in right place
		steps[0].positionBox = (scheduleMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
	}

	#region choose hub step-
	private void OpenScheduleMenuStep()
	{
		StartCoroutine( SetStopButtonOnMenu(scheduleMenuButton.transform,scheduleMenuButton.transform) );
		StartCoroutine( SetNextRoutine(scheduleMenuButton, -1, (UIEventTrigger)null) ); 
	}


	private void ChooseHub()
	{
		StartCoroutine( ChooseHubRoutine() );
	}

	private IEnumerator ChooseHubRoutine()
	{
		// Unlike the other popups, the hub list is read only after _loading has turned true and
		// then false again, so a load that has not started yet is not taken for a finished one.
		yield return StartCoroutine(WaitForPopup<HubAgendaProgUpdater>("Hub Agenda",(result) =>
		{
			hubAgendaProgUpdater = result;
		})); 

		// Waiting for loading
		while(!hubAgendaProgUpdater._loading)
		{
			yield return null;
		}
		
		// Waiting for loading to stops
		while(hubAgendaProgUpdater._loading)
		{
			yield return null;
		}


		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();

		foreach (GameObject go in hubAgendaProgUpdater.hubs)
		{
			eventTrigger.Add(go.GetComponent<UIEventTrigger>());
		}

		StartCoroutine( SetNextRoutine(eventTrigger, 0, hubAgendaProgUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()) );
	}

	#endregion

	#region choose plane step

	private void ChoosePlane()
	{
		StartCoroutine( ChoosePlaneRoutine() );
	}

	private IEnumerator ChoosePlaneRoutine()
	{
		yield return StartCoroutine( WaitForPopup<PlaneAgendaProgUpdater>("Plane Agenda",(result) =>
		{
			planeAgendaProgUpdater = result;
		})); 

		while(planeAgendaProgUpdater._loading)
		{
			yield return null;
		}
		
		// Plane list and close build 
		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();

		foreach (GameObject go in planeAgendaProgUpdater.planes)
		{
			eventTrigger.Add(go.GetComponent<UIEventTrigger>());
		}

		// Two routines run together: one for the plane buttons with 0 and Close, and one for a
		// null trigger with 1 and ButtonChangeHub.
		StartCoroutine( SetNextRoutine(eventTrigger, 0, planeAgendaProgUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()) );
	
		// Adding change hub
		StartCoroutine( SetNextRoutine((UIEventTrigger)null, 1, planeAgendaProgUpdater.transform.Find("ButtonChangeHub").GetComponent<UIEventTrigger>()) );
	
	}

	#endregion

	#region choose line step

	private void ChooseLine()
	{
		StartCoroutine( ChooseLineRoutine() );
	}

	private IEnumerator ChooseLineRoutine()
	{
		yield return StartCoroutine(WaitForPopup<LineAgendaProgUpdater>("Line Agenda",(result) =>
		{
			lineAgendaProgUpdater = result;
		})); 
		
		while(lineAgendaProgUpdater._loading)
		{
			yield return null;
		}
		
		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();
		
		foreach (GameObject go in lineAgendaProgUpdater.listLineInstance)
		{
			// Each line row is made clickable through its ForeGround child, not through the row
			// itself.
			eventTrigger.Add(go.transform.Find("ForeGround").GetComponent<UIEventTrigger>());
		}
		
		StartCoroutine( SetNextRoutine(eventTrigger, 2, lineAgendaProgUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()) );
	}


	/// <summary>
	/// Starts three routines at once, pairing the three WarningPanel buttons with 2, 3 and 4.
	/// lineAgendaProgUpdater must already have been set by ChooseLine.
	/// </summary>
	public void LowCapacityLine()
	{
		// Handling various case in which the displayed line does not allow computing 
		StartCoroutine( SetNextRoutine(2, lineAgendaProgUpdater.transform.Find("WarningPanel/ChangerAvionButton").GetComponent<UIEventTrigger>()) );
		StartCoroutine( SetNextRoutine(3, lineAgendaProgUpdater.transform.Find("WarningPanel/ChangerLigneButton").GetComponent<UIEventTrigger>()) );
		StartCoroutine( SetNextRoutine(4, lineAgendaProgUpdater.transform.Find("WarningPanel/ModiferPlanningButton").GetComponent<UIEventTrigger>()) );
	}

	#endregion

	#region validate schedule step

	private void ScheduleLine()
	{
		// The handler is subscribed before the popup opens, so a save made during this step is
		// caught.
		AM.API.Planning.OnAircraftPlanningSaved += ScheduleLineSucess;
		StartCoroutine( ScheduleLineRoutine() );
	}

	private IEnumerator ScheduleLineRoutine()
	{
		yield return StartCoroutine( WaitForPopup<AircraftPlanningUpdater>("Planning Agenda",(result) =>
		{
			aircraftPlanningUpdater = result;
		}));
		
		while(aircraftPlanningUpdater._loading)
		{
			yield return null;
		}

		// Only an exit routine with 3 and Close is set up here; the tour's Stop call comes from
		// ScheduleLineSucess.
		StartCoroutine( SetExitRoutine(3, aircraftPlanningUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()) );
	}

	/// <summary>
	/// Stops the tour and unsubscribes, so later planning saves no longer reach this tour.
	/// </summary>
	private void ScheduleLineSucess(APIJSON.PLANNING.PlanningAdd planningAdd, FlightInfo info)
	{
		Stop();
		AM.API.Planning.OnAircraftPlanningSaved -= ScheduleLineSucess;
	}

	#endregion
}
