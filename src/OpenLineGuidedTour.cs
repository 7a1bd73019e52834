/*
 * Drives an in-game tour for opening a new line, with a handler bound to each of nine steps in
 * Start. Each handler finds the UI it needs, often by waiting for a named popup through
 * WaitForPopup and then for its _loading flag to clear, and hands the buttons to the base class's
 * SetNextRoutine or SetNextRoutineEnd. Later steps read popups stored by earlier ones
 * (ligneAchatUpdater from step 2, ligneAchatCountry from step 4), so the steps must run in their
 * bound order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class OpenLineGuidedTour : GuidedTour
{
	#region open line guide related

	[Header ("Open line guide related")]
	public UIEventTrigger reseauMenuButton;
	public UIEventTrigger lineCreationMenuButton;

	private LigneAchatUpdater ligneAchatUpdater;

	public GameObject btnPlanisphère;

	private LigneAchatCountry ligneAchatCountry;


	#endregion


	protected override void Start ()
	{
		base.Start ();
		
		// steps needs at least nine entries, or these lines throw. AuditDescriptionStep and
		// MakeAuditStep pass 6, 7 and 8, which are the slots bound here to AuditDescriptionStep,
		// BuyLineStep and MakeAuditStep.
		EventDelegate.Add( steps[0].Actions, this.OpenReseauMenuStep );
		EventDelegate.Add( steps[1].Actions, this.OpenLineCreationStep );
		EventDelegate.Add( steps[2].Actions, this.ChooseHubStep );
		EventDelegate.Add( steps[3].Actions, this.ChooseContinentStep );
		EventDelegate.Add( steps[4].Actions, this.ChooseCountryStep );
		EventDelegate.Add( steps[5].Actions, this.ChooseLineStep );
		EventDelegate.Add( steps[6].Actions, this.AuditDescriptionStep );
		EventDelegate.Add( steps[7].Actions, this.BuyLineStep );
		EventDelegate.Add( steps[8].Actions, this.MakeAuditStep );

		// EventDelegate resolves its target from the string NextStepWithIndex, so renaming that
		// method breaks this only at run time; its first parameter is fixed to 0.
		exitDelegate = new EventDelegate( this, "NextStepWithIndex");
		exitDelegate.parameters[0].value = 0;
	}

	public override void StartGuidedTour()
	{
		// initPosition limits the offset to one pass; a second pass would add the button position
		// again and scale by 0.8 again.
		if (initPosition)
		{
			InitStepPositionRoutine();
			initPosition = false;
		}
		
		base.StartGuidedTour();
	}

	void InitStepPositionRoutine()
	{
		// Taking computue to put message in right place
		steps[0].positionBox = (reseauMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
		// Both boxes are offset by the network button's position: a button at (100,50,0) and a box
		// at (20,10,0) give (120,60,0)*0.8 = (96,48,0).
		steps[1].positionBox = (reseauMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
	}

	#region open line step

	private void OpenReseauMenuStep()
	{
		StartCoroutine( SetStopButtonOnMenu(reseauMenuButton.transform,lineCreationMenuButton.transform) );
		StartCoroutine( SetNextRoutine(reseauMenuButton, -1, (UIEventTrigger)null) ); 
	}

	private void OpenLineCreationStep()
	{
		StartCoroutine( OpenLineCreationRoutine() );
	}

	private IEnumerator OpenLineCreationRoutine()
	{
		yield return StartCoroutine(WaitForPopup<TransitionPopup>("Transition Popup",(result) =>
		{
			// Replaces the Inspector reference with the creation button found inside the opened
			// popup, searching inactive children as well.
			lineCreationMenuButton = result.GetComponentInChildren<ReseauCat>(true).CreationLigneButton.GetComponent<UIEventTrigger>();
		}));

		StartCoroutine( SetStopButtonOnMenu(lineCreationMenuButton.transform, reseauMenuButton.transform ) );
		StartCoroutine( SetNextRoutine(lineCreationMenuButton, 0, reseauMenuButton) ); 
	}

	private void ChooseHubStep()
	{
		StartCoroutine( ChooseHubRoutine() );
	}

	private IEnumerator ChooseHubRoutine()
	{
		yield return StartCoroutine(WaitForPopup<LigneAchatUpdater>("Ligne Achat",(result) =>
		{
			ligneAchatUpdater = result;
		})); 

		// Waiting for hubnum to be updated 
		while(ligneAchatUpdater._loading)
		{
			yield return null;
		}

		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();

		foreach (GameObject go in ligneAchatUpdater.hubs)
		{
			eventTrigger.Add(go.GetComponent<UIEventTrigger>());
		}

		// The hub buttons go to SetNextRoutine with 0 and the popup's Close child; if no child is
		// named Close, Find returns null and the GetComponent call on it throws.
		StartCoroutine( SetNextRoutine(eventTrigger, 0, ligneAchatUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()) );
	}

	private void ChooseContinentStep()
	{	
		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();
		foreach (Transform transform in btnPlanisphère.transform)
		{
			eventTrigger.Add(transform.GetComponent<UIEventTrigger>());
		}
		// Uses the ligneAchatUpdater stored by ChooseHubStep. The continent buttons are the direct
		// children of btnPlanisphère, and the return button is found at Woman/ReturnButton under
		// _woman.
		StartCoroutine( SetNextRoutine(eventTrigger, 2, ligneAchatUpdater._woman.transform.Find("Woman/ReturnButton").GetComponent<UIEventTrigger>()) );
	}

	private void ChooseCountryStep()
	{
		StartCoroutine( ChooseCountryRoutine() );
	}

	private IEnumerator ChooseCountryRoutine()
	{
		yield return StartCoroutine(WaitForPopup<LigneAchatCountry>("Ligne Achat Country",(result) =>
		{
			ligneAchatCountry = result;
		})); 

		while(ligneAchatCountry._loading)
		{
			yield return null;
		}

		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();

		foreach (GameObject go in ligneAchatCountry.countries)
		{
			eventTrigger.Add(go.GetComponent<UIEventTrigger>());
		}

		StartCoroutine( SetNextRoutine(eventTrigger, 3, ligneAchatCountry.transform.Find("Close").GetComponent<UIEventTrigger>()) );
		
	}

	public void ChooseLineStep()
	{
		StartCoroutine( ChooseLineRoutine() );
	}

	private IEnumerator ChooseLineRoutine()
	{
		// There is no popup wait here: the country popup stored by ChooseCountryStep is reused,
		// and its lines are read once its loading has ended.
		while(ligneAchatCountry._loading)
		{
			yield return null;
		}

		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();

		foreach (GameObject go in ligneAchatCountry.lines)
		{
			eventTrigger.Add(go.GetComponent<UIEventTrigger>());
		}
		
		StartCoroutine( SetNextRoutine(eventTrigger, 3, ligneAchatCountry.transform.Find("Close").GetComponent<UIEventTrigger>()) );
		
	}

	private void AuditDescriptionStep()
	{
		// _lineSelected must already be set, and its Parent/BtnAudit, Parent/Price and
		// Parent/Close children are looked up again on each call.
		UIEventTrigger auditButton = ligneAchatCountry._lineSelected.transform.Find("Parent/BtnAudit").GetComponent<UIEventTrigger>();

		StartCoroutine( SetNextRoutineEnd(ligneAchatCountry._lineSelected.transform.Find("Parent/Price").GetComponent<UIEventTrigger>(), 5, 
			ligneAchatCountry._lineSelected.transform.Find("Parent/Close").GetComponent<UIEventTrigger>() ) );		
		
		// Runs alongside the Price routine; 8 is the slot bound to MakeAuditStep.
		StartCoroutine( SetNextRoutine(8, auditButton) );
	}

	private void MakeAuditStep()
	{
		// YES is paired with 7, the slot bound to BuyLineStep, and NO with 6, the slot bound to
		// AuditDescriptionStep.
		StartCoroutine( SetNextRoutine(7, ligneAchatCountry.transform.Find("BuyPanel/YES").GetComponent<UIEventTrigger>(), 
			6, ligneAchatCountry.transform.Find("BuyPanel/NO").GetComponent<UIEventTrigger>()) );
	}

	private void BuyLineStep()
	{
		// Uses the same Price and Close wiring as AuditDescriptionStep, without the audit button.
		StartCoroutine( SetNextRoutineEnd(ligneAchatCountry._lineSelected.transform.Find("Parent/Price").GetComponent<UIEventTrigger>(), 5, 
			ligneAchatCountry._lineSelected.transform.Find("Parent/Close").GetComponent<UIEventTrigger>() ) );		
	}

	#endregion

}
