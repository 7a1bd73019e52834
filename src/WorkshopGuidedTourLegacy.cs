/*
 * Runs a legacy guided tour whose Start wires only step 0, which highlights workshopButton and
 * ends the tour on it. Two more routines use the "Shop" popup and WorkshopCat. The first waits for
 * item readiness, then offers every item row and its Btn child as targets with the confirm panel's
 * YES trigger. The second passes YES to SetNextRoutineEnd and NO to SetNextRoutine with index 1,
 * both with the shop's Close trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorkshopGuidedTourLegacy : GuidedTourLegacy
{
	public UIEventTrigger workshopButton;
	public BoutiqueUpdater boutiqueUpdater;
	public WorkshopCat workshopCat;

	protected override void Start ()
	{
		base.Start ();
		EventDelegate.Add (steps [0].Actions, OpenWorkshopStep);
		exitDelegate = new EventDelegate (this, "NextStepWithIndex");
		exitDelegate.parameters [0].value = 0;
	}

	public override void StartGuidedTour ()
	{
		if (initPosition) {
			InitStepPositionRoutine ();
			initPosition = false;
		}
		base.StartGuidedTour ();
	}

	public override void ReturnButtonUsed ()
	{
		//nothing
	}

	void InitStepPositionRoutine ()
	{
		// Offsets the single box once, e.g. button (10,20,0) and box (0,30,0) give (8,40,0).
		steps [0].positionBox = (workshopButton.transform.localPosition + steps [0].positionBox) * 0.8f;
	}
		
	void OpenWorkshopStep ()
	{
		// No second button exists here, so null is passed.
		StartCoroutine (SetStopButtonOnMenu (workshopButton.transform, null)); 
		StartCoroutine (SetNextRoutineEnd (workshopButton, -1));
	}

	void SelectItemStep ()
	{
		StartCoroutine (SelectItemCoroutine ());
	}

	IEnumerator SelectItemCoroutine ()
	{
		yield return StartCoroutine (WaitForPopup<BoutiqueUpdater> ("Shop", delegate(BoutiqueUpdater result) {
			boutiqueUpdater = result;
			// WorkshopCat.instance is read inside the callback, after the popup has been found.
			workshopCat = WorkshopCat.instance;
		}));
		// Yields once per frame until the category reports its items are ready, so the children
		// counted below are complete.
		while (!workshopCat.areItemsReady) {
			yield return null;
		}
		List<UIEventTrigger> itemsToSelect = new List<UIEventTrigger> ();
		UIEventTrigger itemBuy = workshopCat.transform.Find ("ConfirmPanel/Buy/YES").GetComponent<UIEventTrigger> ();
		// Adds two triggers per item, the row and its Btn child, so 3 items give 6 entries.
		for (int i = 0; i < workshopCat.itemsContainer.childCount; i++) {
			itemsToSelect.Add (workshopCat.itemsContainer.GetChild (i).GetComponent<UIEventTrigger> ());
			itemsToSelect.Add (workshopCat.itemsContainer.GetChild (i).Find ("Btn").GetComponent<UIEventTrigger> ());
		}
		StartCoroutine (SetNextRoutine (itemsToSelect, 0, itemBuy));
	}

	void OpenConfirmPanelStep ()
	{
		// Looks up the YES and NO triggers by the same fixed paths that SelectItemCoroutine uses.
		UIEventTrigger itemBuy = workshopCat.transform.Find ("ConfirmPanel/Buy/YES").GetComponent<UIEventTrigger> ();
		UIEventTrigger itemUnBuy = workshopCat.transform.Find ("ConfirmPanel/Buy/NO").GetComponent<UIEventTrigger> ();
		UIEventTrigger shopCloseButton = boutiqueUpdater.transform.Find ("Close").GetComponent<UIEventTrigger> ();
		StartCoroutine (SetNextRoutineEnd (itemBuy, 0, shopCloseButton));
		StartCoroutine (SetNextRoutine (1, itemUnBuy, 0, shopCloseButton));
	}
}
