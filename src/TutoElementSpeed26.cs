/*
 * Tutorial slide that fades in only the profile block of the home layout, pops up its bubble, sets
 * a localized label with #SPEED# replaced by the user's multiplier and shows the ProfileTuto found
 * in the scene; advancing stops that ProfileTuto if one exists, logs an analytics event and goes
 * to the next slide.
 */
using UnityEngine;

public class TutoElementSpeed26 : ATutoElement
{
    private GameObject _btns;

    public UILabel label;
    public TweenScale bulleTweenScale;
    public TweenScale buttonTweenScale;

    void Start()
    {

    }

    public override void Init()
    {
        base.Init();
        MainRouter.HomePageLayoutAnimation.FadeInUnique(HomePageBlockAnimation.BlockType.Profile);

        bulleTweenScale.PlayForward();

        label.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupTutoSpeed26/Label").Replace("#SPEED#", APIJSON.USER.AuthenticatedUser.Instance.multiplier.ToString());

        FindObjectOfType<ProfileTuto>().Display();

    }

    public override void Advance()
    {
        ProfileTuto profileTuto = FindObjectOfType<ProfileTuto>();
        if (profileTuto != null)
        {
            profileTuto.Stop();
        }

        AMTools.AnalyticsTrackEvent("step22_2_tycoon_explain");
        _myManager.GoToNextSlide();
    }
    
    public override void StartAfterReset()
    {
        base.StartAfterReset();
        Init();
    }

    public override void ReturnButtonUse() { }

    public override void SetSophia() { }
}
