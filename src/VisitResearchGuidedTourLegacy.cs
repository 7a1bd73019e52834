/*
 * Runs a two-step legacy guided tour. Start hooks one handler onto each of steps 0 and 1 and
 * points the exit delegate at NextStepWithIndex(0). Step 0 targets randDMenuButton through
 * SetNextRoutine, and step 1 ends the tour on researchAndDevelopmentMenuButton with the manager's
 * transitionPopupClose. The return button is ignored.
 */
using UnityEngine;

public class VisitResearchGuidedTourLegacy : GuidedTourLegacy
{
	[Header("Visit research guide related")]
	public UIEventTrigger randDMenuButton;
	public UIEventTrigger researchAndDevelopmentMenuButton;

	protected override void Start ()
	{
		base.Start ();
		EventDelegate.Add (steps [0].Actions, OpenRandDMenuStep);
		EventDelegate.Add (steps [1].Actions, OpenResearchAndDevelopmentStep);
		// The delegate binds the method by name and fixes its first parameter to 0.
		exitDelegate = new EventDelegate (this, "NextStepWithIndex");
		exitDelegate.parameters [0].value = 0;
	}

	public override void StartGuidedTour ()
	{
		// initPosition limits the offset to the first start, so repeated starts do not compound
		// it.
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
		// The box is shifted by the button's local position and scaled by 0.8, e.g. button
		// (100,0,0) and box (20,50,0) give (96,40,0).
		steps [0].positionBox = (randDMenuButton.transform.localPosition + steps [0].positionBox) * 0.8f;
		steps [1].positionBox = (randDMenuButton.transform.localPosition + steps [1].positionBox) * 0.8f;
	}
		
	void OpenRandDMenuStep ()
	{
		StartCoroutine (SetStopButtonOnMenu (randDMenuButton.transform, researchAndDevelopmentMenuButton.transform)); 
		StartCoroutine (SetNextRoutine (randDMenuButton, -1));
	}

	void OpenResearchAndDevelopmentStep ()
	{
		StartCoroutine (SetStopButtonOnMenu (researchAndDevelopmentMenuButton.transform, randDMenuButton.transform));
		StartCoroutine (SetNextRoutineEnd (researchAndDevelopmentMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
	}
}
