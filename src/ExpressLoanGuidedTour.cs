/*
 * Runs an eight-step tutorial from the finance menu, through the bank list, a bank's detail popup
 * and the express loan form, to accepting an estimate. Start appends one handler per step, and
 * each handler starts base-class coroutines on triggers found by child path inside the open popup.
 * Popup components are captured through WaitForPopup callbacks into bankUpdater, bankDetail and
 * bankEmprunt. ShowWeekValue and AcceptLoan read bankEmprunt directly, so ShowLoanValue must have
 * run before them. Several handlers register triggers aimed at different step numbers, so the sum,
 * duration and estimate controls can each move the tour to a different step.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class ExpressLoanGuidedTour : GuidedTour {

	[Header("Loan guide related")]
	public UIEventTrigger financeMenuButton;
	public UIEventTrigger banqueMenuButton;

	private BankUpdater bankUpdater;
	private BankDetail bankDetail;
	private BankEmprunt bankEmprunt;

	protected override void Start () {

		base.Start ();

		// The steps list must hold at least eight entries, or these lookups throw an index
		// exception.
		EventDelegate.Add(this.steps[0].Actions, OpenFinanceMenuStep);
		EventDelegate.Add(this.steps[1].Actions, OpenBanquePopupStep);
		EventDelegate.Add(this.steps[2].Actions, OpenBanqueLoan);
		EventDelegate.Add(this.steps[3].Actions, MakeExpressLoan);
		EventDelegate.Add(this.steps[4].Actions, ShowLoanValue);
		EventDelegate.Add(this.steps[5].Actions, ShowWeekValue);
		EventDelegate.Add(this.steps[6].Actions, MakeEstimate);
		EventDelegate.Add(this.steps[7].Actions, AcceptLoan);

		// Bound to NextStepWithIndex with argument 0 and used as the tour's exit path.
		this.exitDelegate = new EventDelegate(this, "NextStepWithIndex");
		this.exitDelegate.parameters[0].value = 0;
	}

	public override void StartGuidedTour(){

		// Applied only once; repeating it would compound the 0.8 scaling on the boxes.
		if(initPosition){

			InitStepPositionRoutine();
			initPosition = false;

		}

		base.StartGuidedTour();

	}

	private void InitStepPositionRoutine(){

		// Both menu steps are placed relative to the finance button; for example, a button at (0,
		// -40, 0) and a box at (0, 80, 0) give (0, 40, 0) * 0.8 = (0, 32, 0).
		this.steps[0].positionBox = (this.financeMenuButton.transform.localPosition + this.steps[0].positionBox) * 0.8f;
		this.steps[1].positionBox = (this.financeMenuButton.transform.localPosition + this.steps[1].positionBox) * 0.8f;

	}

	private void OpenFinanceMenuStep(){

		StartCoroutine(SetStopButtonOnMenu(this.financeMenuButton.transform, this.banqueMenuButton.transform));			
		StartCoroutine(SetNextRoutine(this.financeMenuButton));
	}

	private void OpenBanquePopupStep(){

		StartCoroutine(SetStopButtonOnMenu(this.financeMenuButton.transform, this.banqueMenuButton.transform));

		StartCoroutine(SetNextRoutine(this.banqueMenuButton, 0, this.financeMenuButton));
	}

	private void OpenBanqueLoan(){
		StartCoroutine(OpenBanqueLoanRoutine());
	}

	private IEnumerator OpenBanqueLoanRoutine(){
		// Holds the routine until the popup lookup has set bankUpdater; the loop below then waits
		// for its list to finish loading.
		yield return StartCoroutine(WaitForPopup<BankUpdater>("Bank", (BankUpdater result)=>{bankUpdater = result;}));

		while(bankUpdater._loading == true){
			yield return null;
		}

		// Only the first bank is offered, and an empty banksList throws here.
		UIEventTrigger eventTrigger = bankUpdater.banksList[0].GetComponent<UIEventTrigger>();

		StartCoroutine(SetNextRoutine(eventTrigger, 0, bankUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
	}

	private void MakeExpressLoan(){
		StartCoroutine(MakeExpressLoanRoutine());
	}

	private IEnumerator MakeExpressLoanRoutine(){
		yield return StartCoroutine(WaitForPopup<BankDetail>("Bank Detail", (BankDetail result)=>{bankDetail = result;}));

		UIEventTrigger eventTrigger = bankDetail.transform.Find("Detail/BtnExpress").GetComponent<UIEventTrigger>();
		StartCoroutine(SetNextRoutine(eventTrigger, 2, bankDetail.transform.Find("Close").GetComponent<UIEventTrigger>()));
	}

	private void ShowLoanValue(){
		StartCoroutine(ShowLoanValueRoutine());
	}

	private IEnumerator ShowLoanValueRoutine(){
		yield return StartCoroutine(WaitForPopup<BankEmprunt>("Bank Emprunt", (BankEmprunt result)=>{bankEmprunt = result;}));

		UIEventTrigger eventTrigger = bankEmprunt.transform.Find("Express/BtnEstimation").GetComponent<UIEventTrigger>();
		UIEventTrigger sumChange = bankEmprunt.transform.Find("Express/Somme/Sprite").GetComponent<UIEventTrigger>();
		UIEventTrigger eventTriggerWeek = bankEmprunt.transform.Find("Express/Duree/Closed").GetComponent<UIEventTrigger>();

		// The estimate button is paired with 7 and Close with 3, while the sum sprite and the
		// closed duration selector both use 5.
		StartCoroutine(SetNextRoutine(7, eventTrigger, 3, bankEmprunt.transform.Find("Close").GetComponent<UIEventTrigger>()));
		StartCoroutine(SetExitRoutine(3, bankEmprunt.transform.Find("Express/Return").GetComponent<UIEventTrigger>()));

		StartCoroutine(SetNextRoutine(5, sumChange));
		StartCoroutine(SetNextRoutine(5, eventTriggerWeek));
	}

	private void ShowWeekValue(){
		
		UIEventTrigger eventTrigger = bankEmprunt.transform.Find("Express/BtnEstimation").GetComponent<UIEventTrigger>();
		// GetComponentsInChildren also returns a trigger on the ScrollView object itself, so that
		// one is included along with the entries.
		UIEventTrigger[] array = bankEmprunt.transform.Find("Express/Duree/Opened/ScrollView").GetComponentsInChildren<UIEventTrigger>();

		StartCoroutine(SetNextRoutine(7, eventTrigger, 3, bankEmprunt.transform.Find("Close").GetComponent<UIEventTrigger>()));
		// OfType and ToList only turn the array into a list so that the list overload is used.
		StartCoroutine(SetNextRoutine(6, array.OfType<UIEventTrigger>().ToList()));
		StartCoroutine(SetExitRoutine(3, bankEmprunt.transform.Find("Express/Return").GetComponent<UIEventTrigger>()));
	}

	private void MakeEstimate(){
		StartCoroutine(MakeEstimateRoutine());
	}

	private IEnumerator MakeEstimateRoutine(){

		// bankEmprunt is set by the callback in ShowLoanValueRoutine; this loop waits until it
		// exists.
		while(bankEmprunt == null){
			yield return null;
		}

		UIEventTrigger eventTrigger = bankEmprunt.transform.Find("Express/BtnEstimation").GetComponent<UIEventTrigger>();
		UIEventTrigger eventTriggerWeek = bankEmprunt.transform.Find("Express/Duree/Closed").GetComponent<UIEventTrigger>();

		StartCoroutine(SetNextRoutine(eventTrigger, 3, bankEmprunt.transform.Find("Close").GetComponent<UIEventTrigger>()));
		// The cast selects the single-trigger overload, because a bare null literal would fit both
		// the single-trigger and the list parameter types.
		StartCoroutine(SetNextRoutine((UIEventTrigger)null, 3, bankEmprunt.transform.Find("Express/Return").GetComponent<UIEventTrigger>()));

		StartCoroutine(SetNextRoutine(5, eventTriggerWeek));
	}

	private void AcceptLoan(){
		UIEventTrigger eventTrigger = bankEmprunt.transform.Find("Estimation/Valider").GetComponent<UIEventTrigger>();

		// Valider finishes the tour, and the estimation's Close trigger goes with 6.
		StartCoroutine(SetNextRoutineEnd(eventTrigger, 6, bankEmprunt.transform.Find("Estimation/Close").GetComponent<UIEventTrigger>()));
		StartCoroutine(SetExitRoutine(6, bankEmprunt.transform.Find("Estimation").GetComponent<UIEventTrigger>()));
	}
}
