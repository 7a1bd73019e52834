/*
 * Drives a guided tour that leads the user from the planes menu to the aircraft list and onto a
 * plane. Start binds step actions by index: the first two hook the menu buttons, while steps 2 and
 * 3 share one handler. That handler waits for the aircraft list popup to finish loading, then
 * passes its plane rows, details buttons and close button to the tour routines. The list updater
 * found in that wait is kept in a field for the later trigger routine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DetailsAircraftGuidedTour : GuidedTour {

	[Header("Details aircraft guide related")]

	public UIEventTrigger avionsMenuButton;
	public UIEventTrigger listPlanesMenuButton;

	/// <summary>
	/// Set by the popup callback in SelectPlaneRoutine and null until that wait completes.
	/// </summary>
	private AircraftsListUpdater aircraftListUpdater;

	protected override void Start () {

		base.Start ();

		// Assumes steps holds at least four entries.
		EventDelegate.Add(this.steps[0].Actions, OpenPlaneMenuStep);
		EventDelegate.Add(this.steps[1].Actions, OpenListPlaneStep);
		EventDelegate.Add(this.steps[2].Actions, ()=>{SelectPlaneStep(true);});
		EventDelegate.Add(this.steps[3].Actions, ()=>{SelectPlaneStep(false);});

		// Exiting invokes NextStepWithIndex by name with 0 as its one argument, so that method
		// must keep its name and parameter.
		this.exitDelegate = new EventDelegate(this, "NextStepWithIndex");
		this.exitDelegate.parameters[0].value = 0;

	}

	public override void StartGuidedTour(){

		// Clearing initPosition keeps the box offsets from being shifted again on every restart.
		if(initPosition){

			InitStepPositionRoutine();
			initPosition = false;

		}

		base.StartGuidedTour();

	}

	private void InitStepPositionRoutine(){

		// For example, a button at x=100 and a box at x=50 gives (100+50)*0.8 = 120; both steps
		// anchor to the avions button.
		this.steps[0].positionBox = (this.avionsMenuButton.transform.localPosition + this.steps[0].positionBox) * 0.8f;
		this.steps[1].positionBox = (this.avionsMenuButton.transform.localPosition + this.steps[1].positionBox) * 0.8f;

	}

	private void OpenPlaneMenuStep(){

		StartCoroutine(SetStopButtonOnMenu(this.avionsMenuButton.transform, this.listPlanesMenuButton.transform));			
		StartCoroutine(SetNextRoutine(this.avionsMenuButton));
	}

	private void OpenListPlaneStep(){

		StartCoroutine(SetStopButtonOnMenu(this.listPlanesMenuButton.transform, this.avionsMenuButton.transform));

		if(HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened()){
			Debug.Log("THIS ONE");
			StartCoroutine(SetNextRoutine(this.listPlanesMenuButton, 0, this.avionsMenuButton));
		}
		else {
			Debug.Log("OR THIS ONE?");
			StartCoroutine(SetNextRoutine(3, this.listPlanesMenuButton, 0, this.avionsMenuButton));
		}
	}

	/// <summary>
	/// wait is only logged; steps 2 and 3 differ only by stepIndex, checked later.
	/// </summary>
	private void SelectPlaneStep(bool wait = true){
		Debug.Log("SELECTE PLANE STEP WITH WAIT:"+wait);

		StartCoroutine(SelectPlaneRoutine());
	}

	private IEnumerator SelectPlaneRoutine(){
		yield return StartCoroutine(WaitForPopup<AircraftsListUpdater>("Aircrafts List", (AircraftsListUpdater result)=>{aircraftListUpdater = result;}));
		while(aircraftListUpdater._loading == true){
			yield return null;
		}

		SelectPlaneTrigger();
	}

	private void SelectPlaneTrigger(){
		StartCoroutine(SelectPlaneTriggerRoutine());
	}

	private IEnumerator SelectPlaneTriggerRoutine(){

		while(aircraftListUpdater._loading == true){
			yield return null;
		}

		List<UIEventTrigger> eventTriggers = new List<UIEventTrigger>();
		Debug.Log("AIRCRAFT LIST:"+aircraftListUpdater.planes.Count);
		// Each plane adds two triggers, the row itself and its Parent/Details child.
		foreach (GameObject go in aircraftListUpdater.planes) {
			eventTriggers.Add(go.GetComponent<UIEventTrigger>());
			eventTriggers.Add(go.transform.Find("Parent/Details").GetComponent<UIEventTrigger>());
		}

		StartCoroutine(SetNextRoutineEnd(eventTriggers, 0, aircraftListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));

		// The hamburger button gets the other step's index: step 3 passes 2 and step 2 passes 3.
		if(stepIndex == 3){
			StartCoroutine(SetNextRoutine(2, aircraftListUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, this.avionsMenuButton));
		}
		else if(stepIndex == 2) {
			StartCoroutine(SetNextRoutine(3, aircraftListUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, this.avionsMenuButton));
		}
	}

}
