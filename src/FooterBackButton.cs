/// <summary>
/// Pressing this footer button forwards to AMPopupManager.BackButtonPressed for back navigation.
/// </summary>
public class FooterBackButton : FooterSimpleButton
{
	protected override void ButtonPressed()
	{
		AMPopupManager.BackButtonPressed();
	}
}
