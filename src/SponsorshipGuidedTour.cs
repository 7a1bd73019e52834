/*
 * Runs a one-step tour: Start binds OpenSponsorship to step 0, which hands the sponsorship button
 * to SetNextRoutineEnd with -1 and no second trigger.
 */
using UnityEngine;


public class SponsorshipGuidedTour : GuidedTour
{
	#region sponsorship guide related

	[Header ("Sponsorship guide related")]
	public UIEventTrigger sponsorshipButton;

	#endregion
	
	protected override void Start ()
	{
		base.Start ();
		
		EventDelegate.Add( steps[0].Actions, this.OpenSponsorship );		
	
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
	/// Adds the grandparent's local position as well as the button's: a button at (10,0,0), a
	/// grandparent at (0,-300,0) and a box at (0,40,0) give (10,-260,0)*0.8 = (8,-208,0).
	/// </summary>
	void InitStepPositionRoutine()
	{
		// Taking computue to put message in right place
		steps[0].positionBox = (sponsorshipButton.transform.localPosition + sponsorshipButton.transform.parent.parent.localPosition + steps[0].positionBox) * 0.8f;
	}

	#region Sponsorship open

	private void OpenSponsorship()
	{
		StartCoroutine( SetNextRoutineEnd(sponsorshipButton, -1, (UIEventTrigger)null) ); 
	}

	#endregion
}
