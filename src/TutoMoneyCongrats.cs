/*
 * Grants the tutorial's starting money. Init requests welcome step 2. A successful reply plays a
 * sound, opens a reward popup showing the formatted starting amount with Advance as its callback,
 * and refreshes the displayed resources. Advance logs analytics, moves to the next slide and
 * closes the reward. A failed reply shows the server message and returns to the previous slide
 * once the error popup closes.
 */
using static AM; // AM is the API root class
using I2.Loc;
using UnityEngine;

public class TutoMoneyCongrats : ATutoElement
{
    #region Base Override

    public override void Advance()
    {
        AMTools.AnalyticsTrackEvent("step6_congrats");
        _myManager.GoToNextSlide();
        RewardPopupManager.CloseBigReward();
    }

    public override void SetSophia()
    {
        SophiaHelp.Instance.Display(SophiaHelp.DialogType.Top);
    }

    public override void Init()
    {
        base.Init();
        StartWelcomeStep2Request();
    }

    #endregion

    #region Api

    void StartWelcomeStep2Request()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        // Unsubscribing first keeps a single handler when the retry action calls this again.
        AM.API.Welcome.OnWelcomeStep2RequestFinished -= OnRequestWelcomeStep2Finished;
        AM.API.Welcome.OnWelcomeStep2RequestFinished += OnRequestWelcomeStep2Finished;
        AM.API.Welcome.RequestWelcomeStep2();
        SetRetryAction(StartWelcomeStep2Request);
    }

    void OnRequestWelcomeStep2Finished(APIJSON.WELCOME.Step2 json)
    {
        AM.API.Welcome.OnWelcomeStep2RequestFinished -= OnRequestWelcomeStep2Finished;

        if (json.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorWithContent(json.message);
            // Closing the error moves the player back one slide.
            ErrorPopup.Instance.AddActionOnClose(_myManager.GoToPrevSlide);
            return;
        }

        AudioManager.Instance.PlayOneShot("event:/Specials/MoneyDrop");

        RewardPopupManager.ShowReward(RewardPopupManager.RewardType.TutoMoney,
            Advance,
            description: LocalizationManager
        	                      .GetTermTranslation("Popup/Tuto/MoneyCongrats/Description")
	                                .Replace("#AMOUNT", AMTools.FormatNumberWithSeparator(json.list.startingMoneyAmount)));

        _myManager.DisplayResources();
    }

    #endregion
}
