/// <summary>
/// Continent choice for the line step: after the base enables the buttons it logs analytics, and it
/// shows its own Sophia text.
/// </summary>
public class TutoContinentsLine : TutoContinents
{
    public override void SetParameters()
    {
        base.SetParameters();
        AMTools.AnalyticsTrackEvent("step13_1_chooseContinent");
    }

    public override void SetSophia()
    {
        SophiaHelp.Instance.Display(SophiaHelp.DialogType.Top, I2.Loc.LocalizationManager.GetTermTranslation("Popup/Tuto/LineContinents/Sophia"), null, 80f);
    }
}
