/*
 * Follows the same two-step pattern as the research tour but ends on servicesMenuButton. Step 0
 * passes randDMenuButton to SetNextRoutine, and the handler named OpenResearchAndDevelopmentStep
 * passes servicesMenuButton to SetNextRoutineEnd, with randDMenuButton as its second trigger.
 */
using UnityEngine;


public class VisitServicesGuidedTour : GuidedTour
{

	#region services guide related

	[Header ("Visit services guide related")]
	public UIEventTrigger randDMenuButton;
	public UIEventTrigger servicesMenuButton;
	
	#endregion

	protected override void Start ()
	{
		base.Start ();

		EventDelegate.Add( steps[0].Actions, this.OpenRandDMenuStep );
		EventDelegate.Add( steps[1].Actions, this.OpenResearchAndDevelopmentStep );
		
		exitDelegate = new EventDelegate( this, "NextStepWithIndex");
		exitDelegate.parameters[0].value = 0;
	}

	public override void StartGuidedTour()
	{
		if (initPosition)
		{
			InitStepPositionRoutine();
			initPosition = false;
		}
		
		base.StartGuidedTour();
	}

	/// <summary>
	/// Both boxes use randDMenuButton's position, not servicesMenuButton's: a button at (50,0,0)
	/// and a box at (0,30,0) give (40,24,0).
	/// </summary>
	void InitStepPositionRoutine()
	{
		// Taking computue to put message in right place
		steps[0].positionBox = (randDMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
		steps[1].positionBox = (randDMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
	}

	#region services step

	private void OpenRandDMenuStep()
	{
		// SetStopButtonOnMenu receives these two buttons in the opposite order in the next step.
		StartCoroutine( SetStopButtonOnMenu(randDMenuButton.transform, servicesMenuButton.transform ) );
		StartCoroutine( SetNextRoutine(randDMenuButton, -1, (UIEventTrigger)null) ); 
	}

	private void OpenResearchAndDevelopmentStep()
	{
		StartCoroutine( SetStopButtonOnMenu(servicesMenuButton.transform, randDMenuButton.transform ) );
		StartCoroutine( SetNextRoutineEnd(servicesMenuButton, 0, randDMenuButton) ); 
	}

	#endregion
}
