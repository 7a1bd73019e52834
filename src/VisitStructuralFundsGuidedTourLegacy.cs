/*
 * Runs a four-step legacy guided tour: administration menu, finance menu, the resume button, then
 * the structural funds figure inside the popup. Start attaches one handler per step and sets the
 * exit delegate to NextStepWithIndex(0). On the first start, the boxes of steps 0 and 1 are offset
 * from administrationMenuButton. The last step waits for the "Resume Financier" popup and finds
 * its structural funds trigger and Close trigger by child path, then ends the tour there.
 */
using UnityEngine;
using System.Collections;

public class VisitStructuralFundsGuidedTourLegacy : GuidedTourLegacy
{
	public UIEventTrigger administrationMenuButton;
	public UIEventTrigger financeMenuButton;
	public UIEventTrigger resumeFinancierButton;
	ResumeFinancierUpdater resumeFinancierUpdater;

	void Start ()
	{
		base.Start ();
		EventDelegate.Add (steps [0].Actions, OpenAdministrationMenuStep);
		EventDelegate.Add (steps [1].Actions, OpenFinanceMenuStep);
		EventDelegate.Add (steps [2].Actions, OpenResumePopupStep);
		EventDelegate.Add (steps [3].Actions, OpenStructuralFundsStep);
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
		// Return pressed during step 2 makes the same NextStepWithIndex(0) call as the exit
		// delegate; at other steps it is ignored.
		if(stepIndex == 2)
			NextStepWithIndex (0);
	}

	void InitStepPositionRoutine ()
	{
		// E.g. button (100,0,0) with box (20,50,0) gives (96,40,0).
		steps [0].positionBox = (administrationMenuButton.transform.localPosition + steps [0].positionBox) * 0.8f;
		steps [1].positionBox = (administrationMenuButton.transform.localPosition + steps [1].positionBox) * 0.8f;
	}

	void OpenAdministrationMenuStep ()
	{
		StartCoroutine (SetStopButtonOnMenu (administrationMenuButton.transform, financeMenuButton.transform)); 
		StartCoroutine (SetNextRoutine (administrationMenuButton, -1));
	}

	void OpenFinanceMenuStep ()
	{
		StartCoroutine (SetStopButtonOnMenu (financeMenuButton.transform, resumeFinancierButton.transform)); 
		// Step 1 waits on the finance button with the manager's transitionPopupClose as its close
		// trigger.
		StartCoroutine (SetNextRoutine (financeMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
	}

	void OpenResumePopupStep ()
	{
		// Reuses step 1's stop-button pair, but waits on the resume button with
		// financeTransitionPopupClose.
		StartCoroutine (SetStopButtonOnMenu (financeMenuButton.transform, resumeFinancierButton.transform));
		StartCoroutine (SetNextRoutine (resumeFinancierButton, 0, GuidedTourManagerLegacy.instance.financeTransitionPopupClose));
	}

	void OpenStructuralFundsStep ()
	{
		StartCoroutine (OpenStructuralFundsCoroutine ());
	}
		
	IEnumerator OpenStructuralFundsCoroutine ()
	{
		// The callback stores the found updater, and the lookups below need that value, so they
		// run only after the wait completes.
		yield return StartCoroutine (WaitForPopup<ResumeFinancierUpdater>("Resume Financier", delegate(ResumeFinancierUpdater result) {
			resumeFinancierUpdater = result;
		}));
		// The hierarchy path is fixed, so renaming any of those children makes Find return null
		// and the GetComponent call fail.
		UIEventTrigger structFunds = resumeFinancierUpdater.transform.Find ("Panel/Finances/Figures/TresoStructurelle/TresoStruct").GetComponent<UIEventTrigger> ();
		StartCoroutine (SetNextRoutineEnd (structFunds, 0, resumeFinancierUpdater.transform.Find ("Close").GetComponent<UIEventTrigger> ()));
	}
}
