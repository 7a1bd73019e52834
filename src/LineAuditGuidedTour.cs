/*
 * Runs a six-step guided tour that leads the player from the network menu, through the line-list
 * popup and a chosen line, to the audit button of the rating popup. Start binds one handler to
 * each entry of steps by index, so steps needs at least six entries, and that order sets the flow.
 * ChooseHubRoutine finds the line-list popup and stores it in ligneListUpdater, and the line,
 * management and audit handlers read that field, so they depend on the hub step having run first.
 * The waitForLine flag is shared between the hub, line and management steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LineAuditGuidedTour : GuidedTour {

	[Header("Line audit guide related")]
	public UIEventTrigger networkMenuButton;
	public UIEventTrigger networkManagementMenuButton;

	LignesListUpdater ligneListUpdater;

	RatingManagerUpdater ratingManagerUpdater;

	/// <summary>
	/// Set true by the hub step and false by the management step, so if the line step runs again
	/// after management it skips waiting for a new loading cycle.
	/// </summary>
	bool waitForLine = true;

	protected override void Start()
	{		
		base.Start();

		EventDelegate.Add(steps[0].Actions, OpenReseauMenuStep);		
		EventDelegate.Add(steps[1].Actions, OpenLineListStep);		
		EventDelegate.Add(steps[2].Actions, ChooseHubStep);
		EventDelegate.Add(steps[3].Actions, ChooseLigneStep);
		EventDelegate.Add(steps[4].Actions, ChooseManagementFees);
		EventDelegate.Add(steps[5].Actions, PushAuditButtonStep);

		// The exit delegate calls NextStepWithIndex on this component with its first parameter
		// fixed at 0.
		exitDelegate = new EventDelegate(this, "NextStepWithIndex");
		exitDelegate.parameters[0].value = 0;
	}

	public override void StartGuidedTour()
	{
		// initPosition is cleared after the first call, so the offsets below are applied only
		// once; applying them again would move the boxes a second time.
		if(initPosition)
		{
			InitStepPositionRoutine();
			initPosition = false;
		}

		base.StartGuidedTour();
	}

	void InitStepPositionRoutine()
	{
		// The box offset is added to the menu button's local position and the sum is scaled by
		// 0.8, for example button (100, 50) and offset (20, 10) give (96, 48).
		steps[0].positionBox = (networkMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
		steps[1].positionBox = (networkMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
	}

	void OpenReseauMenuStep()
	{
		StartCoroutine(SetStopButtonOnMenu(networkMenuButton.transform, networkManagementMenuButton.transform));
		StartCoroutine(SetNextRoutine(networkMenuButton, -1));
	}

	void OpenLineListStep()
	{
		StartCoroutine(SetStopButtonOnMenu(networkManagementMenuButton.transform, networkMenuButton.transform));
		StartCoroutine(SetNextRoutine(networkManagementMenuButton, 0, networkMenuButton));
	}

	void ChooseHubStep()
	{
		waitForLine = true;
		StartCoroutine(ChooseHubRoutine());	
	}

	IEnumerator ChooseHubRoutine()
	{
		// The callback stores the popup WaitForPopup finds, and the yield holds this routine until
		// that search ends, so ligneListUpdater is set before it is read.
		yield return StartCoroutine(WaitForPopup<LignesListUpdater>("Lignes liste", result => ligneListUpdater = result));

		while(ligneListUpdater._loading)
			yield return null;

		
		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();
		
		foreach(GameObject go in ligneListUpdater.hubs)
		{
			eventTrigger.Add(go.GetComponent<UIEventTrigger>());
		}


		StartCoroutine(SetNextRoutine(eventTrigger, 0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
	}

	void ChooseLigneStep()
	{		
		StartCoroutine(ChooseLigneRoutine());
	}

	IEnumerator ChooseLigneRoutine()
	{
		StartCoroutine(SetExitRoutine(2, ligneListUpdater.hubContainer.transform.GetChild(0).GetComponent<UIEventTrigger>()));
		StartCoroutine(SetExitRoutine(0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));

		// Waits for loading to start and then to finish; checking only for the end could pass at
		// once, before the hub click has begun reloading the lines.
		if(waitForLine)
		{
			while(!ligneListUpdater._loading)
				yield return null;


			while(ligneListUpdater._loading)
				yield return null;
		}

		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();
		List<UIEventTrigger> eventTrigger2 = new List<UIEventTrigger>();

		foreach(GameObject go in ligneListUpdater.lines)
		{
			eventTrigger2.Add(go.GetComponent<UIEventTrigger>());
			eventTrigger.Add(go.transform.Find("Gerer").GetComponent<UIEventTrigger>());
		}

		// Each line row and its Gerer child are passed in separate lists with different indices, 5
		// and 4.
		StartCoroutine(SetNextRoutine(5, eventTrigger2));
		StartCoroutine(SetNextRoutine(4, eventTrigger));
	}

	void ChooseManagementFees()
	{	
		waitForLine = false;

		StartCoroutine(SetExitRoutine(2, ligneListUpdater.hubContainer.transform.GetChild(0).GetComponent<UIEventTrigger>()));
		StartCoroutine(SetExitRoutine(0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
		// lastLineClicked must already be set by the list, since this exit and the triggers and
		// position below all read it.
		StartCoroutine(SetExitRoutine(3, ligneListUpdater.lastLineClicked.transform.Find("Gerer").GetComponent<UIEventTrigger>()));

		StartCoroutine(SetNextRoutine(5, ligneListUpdater.lastLineClicked.GetComponent<UIEventTrigger>()));
		StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/BuyPlane").GetComponent<UIEventTrigger>()));
		StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/Schedule").GetComponent<UIEventTrigger>()));

		// compute position and change steps position correctly
		Vector3 scale = ligneListUpdater.transform.localScale;
		Vector3 boxSize = AMTools.isHD ? new Vector3(603.181f, 220.0f, 0.0f) : new Vector3(301.5905f, 110.0f, 0.0f);

		Vector3 audit = ligneListUpdater.transform.Find("PopupList").transform.localPosition;

		Vector3 position = ligneListUpdater.transform.localPosition;

		Vector3 s = Vector3.zero;
		
		// The popup offset minus the box size is scaled and shifted by the list's position, for
		// example audit.x 400, SD width 301.5905, scale 0.5 and position 10 give 59.20475; z stays
		// 0.
		s.x = ((audit.x - boxSize.x) * scale.x) + position.x;
		s.y = ((audit.y - boxSize.y) * scale.y) + position.y;

		steps[stepIndex].positionBox = s;

		StartCoroutine(SetNextRoutine(5, ligneListUpdater.transform.Find("PopupList/Rating").GetComponent<UIEventTrigger>()));
		
		List<UIEventTrigger> eventTriggerEnd = new List<UIEventTrigger>();

		// Collects the row and Gerer triggers of every line except the last one clicked.
		foreach(GameObject go in ligneListUpdater.lines)
		{
			if(ligneListUpdater.lastLineClicked != go)
			{
				eventTriggerEnd.Add(go.GetComponent<UIEventTrigger>());
				eventTriggerEnd.Add(go.transform.Find("Gerer").GetComponent<UIEventTrigger>());
			}
		}	
		
		StartCoroutine(SetNextRoutine(4, eventTriggerEnd));	
	}

	void PushAuditButtonStep()
	{
		StartCoroutine(PushAuditButtonRoutine());	
	}

	IEnumerator PushAuditButtonRoutine()
	{
		yield return StartCoroutine(WaitForPopup<RatingManagerUpdater>("Rating Manager", result => ratingManagerUpdater = result));

		while(ratingManagerUpdater._loading)
			yield return null;
		
		List<UIEventTrigger> exitEventTrigger = new List<UIEventTrigger>();
		exitEventTrigger.Add(ratingManagerUpdater.transform.FindChild("Vente").GetComponent<UIEventTrigger>());
		exitEventTrigger.Add(ratingManagerUpdater.transform.FindChild("Flights").GetComponent<UIEventTrigger>());
		exitEventTrigger.Add(ratingManagerUpdater._bottom.transform.GetChild(0).transform.FindChild("Valider").transform.GetComponent<UIEventTrigger>());
		exitEventTrigger.Add(ratingManagerUpdater._bottom.transform.GetChild(0).transform.FindChild("Simul").transform.GetComponent<UIEventTrigger>());
		exitEventTrigger.Add(ratingManagerUpdater._bottom.transform.GetChild(0).transform.FindChild("SimulPlus").transform.GetComponent<UIEventTrigger>());


		// The Audit button, index 3 and the Close button are passed together, while the other
		// rating buttons go in a separate list.
		StartCoroutine(SetNextRoutineEnd(ratingManagerUpdater.transform.FindChild("Audit").GetComponent<UIEventTrigger>(), 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
		StartCoroutine(SetNextRoutineEnd(exitEventTrigger));

	}	
}
