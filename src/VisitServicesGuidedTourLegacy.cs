/*
 * Runs a two-step legacy guided tour. Step 0 highlights randDMenuButton, and step 1 ends on
 * servicesMenuButton with the manager's transitionPopupClose. Start wires each handler to its
 * step's Actions and sets the exit delegate to NextStepWithIndex with 0. The return button does
 * nothing.
 */
using UnityEngine;

public class VisitServicesGuidedTourLegacy : GuidedTourLegacy
{
	[Header("Visit services guide related")]
	public UIEventTrigger randDMenuButton;
	public UIEventTrigger servicesMenuButton;

	protected override void Start ()
	{
		base.Start ();
		EventDelegate.Add (steps [0].Actions, OpenRandDMenuStep);
		EventDelegate.Add (steps [1].Actions, OpenServicesStep);
		exitDelegate = new EventDelegate (this, "NextStepWithIndex");
		exitDelegate.parameters [0].value = 0;
	}

	public override void StartGuidedTour ()
	{
		// Both step boxes are offset once, on the first start only.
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
		// Each box is offset from randDMenuButton and scaled by 0.8, e.g. position (50,10,0) with
		// box (0,40,0) gives (40,40,0).
		steps [0].positionBox = (randDMenuButton.transform.localPosition + steps [0].positionBox) * 0.8f;
		steps [1].positionBox = (randDMenuButton.transform.localPosition + steps [1].positionBox) * 0.8f;
	}
		
	void OpenRandDMenuStep ()
	{
		// Each step passes its own button and the other menu button to SetStopButtonOnMenu.
		StartCoroutine (SetStopButtonOnMenu (randDMenuButton.transform, servicesMenuButton.transform)); 
		StartCoroutine (SetNextRoutine (randDMenuButton, -1));
	}

	void OpenServicesStep ()
	{
		StartCoroutine (SetStopButtonOnMenu (servicesMenuButton.transform, randDMenuButton.transform));
		StartCoroutine (SetNextRoutineEnd (servicesMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
	}
}
