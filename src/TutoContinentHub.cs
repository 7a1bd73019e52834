/// <summary>
/// Continent choice for the hub: Advance logs analytics and skips to the "Tuto Countries Hub" popup
/// instead of the next slide, and the step shows its own Sophia text.
/// </summary>
public class TutoContinentHub : TutoContinents
{

    public override void Advance()
    {
        AMTools.AnalyticsTrackEvent("step8_continent_choice");
        _myManager.SkipToPopup("Tuto Countries Hub", false);
    }

    public override void SetSophia()
    {
        SophiaHelp.Instance.Display(SophiaHelp.DialogType.Top, I2.Loc.LocalizationManager.GetTermTranslation("Popup/Tuto/HubContinents/Sophia"), null, 80f);
    }
}
