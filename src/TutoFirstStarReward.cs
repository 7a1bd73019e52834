/// <summary>
/// Shows the first star reward popup with a congratulation text, and displays the profile. Advance,
/// the popup's callback, closes the popup and logs analytics. Players not in speed mode then skip
/// to the company name popup, and speed players go on through the base Advance.
/// </summary>
public class TutoFirstStarReward : TutoMapDisplay
{

    private const string CongratTranslationKey = "Popup/Tuto/FirstStarReward/CongratulationMessage";

    public override void Init()
    {
        base.Init();
        RewardPopupManager.ShowStarRewardPopup(0, I2.Loc.LocalizationManager.GetTermTranslation(CongratTranslationKey), Advance);
        _myManager.DisplayProfile();
    }

    public override void Advance()
    {
        RewardPopupManager.CloseBigReward();
        AMTools.AnalyticsTrackEvent("step22_star_congrats");

        if (!API_AM_Info.IsSpeed)
        {
            _myManager.SkipToPopup("Tuto Company Name", true);
        }
        else
        {
            base.Advance();
        }

    }

    public override void SetSophia()
    {
        SophiaHelp.Instance.Display(dialogType);
    }
}
