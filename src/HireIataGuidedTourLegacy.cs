/*
 * Drives the six-step tour that leads the player from the administration menu into the IATA window
 * and through hiring. Start binds each step's Actions to one method, and each method arms buttons
 * through the base class's SetNextRoutine, SetNextRoutineEnd and SetStopButtonOnMenu so that a
 * press moves to a given step, ends the tour or falls back. The IATAUpdater popup is found once by
 * WaitForPopup and then shared by later steps, which read its buttons by hierarchy path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HireIataGuidedTourLegacy : GuidedTourLegacy
{

	public UIEventTrigger administrationMenuButton;
	public UIEventTrigger iataButton;

	public IATAUpdater iataUpdater;


	void Start()
	{
		// Step indexes below follow the order of steps, so the steps array needs at least six
		// entries; exitDelegate sends the tour back to step 0 through NextStepWithIndex.
		base.Start();

		EventDelegate.Add(steps[0].Actions, OpenAdministrationMenuStep);
		EventDelegate.Add(steps[1].Actions, OpenIATAWindowStep);
		EventDelegate.Add(steps[2].Actions, OpenHiringProcessStep);
		EventDelegate.Add(steps[3].Actions, SelectCategoryIATAStep);
		EventDelegate.Add(steps[4].Actions, SelectRecruesStep);
		EventDelegate.Add(steps[5].Actions, ConfirmStep);

		exitDelegate = new EventDelegate(this, "NextStepWithIndex");
		exitDelegate.parameters[0].value = 0;

	}


	public override void StartGuidedTour()
	{
		// initPosition limits the box adjustment to the first start, since each run would scale
		// the stored positionBox again.
		if (initPosition)
		{
			InitStepPositionRoutine();
			initPosition = false;
		}

		base.StartGuidedTour();
	}


	public override void ReturnButtonUsed()
	{
		// Steps 2 to 4 take place inside the IATA window, so there the return button restarts the
		// tour from the administration menu step; in other steps it does nothing.
		if (stepIndex == 2 || stepIndex == 3 || stepIndex == 4)
		{
			NextStepWithIndex(0);
		}
	}


	void InitStepPositionRoutine()
	{
		// Adds the button position as an offset, then scales by 0.8; for a button at (100, 50, 0)
		// and a box at (20, 10, 0) the box becomes (96, 48, 0).
		steps[0].positionBox = (administrationMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
	}

	void OpenAdministrationMenuStep()
	{
		StartCoroutine(SetStopButtonOnMenu(administrationMenuButton.transform, iataButton.transform));
		StartCoroutine(SetNextRoutine(administrationMenuButton, -1, (UIEventTrigger)null));
	}

	void OpenIATAWindowStep()
	{
		StartCoroutine(SetStopButtonOnMenu(iataButton.transform, null));
		// When the hamburger menu fits open, step 2 goes straight to the hiring menu; otherwise
		// step 3 first has the player open the hamburger menu.
		if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
			StartCoroutine(SetNextRoutine(2, iataButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
		else
			StartCoroutine(SetNextRoutine(3, iataButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
	}

	void SelectCategoryIATAStep()
	{
		StartCoroutine(SelectCategoryIATARoutine());
	}

	IEnumerator SelectCategoryIATARoutine()
	{
		// The popup is fetched only when no updater is cached; the loop then waits until its
		// _loading flag clears before any button is looked up.
		if (iataUpdater == null)
			yield return StartCoroutine(WaitForPopup<IATAUpdater>("IATA", result => iataUpdater = result));

		while (iataUpdater._loading)
			yield return null;

		StartCoroutine(SetNextRoutine(2, iataUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, iataUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
	}

	void OpenHiringProcessStep()
	{
		StartCoroutine(OpenHiringProcessCoroutine());
	}

	IEnumerator OpenHiringProcessCoroutine()
	{
		if (iataUpdater == null)
			yield return StartCoroutine(WaitForPopup<IATAUpdater>("IATA", result => iataUpdater = result));

		while (iataUpdater._loading)
			yield return null;

		List<UIEventTrigger> tmpList = new List<UIEventTrigger>();
		// Each hamburger button gets its own route by name: WorkersRepartition ends the tour,
		// Hiring and every other button lead to step 4, and children without a UIEventTrigger are
		// skipped.
		for (int i = 0; i < iataUpdater.transform.Find("HamburgerMenu/Buttons/").childCount; i++)
		{
			UIEventTrigger uie = iataUpdater.transform.Find("HamburgerMenu/Buttons/").GetChild(i).GetComponent<UIEventTrigger>();
			if (uie != null)
			{
				if (uie.gameObject.name == "WorkersRepartition")
				{
					StartCoroutine(SetNextRoutineEnd(uie));
				}
				else if (uie.gameObject.name == "Hiring")
				{
					StartCoroutine(SetNextRoutine(4, uie));	
				}
				else
				{
					tmpList.Add(uie);
				}
			}
		}

		StartCoroutine(SetNextRoutineEnd(iataUpdater.transform.Find("GeneralInformationCat/Panel/WorkersRepartitionsButton").GetComponent<UIEventTrigger>()));
		StartCoroutine(SetNextRoutine(4, tmpList, 0, iataUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
	}

	void SelectRecruesStep()
	{
		// Reuses the updater found in earlier steps without waiting, so this step only works after
		// step 2 or 3 has set iataUpdater.
		UIEventTrigger UInextArrowTrigger = iataUpdater.transform.Find("HiringProcessCat/HiringProcess/WorkerGestion/Hiring").GetComponent<UIEventTrigger>();


		List<UIEventTrigger> tmpList = new List<UIEventTrigger>();
		for (int i = 0; i < iataUpdater.transform.Find("HamburgerMenu/Buttons/").childCount; i++)
		{
			UIEventTrigger uie = iataUpdater.transform.Find("HamburgerMenu/Buttons/").GetChild(i).GetComponent<UIEventTrigger>();
			if (uie != null)
			{
				if (uie.gameObject.name == "WorkersRepartition")
				{
					StartCoroutine(SetNextRoutineEnd(uie));
				}
				else if (uie.gameObject.name == "Hiring")
				{
					StartCoroutine(SetNextRoutine(4, uie, 0, iataUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
				}
				else
				{
					tmpList.Add(uie);
				}
			}
		}

		StartCoroutine(SetNextRoutineEnd(iataUpdater.transform.Find("GeneralInformationCat/Panel/WorkersRepartitionsButton").GetComponent<UIEventTrigger>()));
		// Here the other menu buttons send the tour back to step 2, Hiring repeats step 4, and the
		// hiring button inside WorkerGestion advances to step 5.
		StartCoroutine(SetNextRoutine(2, tmpList));
		StartCoroutine(SetNextRoutine(5, UInextArrowTrigger, 0, iataUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
	}

	void ConfirmStep()
	{

		// Confirming ends the tour, while closing the confirm popup returns to step 4 and the
		// other menu buttons return to step 2.
		UIEventTrigger UInextArrowTrigger = iataUpdater.transform.Find("HiringProcessCat/PopupConfirm/ConfirmButton").GetComponent<UIEventTrigger>();
		UIEventTrigger UIclosePopupTrigger = iataUpdater.transform.Find("HiringProcessCat/PopupConfirm/Close").GetComponent<UIEventTrigger>();


		List<UIEventTrigger> tmpList = new List<UIEventTrigger>();
		for (int i = 0; i < iataUpdater.transform.Find("HamburgerMenu/Buttons/").childCount; i++)
		{
			UIEventTrigger uie = iataUpdater.transform.Find("HamburgerMenu/Buttons/").GetChild(i).GetComponent<UIEventTrigger>();
			if (uie != null)
			{
				if (uie.gameObject.name == "WorkersRepartition")
				{
					StartCoroutine(SetNextRoutineEnd(uie));
				}
				else if (uie.gameObject.name == "Hiring")
				{
					StartCoroutine(SetNextRoutine(4, uie, 0, iataUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
				}
				else
				{
					tmpList.Add(uie);
				}
			}
		}

		StartCoroutine(SetNextRoutineEnd(iataUpdater.transform.Find("GeneralInformationCat/Panel/WorkersRepartitionsButton").GetComponent<UIEventTrigger>()));
		StartCoroutine(SetNextRoutine(2, tmpList));
		StartCoroutine(SetNextRoutine(4, UIclosePopupTrigger));
		StartCoroutine(SetNextRoutineEnd(UInextArrowTrigger, 0, iataUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
	}

}
