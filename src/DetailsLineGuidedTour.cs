/*
 * Drives a five-step tutorial that leads the player from the network menu into the line list
 * popup, then through a hub and a line to that line's management popup. Start appends one handler
 * to each step's Actions list, and each handler starts base-class coroutines that wait on specific
 * UI triggers. The popup component found in the hub step is kept in ligneListUpdater and read by
 * the later steps, so those steps rely on the hub step having run first. waitForLine records
 * whether the line step was entered from the hub step or from the management step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DetailsLineGuidedTour : GuidedTour {

	[Header("Line detail guide related")]
	public UIEventTrigger networkMenuButton;
	public UIEventTrigger networkManagementMenuButton;

	private LignesListUpdater ligneListUpdater;

	/// <summary>
	/// True when the line step follows the hub step and must wait for the line list to reload;
	/// ChooseManagementFees clears it, so a return to the line step reuses the lines already
	/// loaded.
	/// </summary>
	private bool waitForLine = true;

	protected override void Start () {
		base.Start ();

		// The steps list must hold at least five entries, or these lookups throw an index
		// exception.
		EventDelegate.Add(this.steps[0].Actions, OpenReseauMenuStep);
		EventDelegate.Add(this.steps[1].Actions, OpenLineListStep);
		EventDelegate.Add(this.steps[2].Actions, ChooseHubStep);
		EventDelegate.Add(this.steps[3].Actions, ChooseLigneStep);
		EventDelegate.Add(this.steps[4].Actions, ChooseManagementFees);

		// Bound to NextStepWithIndex with argument 0 and used as the tour's exit path.
		this.exitDelegate = new EventDelegate(this, "NextStepWithIndex");
		this.exitDelegate.parameters[0].value = 0;
	}

	public override void StartGuidedTour(){

		// initPosition makes the offset run only once; running it again would scale the already
		// shifted boxes a second time.
		if(initPosition){

			InitStepPositionRoutine();
			initPosition = false;

		}

		base.StartGuidedTour();

	}

	private void InitStepPositionRoutine(){


		// Example: a button at (100, 50, 0) and a box at (20, 10, 0) give (120, 60, 0) * 0.8 =
		// (96, 48, 0).
		this.steps[0].positionBox = (this.networkMenuButton.transform.localPosition + this.steps[0].positionBox) * 0.8f;
		this.steps[1].positionBox = (this.networkMenuButton.transform.localPosition + this.steps[1].positionBox) * 0.8f;
	}

	private void OpenReseauMenuStep(){

		StartCoroutine(SetStopButtonOnMenu(this.networkMenuButton.transform, this.networkManagementMenuButton.transform));			
		StartCoroutine(SetNextRoutine(this.networkMenuButton));
	}

	private void OpenLineListStep(){

		StartCoroutine(SetStopButtonOnMenu(this.networkManagementMenuButton.transform, this.networkMenuButton.transform));			


		StartCoroutine(SetNextRoutine(this.networkManagementMenuButton, 0, this.networkMenuButton));

	}

	private void ChooseHubStep(){
		waitForLine = true;
		StartCoroutine(ChooseHubRoutine());
	}

	private IEnumerator ChooseHubRoutine(){

		// Yielding on the nested coroutine holds this routine until the popup lookup finishes and
		// its callback has set ligneListUpdater.
		yield return StartCoroutine(WaitForPopup<LignesListUpdater>("Lignes liste", (LignesListUpdater result)=>{ligneListUpdater = result;}));
		while(ligneListUpdater._loading == true){
			yield return null;
		}

		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();
		foreach (GameObject go in ligneListUpdater.hubs) {
			eventTrigger.Add(go.GetComponent<UIEventTrigger>());
		}
		// Every hub trigger goes in as one list, with the popup's Close trigger passed alongside
		// argument 0.
		StartCoroutine(SetNextRoutine(eventTrigger, 0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));

	}

	private void ChooseLigneStep(){
		StartCoroutine(ChooseLigneRoutine());
	}

	private IEnumerator ChooseLigneRoutine(){
		StartCoroutine(SetExitRoutine(2, ligneListUpdater.hubContainer.transform.GetChild(0).GetComponent<UIEventTrigger>()));
		StartCoroutine(SetExitRoutine(0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));

		if(waitForLine){
			// Waits for a load to start and then to end, so the lines read below belong to the hub
			// just chosen rather than to the previous list.
			while(ligneListUpdater._loading == false){
				yield return null;
			}
			while(ligneListUpdater._loading == true){
				yield return null;
			}
		}
		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();
		List<UIEventTrigger> eventTrigger2 = new List<UIEventTrigger>();

		foreach (GameObject go in ligneListUpdater.lines) {
			eventTrigger2.Add(go.GetComponent<UIEventTrigger>());
			eventTrigger.Add(go.transform.Find("Gerer").GetComponent<UIEventTrigger>());
		}

		// Each line's "Gerer" child is passed with 4, while the line rows themselves are passed to
		// SetNextRoutineEnd.
		StartCoroutine(SetNextRoutine(4, eventTrigger));
		StartCoroutine(SetNextRoutineEnd(eventTrigger2));

	}

	private void ChooseManagementFees(){
		waitForLine = false;

		StartCoroutine(SetExitRoutine(2, ligneListUpdater.hubContainer.transform.GetChild(0).GetComponent<UIEventTrigger>()));
		StartCoroutine(SetExitRoutine(0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
		StartCoroutine(SetExitRoutine(3, ligneListUpdater.lastLineClicked.transform.Find("Gerer").GetComponent<UIEventTrigger>()));

		StartCoroutine(SetNextRoutineEnd(ligneListUpdater.lastLineClicked.GetComponent<UIEventTrigger>()));

		StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/BuyPlane").GetComponent<UIEventTrigger>()));					
		StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/Schedule").GetComponent<UIEventTrigger>()));					

		var scale = ligneListUpdater.transform.localScale;
		// The HD offset is exactly twice the SD one. The box lands at (popup local position +
		// offset) * updater scale + updater position; for example, a popup at (10, 20) with the SD
		// offset, a scale of 1 and the updater at the origin gives (-291.5905, -90).
		Vector3 planePosition = AMTools.isHD ? new Vector3(-603.181f, -220f, 0f) : new Vector3(-301.5905f, -110f, 0f);
		var planPosition = ligneListUpdater.transform.Find("PopupList").transform.localPosition;
		var planePosition2 = ligneListUpdater.transform.localPosition;
		Vector3 positionBox3 = Vector3.zero;
		positionBox3.x = (planPosition.x + planePosition.x) * scale.x + planePosition2.x;
		positionBox3.y = (planPosition.y + planePosition.y) * scale.y + planePosition2.y;
		// Overwrites the box of the step at stepIndex each time this handler runs.
		this.steps[stepIndex].positionBox = positionBox3;

		StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/Rating").GetComponent<UIEventTrigger>()));

		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();
		foreach (GameObject go in ligneListUpdater.lines) {
			// The clicked line is skipped here because its own triggers are registered above.
			if(ligneListUpdater.lastLineClicked != go){
				eventTrigger.Add(go.GetComponent<UIEventTrigger>());
				eventTrigger.Add(go.transform.Find("Gerer").GetComponent<UIEventTrigger>());
			}
		}

		StartCoroutine(SetNextRoutine(4, eventTrigger));
	}
}
