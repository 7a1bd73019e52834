/*
 * Drives a two-step guided tour that points first at the planes menu button and then at the
 * maintenance button. Start attaches one handler to each step's actions and sets the exit delegate
 * to call NextStepWithIndex with 0. StartGuidedTour shifts the two step boxes once, on the first
 * call while initPosition is set, before the base tour begins.
 */
using UnityEngine;

public class MaintenanceGuidedTourLegacy : GuidedTourLegacy
{
	public UIEventTrigger avionsMenuButton;
	public UIEventTrigger maintenanceMenuButton;

	protected override void Start()
	{
		base.Start ();
		EventDelegate.Add (steps [0].Actions, this.OpenPlaneMenuStep);
		EventDelegate.Add (steps [1].Actions, this.OpenMaintenanceStep);
		exitDelegate = new EventDelegate(this, "NextStepWithIndex");
		exitDelegate.parameters[0].value = 0;
	}

	public override void StartGuidedTour () {
		if (initPosition) {
			InitStepPositionRoutine ();
			initPosition = false;
		}
		base.StartGuidedTour ();
	}

	public override void ReturnButtonUsed()
	{
	}

	void OpenPlaneMenuStep () {
		// The first button is the highlighted target and the second is passed alongside it; step 1
		// swaps the two.
		StartCoroutine (this.SetStopButtonOnMenu (avionsMenuButton.transform, maintenanceMenuButton.transform));
		StartCoroutine(this.SetNextRoutine(avionsMenuButton));
	}

	void OpenMaintenanceStep () {
		StartCoroutine (this.SetStopButtonOnMenu (maintenanceMenuButton.transform, avionsMenuButton.transform));
		// SetNextRoutineEnd is used because this is the tour's last step.
		StartCoroutine(this.SetNextRoutineEnd(maintenanceMenuButton, 0, avionsMenuButton));
	}

	/// <summary>
	/// Both boxes are offset from the planes button, not the maintenance button. Example: a local
	/// position of (100, 0, 0) and a box of (20, 10, 0) give (96, 8, 0).
	/// </summary>
	private void InitStepPositionRoutine() {
		this.steps[0].positionBox = (avionsMenuButton.transform.localPosition + this.steps[0].positionBox) * 0.8f;
		this.steps[1].positionBox = (avionsMenuButton.transform.localPosition + this.steps[1].positionBox) * 0.8f;
	}
}
