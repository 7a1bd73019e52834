/*
 * Shows the player's sponsorship progress and lets them enter someone else's code. SetParameters
 * must run first, because it wires the buttons and records the truck's rest position and its start
 * offset. Init subscribes to the sponsorship and bad-connection events, then sends the request.
 * OnSponsorshipRequestFinished fills the labels, places the truck, sparks and gain label, starts
 * the animations and unsubscribes. ValidateParrainCode subscribes to both coupon outcomes, and
 * whichever handler runs removes both again. Close removes every subscription the popup may still
 * hold.
 */
using UnityEngine;
using System.Collections;
using APIJSON.ACCOUNT.SPONSORSHIP;
using System;

public class SponsorshipUpdater : AMPopup
{
    public static bool isEnable = false;

    bool isLoading = false;

    [SerializeField]
    UILabel promoCodeLabel;
    [SerializeField]
    GameObject shareButton;
    string promoCode;

    [SerializeField]
    UILabel parrainCode;
    [SerializeField]
    GameObject parrainCodeObject;
    [SerializeField]
    GameObject validateCodeButton;

    [SerializeField]
    UILabel infosFriendsLabel;

    [SerializeField]
    GameObject truck;
    [SerializeField]
    GameObject maxPositionTruck;
    [SerializeField]
    GameObject minPositionTruck;
    [SerializeField]
    UILabel gainValue;
    int gain;
    int sponseeGain;

    [SerializeField]
    UILabel title;
    [SerializeField]
    UILabel subTitle;

    [SerializeField]
    UILabel explainLabel;
    [SerializeField]
    UILabel maxGain;

    /// <summary>
    /// The truck's scene position, captured once in SetParameters; Init moves the truck back here
    /// before each request so every load animates from the same place.
    /// </summary>
    Vector3 baseTruckPosition;

    [SerializeField]
    GameObject confirmationPanel;
    [SerializeField]
    GameObject validateButtonCode;
    [SerializeField]
    UILabel labelInfoCode;

    /// <summary>
    /// Truck x/y for zero sponsees; SetParameters sets the HD value at exactly twice the standard
    /// one, matching the layout scale.
    /// </summary>
    Vector3 startTruckStep;

    [SerializeField]
    UILabel alreadySponserLabel;

    [SerializeField]
    TweenAlpha ClipboardTweenAlpha;

    /// <summary>
    /// Number of sponsees from the last response, used as the progress step for the gain, truck
    /// offset and spark sprite.
    /// </summary>
    int currentStep = 0;

    public override void SetParameters()
    {
        base.SetParameters();
        _loadingContainer = this.gameObject;
        // Clicking the promo code label's parent object copies the code.
        EventDelegate.Add(promoCodeLabel.transform.parent.GetComponent<UIEventTrigger>().onClick, CopyToClipboard);
        baseTruckPosition = truck.transform.localPosition;
        // The close button is looked up by hierarchy path, so renaming those objects makes Find
        // return null and this line throw.
        EventDelegate.Add(transform.Find("PanelWithoutClip/Close/Close").GetComponent<UIEventTrigger>().onClick, AMPopupManager.ClosePopup);
        EventDelegate.Add(shareButton.GetComponent<UIEventTrigger>().onClick, ShareCodePromo);
        EventDelegate.Add(validateCodeButton.GetComponent<UIEventTrigger>().onClick, ValidateParrainCode);
        if (AMTools.isHD)
            startTruckStep = new Vector3(-392, 80, 0);
        else
            startTruckStep = new Vector3(-196, 40, 0);
    }

    void CopyToClipboard()
    {
        // promoCode is only set by a sponsorship response; the tween then replays from its start
        // on every copy.
        UniClipboard.SetText(promoCode);
        ClipboardTweenAlpha.ResetToBeginning();
        ClipboardTweenAlpha.PlayForward();
    }

    /// <summary>
    /// Open the popup by calling her router
    /// </summary>
    override public void Init()
    {
        base.Init();
        // An indicator left from an earlier open is reused rather than spawned twice.
        if (_indicator == null)
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject, 1.0f, 11000);

        GuidedTourManager.StopAll();

        BugHandler.SetCurrentPosition("Sponsorship");
        isLoading = true;
        // Subscribing before sending the request ensures the response cannot arrive unhandled.
        AM.API.Account.OnSponsorship += new API_AM_ACCOUNT.OnSponsorshipRequestHandler(OnSponsorshipRequestFinished);
        truck.transform.localPosition = baseTruckPosition;
        AM.API.Account.RequestSponsorship();
        MainRouter.Bars.PlayTweenForward();
        AM.API.User.OnBadConnection += HandleOnBadConnection;
    }

    /// <summary>
    /// /// Close the popup by calling her router
    /// </summary>
    public override void Close()
    {
        base.Close();
        // Requires a HandleAnimationSponsorship component on the same object.
        GetComponent<HandleAnimationSponsorship>().TruckAudioClip.Stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // Removing a freshly built delegate works because delegate equality compares target and
        // method.
        AM.API.Account.OnSponsorship -= new API_AM_ACCOUNT.OnSponsorshipRequestHandler(OnSponsorshipRequestFinished);
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        // Coupon handlers are dropped here too, in case the popup closes while a validation is
        // still pending.
        AM.API.Account.OnValidateCodeCoupon -= OnValidateCodeCouponSuccess;
        AM.API.Account.OnValidateCodeCouponFailed -= OnValidateCodeCouponFailed;


    }

    // Share the promotionnal code with the user's friends.
    void ShareCodePromo()
    {
        //Bunch of code for interfacing with Java (Share button)
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/*");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Partager mon code promotionnel");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), "Partager mon code promotionnel");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/ShareMessage").Replace("#CODE", promoCode.ToString()).Replace("#GAIN", AMTools.FormatNumberWithSpace(sponseeGain)));
            AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
            currentActivity.Call ("startActivity", intentObject);    
        }
    }

    //Validate the parrain code entered at the Sponsorship step 1 (the beginning)
    void ValidateParrainCode()
    {
        // The confirmation panel opens and the info label and validate button hide while the
        // request runs.
        confirmationPanel.SetActive(true);
        confirmationPanel.GetComponent<TweenScale>().PlayForward();
        labelInfoCode.gameObject.SetActive(false);
        validateButtonCode.SetActive(false);

        // Spawns a new indicator under _loadingContainer, the popup itself, and stores it in
        // _indicator.
        _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1.0f, 11000);
        isLoading = true;

        // Both outcome handlers are attached before branching; the empty-code path removes them
        // again, so every path leaves the events balanced.
        AM.API.Account.OnValidateCodeCoupon += OnValidateCodeCouponSuccess;
        AM.API.Account.OnValidateCodeCouponFailed += OnValidateCodeCouponFailed;

        if (string.IsNullOrEmpty(parrainCode.text))
            ShowCodePromoIsNull();
        else
            AM.API.Account.ValidateCodeCoupon(parrainCode.text);
    }

    /// <summary>
    /// Handles an empty code locally, with no request sent. It shows the localized error, restores
    /// the button, removes the indicator and detaches both coupon handlers.
    /// </summary>
    void ShowCodePromoIsNull()
    {
        labelInfoCode.gameObject.SetActive(true);
        labelInfoCode.color = API_AM_Info._negativeFigureColor;
        labelInfoCode.text = I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/Error");
        validateButtonCode.SetActive(true);
        if (_indicator != null)
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        
        isLoading = true;
        
        AM.API.Account.OnValidateCodeCoupon -= OnValidateCodeCouponSuccess;
        AM.API.Account.OnValidateCodeCouponFailed -= OnValidateCodeCouponFailed;
    }

    void OnSponsorshipRequestFinished(Sponsorship sponsorship)
    {
        //Reset GainValue (visibility)
        gainValue.GetComponent<TweenAlpha>().ResetToBeginning();

        //Set Sponsorship param
        currentStep = sponsorship.sponsorshipProfile.sponsorshipStatus.numberOfSponsees;
        sponseeGain = sponsorship.sponsorshipProfile.sponsorshipStatus.sponseeGain.dollar;
        promoCode = sponsorship.sponsorshipProfile.sponsorshipCode;
        promoCodeLabel.text = promoCode;
        // The remaining window is endToBeSponsored minus the response's GetIrlDateTime; a negative
        // span means the window has passed.
        CheckIsSponsee(sponsorship.sponsorshipProfile.sponsorshipStatus.isSponsee, AMTools.GetDateTime(sponsorship.sponsorshipProfile.sponsorshipStatus.endToBeSponsored.date) - sponsorship.GetIrlDateTime());

        //Popup part
        infosFriendsLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/Remaining").Replace("#REMAINS", (sponsorship.sponsorshipProfile.sponsorshipStatus.numberMaxOfSponsees - currentStep).ToString()).Replace("#MAXFRIEND", sponsorship.sponsorshipProfile.sponsorshipStatus.numberMaxOfSponsees.ToString());

        title.text = I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/Main").Replace("#GAIN", AMTools.FormatNumberWithSpace(sponsorship.sponsorshipProfile.sponsorshipStatus.sponsorGain.dollar));
        subTitle.text = I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/MainSubtitle").Replace("#GAINAMI", AMTools.FormatNumberWithSpace(sponsorship.sponsorshipProfile.sponsorshipStatus.sponseeGain.dollar));

        // Update Gain data
        gain = (sponsorship.sponsorshipProfile.sponsorshipStatus.sponsorGain.dollar / sponsorship.sponsorshipProfile.sponsorshipStatus.numberMaxOfSponsees) * currentStep;
        // The per-sponsee share shown here uses the same truncated division, for example 333 for
        // 1000 over 3.
        explainLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/Explain").Replace("#GAMI", AMTools.FormatNumberWithSpace(sponsorship.sponsorshipProfile.sponsorshipStatus.sponseeGain.dollar)).Replace("#GAIN", AMTools.FormatNumberWithSpace(sponsorship.sponsorshipProfile.sponsorshipStatus.sponsorGain.dollar / sponsorship.sponsorshipProfile.sponsorshipStatus.numberMaxOfSponsees));

        // Update sprite Asset (UITexture)
        float truckMove = ((Math.Abs((float)startTruckStep.x) + Math.Abs((float)maxPositionTruck.transform.localPosition.x)) / sponsorship.sponsorshipProfile.sponsorshipStatus.numberMaxOfSponsees);
        float sparkPosition = 0;

        sparkPosition = truckMove * currentStep;
        float boundaryToDesactiveMesh = minPositionTruck.transform.localPosition.x;
        // The truck's x for this progress: with the numbers above and 2 sponsees, -392 + 396 = 4.
        float backTruckStartPos = startTruckStep.x + sparkPosition;

        // Defaults to the container's own x, so the gain label centres on the container if no
        // spark ends up visible.
        float lastSparkPos = truck.transform.GetChild(0).localPosition.x;

        string spriteAssetName = "dollar_x1";

        // Update the sparks number by truck speed
        if ((float)currentStep / (float)sponsorship.sponsorshipProfile.sponsorshipStatus.numberMaxOfSponsees < 1 && (float)currentStep / (float)sponsorship.sponsorshipProfile.sponsorshipStatus.numberMaxOfSponsees >= 0.5f)
            spriteAssetName = "dollar_x2";
        else if ((float)currentStep / (float)sponsorship.sponsorshipProfile.sponsorshipStatus.numberMaxOfSponsees == 1)
            spriteAssetName = "dollar_x3";

        foreach (Transform child in truck.transform.GetChild(0))
        {
            // Child x mapped through the container's x scale and offset, then shifted by the
            // truck's computed start.
            float posChild = child.localPosition.x * truck.transform.GetChild(0).localScale.x + truck.transform.GetChild(0).localPosition.x + backTruckStartPos;
            float width = child.GetComponent<UITexture>().width;
            // A child stays visible only when its left edge (centre minus half its scaled width)
            // is at or right of minPositionTruck's x. At centre 10, width 40 and scale 1, the edge
            // is -10.
            if (posChild - width * truck.transform.GetChild(0).localScale.x / 2 >= boundaryToDesactiveMesh)
            {
                child.gameObject.SetActive(true);
                // Holds the last visible child in hierarchy order, in container-relative space
                // without the truck offset.
                lastSparkPos = child.localPosition.x * truck.transform.GetChild(0).localScale.x + truck.transform.GetChild(0).localPosition.x;
            }
            else
            {
                child.gameObject.SetActive(false);
            }
            // The sprite is set on every child, hidden ones included, so they are correct once
            // shown.
            child.GetComponentInChildren<UISprite>().spriteName = spriteAssetName;
        }

        // Update the Gain display
        gainValue.gameObject.SetActive(true);
        gainValue.text = I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/Raised").Replace("#RAISED", AMTools.FormatNumberWithSpace(gain));
        // The gain label sits midway between the container's x and the last visible spark.
        gainValue.transform.localPosition = new Vector3((truck.transform.GetChild(0).localPosition.x + lastSparkPos) / 2, gainValue.transform.localPosition.y, gainValue.transform.localPosition.z);

        //Update the MaxGain display (bottom right)
        maxGain.text = I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/Max").Replace("#MAX", AMTools.FormatNumberWithSpace(sponsorship.sponsorshipProfile.sponsorshipStatus.sponsorGain.dollar));

        if (_indicator != null)
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);

        isLoading = false;
        // Unsubscribing stops a later response from rerunning this; Init subscribes again on the
        // next open.
        AM.API.Account.OnSponsorship -= new API_AM_ACCOUNT.OnSponsorshipRequestHandler(OnSponsorshipRequestFinished);
        AM.API.User.OnBadConnection -= HandleOnBadConnection;

        // Ratio of the truck's computed offset from rest to the zero-sponsee offset from rest.
        // With a rest x of -500, a start of -392 and a computed 4, that gives 504 / 108 ≈ 4.67.
        float momentumFactor = ((float)backTruckStartPos - (float)baseTruckPosition.x) / (float)((float)startTruckStep.x - (float)baseTruckPosition.x);

        GetComponent<HandleAnimationSponsorship>().StartAnimationTruck(backTruckStartPos, startTruckStep, momentumFactor);
        GetComponent<HandleAnimationSponsorship>().StartAnimationGain();
        GetComponent<HandleAnimationSponsorship>().StartAnimationNuage();


        // The promo code panel and share button are revealed only once the data is filled in.
        transform.Find("PanelWithoutClip/PromoCode").gameObject.SetActive(true);
        shareButton.SetActive(true);
    }

    /// <summary>
    /// Code entry is hidden when the player is already sponsored or the window has ended. When both
    /// are true, the AlreadySponsor text takes priority over TimeEnd.
    /// </summary>
    void CheckIsSponsee(bool isSponsee, TimeSpan timeUntilEnd)
    {
        if(isSponsee || timeUntilEnd.TotalMilliseconds < 0)
        {
            parrainCodeObject.gameObject.SetActive(false);
            validateCodeButton.SetActive(false);
            alreadySponserLabel.gameObject.SetActive(true);
            if (isSponsee)
                alreadySponserLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/AlreadySponsor");
            else
                alreadySponserLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/TimeEnd");
        }
        else
        {
            parrainCodeObject.gameObject.SetActive(true);
            validateCodeButton.SetActive(true);
            alreadySponserLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Variant without the time check, used after a successful validation to lock the entry.
    /// </summary>
    void CheckIsSponsee(bool isSponsee)
    {
        if (isSponsee)
        {
            parrainCodeObject.gameObject.SetActive(false);
            validateCodeButton.SetActive(false);
            alreadySponserLabel.gameObject.SetActive(true);
            alreadySponserLabel.text = I2.Loc.ScriptLocalization.Get("Popup/PopupSponsorship/AlreadySponsor");
        }
        else
        {
            parrainCodeObject.gameObject.SetActive(true);
            validateCodeButton.SetActive(true);
            alreadySponserLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the server message in the positive colour and requests resources again. It then locks
    /// code entry, plays the confirmation sound and detaches both handlers.
    /// </summary>
    void OnValidateCodeCouponSuccess(string message)
    {
        labelInfoCode.gameObject.SetActive(true);
        labelInfoCode.color = API_AM_Info._positiveFigureColor;
        labelInfoCode.text = message;
        validateButtonCode.SetActive(true);
        AM.API.Finance.RequestResources();

        if (_indicator != null)
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);

        isLoading = false;

        CheckIsSponsee(true);

        AudioManager.Instance.PlayOneShot("event:/Feedbacks/sponsor_done");

        AM.API.Account.OnValidateCodeCoupon -= OnValidateCodeCouponSuccess;
        AM.API.Account.OnValidateCodeCouponFailed -= OnValidateCodeCouponFailed;
    }

    /// <summary>
    /// Shows the server message in the negative colour and re-enables the button so another code
    /// can be tried.
    /// </summary>
    void OnValidateCodeCouponFailed(string message)
    {
        labelInfoCode.gameObject.SetActive(true);
        labelInfoCode.color = API_AM_Info._negativeFigureColor;
        labelInfoCode.text = message;
        validateButtonCode.SetActive(true);

        if (_indicator != null)
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        isLoading = true;

        AM.API.Account.OnValidateCodeCoupon -= OnValidateCodeCouponSuccess;
        AM.API.Account.OnValidateCodeCouponFailed -= OnValidateCodeCouponFailed;
    }

    void HandleOnBadConnection()
    {
        // Only reachable between Init and the sponsorship response or Close, while this handler is
        // subscribed.
        MainRouter.ErrorHandler.OpenError(new Hashtable { { "Request", "Sponsorship" } });
    }

}
