/*
 * Drives a ten-step guided tour that walks the player through menus and into the Bank, Bank Detail
 * and Bank Emprunt popups. Start binds one action method to each step by index. Each action starts
 * coroutines that wire specific UI triggers to later steps, to an exit, or to the end of the tour.
 * Popup components found by WaitForPopup are cached in fields so that later steps can reuse them.
 * The return button moves the tour back to an earlier step.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class MinibankLoanGuidedTourLegacy : GuidedTourLegacy {
	public UIEventTrigger administrationMenuButton;
	public UIEventTrigger financeMenuButton;
	public UIEventTrigger banqueMenuButton;
	/// <summary>
	/// Set by OpenBanqueLoanRoutine's callback, then polled until its _loading flag clears.
	/// </summary>
	private Bank.BankList.BankUpdater bankUpdater;
	private BankDetail bankDetail;
	/// <summary>
	/// Assigned in step 5. ShowWeekValue, ShowTSValue and AcceptLoan dereference it directly, so
	/// they assume step 5 has already run. MakeEstimateRoutine instead waits for it.
	/// </summary>
	private BankEmprunt bankEmprunt;

	protected override void Start()
	{
		base.Start ();
		// The indices 0 through 9 require the inspector's steps array to hold at least ten
		// entries; otherwise Start throws.
		EventDelegate.Add (steps [0].Actions, this.OpenAdministrationMenuStep);
		EventDelegate.Add (steps [1].Actions, this.OpenFinanceMenuStep);
		EventDelegate.Add (steps [2].Actions, this.OpenBanquePopupStep);
		EventDelegate.Add (steps [3].Actions, this.OpenBanqueLoan);
		EventDelegate.Add (steps [4].Actions, this.MakeExpressLoan);
		EventDelegate.Add (steps [5].Actions, this.ShowLoanValue);
		EventDelegate.Add (steps [6].Actions, this.ShowWeekValue);
		EventDelegate.Add (steps [7].Actions, this.ShowTSValue);
		EventDelegate.Add (steps [8].Actions, this.MakeEstimate);
		EventDelegate.Add (steps [9].Actions, this.AcceptLoan);
		// Parameter 0 of NextStepWithIndex is set to 0, so this exit delegate sends the tour back
		// to the first step.
		exitDelegate = new EventDelegate(this, "NextStepWithIndex");
		exitDelegate.parameters[0].value = 0;
	}

	public override void StartGuidedTour () {
		// The flag makes the position adjustment run only once. Without it, each restart would add
		// the button offset and scale by 0.8 again, drifting the boxes.
		if (initPosition) {
			InitStepPositionRoutine ();
			initPosition = false;
		}
		base.StartGuidedTour ();
	}

	public override void ReturnButtonUsed()
	{
		// Step 2 goes back to 0, step 3 goes back to 2, and steps 4 to 8 go back to 3. Steps 0, 1
		// and 9 ignore the return button.
		if (stepIndex == 2)
			NextStepWithIndex (0);
		else if (stepIndex == 3)
			NextStepWithIndex (2);
		else if (stepIndex == 4 || stepIndex == 5 || stepIndex == 6 || stepIndex == 7 || stepIndex == 8)
			NextStepWithIndex (3);
	}

	private void InitStepPositionRoutine() {
		// For example, a button at local x 100 with a box offset of x 20 gives (100 + 20) * 0.8 =
		// 96.
		this.steps[0].positionBox = (administrationMenuButton.transform.localPosition + this.steps[0].positionBox) * 0.8f;
		this.steps[1].positionBox = (financeMenuButton.transform.localPosition + this.steps[1].positionBox) * 0.8f;
	}

	void OpenAdministrationMenuStep () {
		StartCoroutine (this.SetStopButtonOnMenu (administrationMenuButton.transform, financeMenuButton.transform));
		StartCoroutine(this.SetNextRoutine(administrationMenuButton));
	}

	void OpenFinanceMenuStep () {
		StartCoroutine (this.SetStopButtonOnMenu (financeMenuButton.transform, banqueMenuButton.transform));
		StartCoroutine(this.SetNextRoutine(financeMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
	}

	void OpenBanquePopupStep () {
		// This reuses the same pair of transforms as OpenFinanceMenuStep, but it waits on the bank
		// button and a different manager trigger.
		StartCoroutine (this.SetStopButtonOnMenu (financeMenuButton.transform, banqueMenuButton.transform));
		StartCoroutine(this.SetNextRoutine(banqueMenuButton, 0, GuidedTourManagerLegacy.instance.financeTransitionPopupClose));
	}

	void OpenBanqueLoan () {
        StartCoroutine (OpenBanqueLoanRoutine ());
    }

	IEnumerator OpenBanqueLoanRoutine () {
        // Yielding on the nested coroutine pauses here until WaitForPopup finishes and the
        // callback has stored the updater.
        yield return StartCoroutine (this.WaitForPopup<Bank.BankList.BankUpdater> ("Bank", (Bank.BankList.BankUpdater result) => {
            this.bankUpdater = result;
        }));
        // The routine does not finish until the bank popup reports that loading is over, checking
        // once per frame.
        while (bankUpdater._loading) {
            yield return null;
        }
	}

    void MakeExpressLoan () {
        StartCoroutine (MakeExpressLoanRoutine ());
    }

    IEnumerator MakeExpressLoanRoutine () {
        yield return StartCoroutine (this.WaitForPopup<BankDetail> ("Bank Detail", (BankDetail result) => {
            this.bankDetail = result;
        }));
        // These paths are relative to the popup. A missing child makes Find return null, and the
        // GetComponent call then throws.
        var marketButton = bankDetail.transform.Find ("Detail/BtnMarche").GetComponent<UIEventTrigger> ();
        var expressButton = bankDetail.transform.Find ("Detail/BtnExpress").GetComponent<UIEventTrigger> ();
        // The express button ends the tour, while the market and Close buttons are wired with the
        // number 3.
        StartCoroutine (SetNextRoutineEnd (expressButton));
        StartCoroutine (SetNextRoutine (marketButton, 3, bankDetail.transform.Find ("Close").GetComponent<UIEventTrigger> ()));
    }

    void ShowLoanValue () {
        StartCoroutine (ShowLoanValueRoutine ());
    }

    IEnumerator ShowLoanValueRoutine () {
        yield return StartCoroutine (this.WaitForPopup<BankEmprunt> ("Bank Emprunt", (BankEmprunt result) => {
            this.bankEmprunt = result;
        }));
        var estimateBtn = bankEmprunt.transform.Find ("Marche/BtnEstimation").GetComponent<UIEventTrigger> ();
        var sommeBtn = bankEmprunt.transform.Find ("Marche/Somme/Sprite").GetComponent<UIEventTrigger> ();
		// Without includeInactive, GetComponentsInChildren returns only the triggers that are
		// active at this moment.
		var dureeBtnList = bankEmprunt.transform.Find ("Marche/Duree/Opened/ScrollView").GetComponentsInChildren<UIEventTrigger>().ToList();
		var tsBtn = bankEmprunt.transform.Find ("Marche/Ts/Sprite").GetComponent<UIEventTrigger> ();

        // Steps 5, 6 and 7 rewire the same buttons with different numbers. For example, the Ts
        // sprite gets 6 here but 8 in the next two steps.
        StartCoroutine (SetNextRoutine (9, estimateBtn, 4, bankEmprunt.transform.Find ("Close").GetComponent<UIEventTrigger> ()));
        StartCoroutine (SetExitRoutine (4, bankEmprunt.transform.Find ("Marche/Return").GetComponent<UIEventTrigger> ()));
        StartCoroutine (SetNextRoutine (6, tsBtn));
        StartCoroutine (SetNextRoutine (7, sommeBtn));
		StartCoroutine (SetNextRoutine (6, dureeBtnList));
    }

	void ShowWeekValue () {
		var estimateBtn = bankEmprunt.transform.Find ("Marche/BtnEstimation").GetComponent<UIEventTrigger> ();
		var sommeBtn = bankEmprunt.transform.Find ("Marche/Somme/Sprite").GetComponent<UIEventTrigger> ();
		var tsBtn = bankEmprunt.transform.Find ("Marche/Ts/Sprite").GetComponent<UIEventTrigger> ();

		StartCoroutine (SetNextRoutine (9, estimateBtn, 4, bankEmprunt.transform.Find ("Close").GetComponent<UIEventTrigger> ()));
		StartCoroutine (SetNextRoutine (8, tsBtn));
		StartCoroutine (SetNextRoutine (7, sommeBtn));
		StartCoroutine (SetExitRoutine (4, bankEmprunt.transform.Find ("Marche/Return").GetComponent<UIEventTrigger> ()));
	}

	void ShowTSValue () {
		var estimateBtn = bankEmprunt.transform.Find ("Marche/BtnEstimation").GetComponent<UIEventTrigger> ();
		var tsBtn = bankEmprunt.transform.Find ("Marche/Ts/Sprite").GetComponent<UIEventTrigger> ();

		StartCoroutine (SetNextRoutine (8, tsBtn));
		StartCoroutine (SetNextRoutine (9, estimateBtn, 4, bankEmprunt.transform.Find ("Close").GetComponent<UIEventTrigger> ()));
		StartCoroutine (SetExitRoutine (4, bankEmprunt.transform.Find ("Marche/Return").GetComponent<UIEventTrigger> ()));
	}

	void MakeEstimate () {
		StartCoroutine (MakeEstimateRoutine ());
	}

	IEnumerator MakeEstimateRoutine () {
        // This polls every frame until bankEmprunt has been assigned.
        while (bankEmprunt == null) {
            yield return null;
        }
        var lastBtn = bankEmprunt.transform.Find ("Marche/BtnEstimation").GetComponent<UIEventTrigger> ();
		var secondButton = bankEmprunt.transform.Find ("Marche/Duree/Closed").GetComponent<UIEventTrigger> ();

        StartCoroutine (SetNextRoutine (lastBtn, 4, bankEmprunt.transform.Find ("Close").GetComponent<UIEventTrigger> ()));
		// The cast picks the single-trigger overload, because a bare null would also fit the list
		// overload used for the duration buttons.
		StartCoroutine (SetNextRoutine ((UIEventTrigger)null, 4, bankEmprunt.transform.Find ("Marche/Return").GetComponent<UIEventTrigger> ()));
		StartCoroutine (SetNextRoutine (6, secondButton));
    }

	void AcceptLoan () {
        var mustBeDeleted = bankEmprunt.transform.Find("Estimation/Valider").GetComponent<UIEventTrigger>();

        // These triggers live under the Estimation panel. Valider ends the tour, and the panel's
        // Close is paired with 8.
        StartCoroutine(SetNextRoutineEnd(mustBeDeleted, 8, bankEmprunt.transform.Find("Estimation/Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetExitRoutine(9, bankEmprunt.transform.Find("Estimation").GetComponent<UIEventTrigger>()));
	}
}
