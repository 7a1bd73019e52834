/// <summary>
/// Country choice for the hub. The first Advance logs analytics and goes to the next slide; after
/// that, through a static flag shared by every instance, calls skip straight to hub selection.
/// </summary>
public class TutoCountryHub : TutoCountries
{
    private static bool _hasSeenExplanations;

    public override void Advance()
    {
        if (_hasSeenExplanations)
        {
            _myManager.SkipToPopup("Tuto Hub Selection", true);
        }
        else
        {
            AMTools.AnalyticsTrackEvent("step9_country_choice");
            _hasSeenExplanations = true;
            _myManager.GoToNextSlide(true, true);
        }
    }
}
