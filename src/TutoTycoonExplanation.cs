/*
 * Tutorial slide that replaces the #SPEED# placeholder in its guide text with the user's time
 * multiplier, so 3 becomes "3". The guide's button calls Advance, which logs analytics first.
 */
using System;
using APIJSON.USER;
using I2.Loc;

public class TutoTycoonExplanation : TutoMapDisplay 
{
	private int TimeMultiplier { get { return AuthenticatedUser.Instance.multiplier; } }

	protected override bool NextPopupShouldDisplayBackground()
	{
		return false;
	}

	public override void Advance()
	{
		AMTools.AnalyticsTrackEvent("step22_1_tycoon_explain");
		base.Advance ();
	}

	public override void SetSophia()
	{
		SophiaHelp.Instance.Display
		(
			dialogType, 
			LocalizationManager.GetTranslation(_localizationKey).Replace("#SPEED#", TimeMultiplier.ToString ()), 
			new EventDelegate(Advance), 
			0f, 
			false, 
			true
		);
	}
}
