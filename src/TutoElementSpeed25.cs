/*
 * Tutorial slide that scales in its button and types out a localized message with #SPEED# replaced
 * by the authenticated user's multiplier; advancing logs an analytics event and moves the manager
 * to the next slide, and a reset replays Init.
 */
using UnityEngine;

public class TutoElementSpeed25 : ATutoElement
{
    private GameObject _btns;

    public UILabel label;
    public TweenScale buttonTweenScale;
    public TypewriterEffect typewriterEffect;

    void Start()
    {

    }

    public override void Init()
    {
        base.Init();

        buttonTweenScale.PlayForward();

        typewriterEffect.StartEffect(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupTutoSpeed25/Label").Replace("#SPEED#", APIJSON.USER.AuthenticatedUser.Instance.multiplier.ToString()));
    }

    public override void Advance()
    {
        AMTools.AnalyticsTrackEvent("step22_1_tycoon_explain");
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
