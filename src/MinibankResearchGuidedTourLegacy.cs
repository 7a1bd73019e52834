/*
 * Drives a six-step guided tour through the research popup, from its menu button to a research
 * item in the list. Start binds one handler per step, and each handler starts coroutines that set
 * which UI triggers advance or exit the tour. Steps 2 onward use the ResearchUpdater popup, which
 * is found through WaitForPopup when the field is null and then cached. Steps 4 and 5 read the
 * cached field directly, so they depend on step 2 or 3 having set it. The layout depends on
 * HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened, which picks different step numbers for large
 * and small screens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MinibankResearchGuidedTourLegacy : GuidedTourLegacy
{
	public UIEventTrigger randDMenuButton;
	public UIEventTrigger researchAndDevelopmentMenuButton;
	public ResearchUpdater researchUpdater;

	protected override void Start()
	{
		base.Start ();
		EventDelegate.Add (steps [0].Actions, this.OpenRandDMenuStep);
		EventDelegate.Add (steps [1].Actions, this.OpenResearchAndDevelopmentStepBuy);
		EventDelegate.Add (steps [2].Actions, this.SelectCategoryGeneralStep);
		EventDelegate.Add (steps [3].Actions, this.OpenMenuStep);
		EventDelegate.Add (steps [4].Actions, this.BuyServiceStep);
		EventDelegate.Add (steps [5].Actions, this.BuyServiceStep2);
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
		// Steps 2 to 5 take place inside the research popup, so the return button sends the tour
		// back to step 0. In steps 0 and 1 it does nothing.
		if (stepIndex == 2 || stepIndex == 3 || stepIndex == 4 || stepIndex == 5)
			NextStepWithIndex (0);
	}

	private void InitStepPositionRoutine() {
		// Both boxes are offset from the research menu button and then scaled by 0.8. Example:
		// (50, 20, 0) plus (10, 0, 0) gives (48, 16, 0).
		this.steps[0].positionBox = (randDMenuButton.transform.localPosition + this.steps[0].positionBox) * 0.8f;
		this.steps[1].positionBox = (randDMenuButton.transform.localPosition + this.steps[1].positionBox) * 0.8f;
	}

	void OpenRandDMenuStep () {
		StartCoroutine (this.SetStopButtonOnMenu (randDMenuButton.transform, researchAndDevelopmentMenuButton.transform));
		StartCoroutine(this.SetNextRoutine(randDMenuButton));
	}

	void OpenResearchAndDevelopmentStepBuy () {
		StartCoroutine (this.SetStopButtonOnMenu (researchAndDevelopmentMenuButton.transform, randDMenuButton.transform));
		// Only the small-screen branch passes a leading step number (3).
		if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened ())
			StartCoroutine(this.SetNextRoutine(researchAndDevelopmentMenuButton, 0, randDMenuButton));
		else
			StartCoroutine(this.SetNextRoutine(3, researchAndDevelopmentMenuButton, 0, randDMenuButton));
	}

	void SelectCategoryGeneralStep() {
		StartCoroutine (SelectCategoryGeneralRoutine ());
	}

    IEnumerator SelectCategoryGeneralRoutine () {
        if (researchUpdater == null) {
            // Waits for the popup identified by "R&D" and caches it for later steps.
            yield return StartCoroutine (this.WaitForPopup<ResearchUpdater> ("R&D", (ResearchUpdater result) => {
                this.researchUpdater = result;
            }));
        }
        // The four other category buttons act as exit triggers with index 2.
        List<UIEventTrigger> exitList = new List<UIEventTrigger> ();
        exitList.Add (researchUpdater.Btns.Find ("Accueil").GetComponent<UIEventTrigger> ());
        exitList.Add (researchUpdater.Btns.Find ("service").GetComponent<UIEventTrigger> ());
        exitList.Add (researchUpdater.Btns.Find ("avions").GetComponent<UIEventTrigger> ());
        exitList.Add (researchUpdater.Btns.Find ("cargo").GetComponent<UIEventTrigger> ());
		// The leading number is 4 when the hamburger menu fits opened and 5 otherwise.
		if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened ())
			StartCoroutine (SetNextRoutine(4, researchUpdater.Btns.Find ("general").GetComponent<UIEventTrigger> (), 2, exitList));
		else
			StartCoroutine (SetNextRoutine(5, researchUpdater.Btns.Find ("general").GetComponent<UIEventTrigger> (), 2, exitList));

		// Closing the popup exits to step 0. The hamburger button is also registered with 3 so
		// that step 3 can be reached.
		StartCoroutine (SetExitRoutine (0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger> ()));
		StartCoroutine (SetNextRoutine (3, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger> (), 0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger> ()));
    }

	void OpenMenuStep() {
        StartCoroutine(OpenMenuRoutine());
	}

	IEnumerator OpenMenuRoutine () {
        if (researchUpdater == null) {
            yield return StartCoroutine(this.WaitForPopup<ResearchUpdater>("R&D", (ResearchUpdater result) => {
                this.researchUpdater = result;
            }));
        }
        // Registers the hamburger button with 2, and the close button as the alternative with 0.
        StartCoroutine(SetNextRoutine(2, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

	void BuyServiceStep () {
		// This list is the same one built in SelectCategoryGeneralRoutine and BuyServiceStep2.
		List<UIEventTrigger> exitList = new List<UIEventTrigger> ();
		exitList.Add (researchUpdater.Btns.Find ("Accueil").GetComponent<UIEventTrigger> ());
		exitList.Add (researchUpdater.Btns.Find ("service").GetComponent<UIEventTrigger> ());
		exitList.Add (researchUpdater.Btns.Find ("avions").GetComponent<UIEventTrigger> ());
		exitList.Add (researchUpdater.Btns.Find ("cargo").GetComponent<UIEventTrigger> ());
		StartCoroutine (SetNextRoutine(5, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger> (), 2, exitList));
		StartCoroutine (BuyResearchStepRoutine ());
	}

	void BuyServiceStep2 () {
		List<UIEventTrigger> exitList = new List<UIEventTrigger> ();
		exitList.Add (researchUpdater.Btns.Find ("Accueil").GetComponent<UIEventTrigger> ());
		exitList.Add (researchUpdater.Btns.Find ("service").GetComponent<UIEventTrigger> ());
		exitList.Add (researchUpdater.Btns.Find ("avions").GetComponent<UIEventTrigger> ());
		exitList.Add (researchUpdater.Btns.Find ("cargo").GetComponent<UIEventTrigger> ());
		// Here the category buttons are registered as an exit with 2, and the hamburger button
		// leads on with 4.
		StartCoroutine (SetExitRoutine(2, exitList));
		StartCoroutine (SetNextRoutine (4, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger> ()));
		StartCoroutine (BuyResearchStepRoutine ());
	}

	IEnumerator BuyResearchStepRoutine () {
		// The level lists are only read after loading finishes, so the item search sees populated
		// children.
		while (researchUpdater.isLoading)
			yield return null;
		List<UIEventTrigger> exitingButton = new List<UIEventTrigger> ();
		// Each level adds at most one trigger: the first child whose Id is "46". If no level holds
		// that item, the list stays empty.
		foreach (GameObject gameObject in researchUpdater.lvls) {
			foreach (Transform child in gameObject.GetComponent<ResearchListLvl>()._itemReserve.transform) {
				if (child.GetComponent<ResearchListItem>().Id() == "46") 
				{
					exitingButton.Add(child.GetComponent<UIEventTrigger>());
					break;
				}
			}
		}
		// The found items end the tour, and the close button leads back with 0.
		StartCoroutine(SetNextRoutineEnd(exitingButton, 0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
	}
}
