/*
 * Runs a wheel popup that awards travel cards. Init spawns a loader and requests the rules. The
 * rules handler picks the standard wheel (24 slices) or the platinium wheel (10 slices), fills the
 * multiplier track, slice values and platinium code list, then shows either the play button or the
 * "see you" panel. Play may show an interstitial ad, then requests a spin. The result handler
 * turns the pivot to the winning slice; EndRotation fills the win labels and fades the wheel, and
 * StartWinSequence reveals them. GetWinnings animates collection, refreshes resources and swaps
 * the wheel for the "see you" panel. The private fields set by each step are read by later steps,
 * so the calls must run in this order.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Vectrosity;

[Obsolete]
public class RoueTCPopup : AMPopupStandard {

    public GameObject TCWheelRoot;
    public GameObject TCWheelPlatiniumRoot;
    public GameObject SeeYouRoot;
    public GameObject PlatiniumRoot;
    public GameObject ExplicationRoot;
    public TweenAlpha PlatiniumTweenAlpha;
    public TweenAlpha WinTweenAlpha;
    public TweenScale PlatiniumTweenScale;
    public TweenScale WinTweenScale;

    [Header("Play Popup")]
    public Transform PlayPopup_Multipliers;
    [Header("Roue TC")]
    public Transform RoueTC_MasterPivot;
    public Transform RoueTC_MasterPivotPlatinium;
    /// <summary>
    /// WheelSpeed, updateRotate and both speed constants are written by Play and the result handler
    /// but are not read anywhere in this class.
    /// </summary>
    private float WheelSpeed = 0;
    private const float MAX_WHEEL_SPEED = 800;
    private const float SLOW_WHEEL_SPEED = 100;
    private bool updateRotate = false;

    public TweenAlpha WheelContentAlphaTween;
    public TweenAlpha WheelContentAlphaTweenPlatinium;
    public AnimationCurve WheelCurve;

    private bool isPlaying;

    [Header("Platinium Popup")]
    public GameObject PrefabAirlinePlatinium;
    public UILabel PlatiniumExplain2Label;
    public UIGrid PlatiniumAirlinesGrid;
    [Header("Win Content")]
    public ParticleSystem Win_Effect;
    public UILabel Win_BaseAmount;
    public UITweener[] Win_BaseAmount_Tweens;
    public UILabel Win_Factor;
    public UITweener[] Win_Factor_Tweens;
    public UILabel Win_FinalAmount;
    public UITweener[] Win_FinalAmount_Tweens;
    public GameObject Win_GetWinningsButton;
    public GameObject Win_TCEffect;
    public GameObject Circle;
    public GameObject PlayButton;


    /// <summary>
    /// rootWheel, masterPivot, wheelAlpha and wheelSections stay unset until the rules response
    /// arrives. Play and the result handler depend on them.
    /// </summary>
    private GameObject rootWheel;
    private Transform masterPivot;
    private TweenAlpha wheelAlpha;
    private int wheelSections;
    /// <summary>
    /// Set by PlayAnimationMultipliers to the current multiplier's sun. Play pauses its pulse and
    /// EndRotation resumes it.
    /// </summary>
    Transform sun;
    APIJSON.WHEELTCGAME.PlayResult savedResult;

    public override void SetParameters()
    {
        base.SetParameters();
    }

    public override void Init()
    {
        // Rating prompts are blocked while the wheel is open. The play-result handler re-enables
        // them only when the gain is over 1000.
        RatingHandler.canDisplayRating = false;
        base.Init();

        AdHandler.AskAdPermissions();

        // The loader is spawned only if none exists, so calling Init again does not stack
        // indicators.
        if (_indicator == null)
        {
            this._indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, this.gameObject, 1, 11000, 0);
        }

        AM.API.WheelTCGame.RequestWheelTCGameRules();
        this._loading = true;
        // The rules request is sent before the handler is subscribed, so the handler only runs if
        // the response is raised after this method returns.
        AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(this.HandleOnBadConnection);
        AM.API.WheelTCGame.OnWheelTCGameRulesRequestFinished += WheelTCGame_OnWheelTCGameRulesRequestFinished;

    }

    private void WheelTCGame_OnWheelTCGameRulesRequestFinished(APIJSON.WHEELTCGAME.RulesResult rulesResult)
    {
        // The explanation panel is shown until CloseExplication stores the "WheelExplain" key.
        // Only the key's presence is checked, not its value.
        if (!PlayerPrefs.HasKey("WheelExplain"))
        {
            ExplicationRoot.SetActive(true);
        }

        // set wheel root
        rootWheel = rulesResult.rules.hasPlatinium ? TCWheelPlatiniumRoot : TCWheelRoot;
        masterPivot = rulesResult.rules.hasPlatinium ? RoueTC_MasterPivotPlatinium : RoueTC_MasterPivot;
        wheelAlpha = rulesResult.rules.hasPlatinium ? WheelContentAlphaTweenPlatinium : WheelContentAlphaTween;
        // The slice count drives the angle per slice in the result handler: 360/24 gives 15
        // degrees and 360/10 gives 36.
        wheelSections = rulesResult.rules.hasPlatinium ? 10 : 24;

        if (rulesResult.rules.hasPlatinium)
        {
            PlatiniumRoot.SetActive(true);

            // Only codes not yet used are counted, and that count replaces #NBCARDS# in the
            // explanation. The grid below still adds a row for every code, each with its 1-based
            // position.
            int nbCodeToDistribute = 0;
            rulesResult.rules.codeList.ToList().ForEach(obj =>
            {
                if (!obj.isAlreadyUsed)
                {
                    nbCodeToDistribute++;
                }
            });

            PlatiniumExplain2Label.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupRoue_TC/PanelPlatinium/Explain2", true, 0, true, false, null, null).Replace("#NBCARDS#", nbCodeToDistribute.ToString());
            for (int i = 0; i < rulesResult.rules.codeList.Length; i++)
            {
                NGUITools.AddChild(PlatiniumAirlinesGrid.gameObject, PrefabAirlinePlatinium)
                    .GetComponent<RoueTC_PlatiniumAirline>()
                    .SetAirline(rulesResult.rules.codeList[i].isAlreadyUsed, rulesResult.rules.codeList[i].label, i + 1);
            }
            PlatiniumAirlinesGrid.Reposition();
        }

        // set multiplier UI at top
        PlayPopup_Multipliers.localScale = Vector3.one;
        for (int i = 0; i < rulesResult.rules.multiplierList.Length; i++)
        {
            // Multiplier entries and wheel slices are child transforms named by their index ("0",
            // "1", ...). The lists from the server must not be longer than the number of children,
            // or Find returns null.
            Transform multiplierElement = PlayPopup_Multipliers.Find(i.ToString());

            multiplierElement.localScale = Vector3.one;
            multiplierElement.GetComponentInChildren<UILabel>().text = "x " + rulesResult.rules.multiplierList[i];
        }

        // set winnings at slices 
        for (int i = 0; i < rulesResult.rules.winnings.Length; i++)
        {
            masterPivot.Find(i.ToString()).GetComponent<RoueTC_Cadran>().Set(i, rulesResult.rules.winnings[i], rulesResult.rules.hasPlatinium);
        }

        // The current multiplier index tells PlayAnimationMultipliers how far along the track to
        // light entries.
        int multiplierTCIndex = rulesResult.rules.GetCurrentMultiplierIndex();

        this.StartCoroutine(PlayAnimationMultipliers(multiplierTCIndex));

        if (!rulesResult.rules.isAllowToPlay)
        {
            SeeYouRoot.SetActive(true);
            Circle.SetActive(false);
        }
        else
        {
            Circle.SetActive(true);
            PlayButton.SetActive(true);
            rootWheel.SetActive(true);
        }

        if (this._indicator != null)
        {
            // The loader's parent object is destroyed once the rules arrive, and _indicator is
            // then checked again in Play before spawning a new one.
            this._indicator.transform.parent.gameObject.DestroyIndicator();
        }

        // The handler unsubscribes itself, so a later rules response does not rebuild the wheel.
        AM.API.WheelTCGame.OnWheelTCGameRulesRequestFinished -= WheelTCGame_OnWheelTCGameRulesRequestFinished;

    }

    IEnumerator PlayAnimationMultipliers(int index)
    {
        // Waiting one frame lets the multiplier elements enabled by the rules handler become
        // active before their tweens are started.
        yield return null;
        // For index 2: entries 0 and 1 light up, then dim after 0.3 s each, with entry 1 also
        // getting its "Done" mark. Entry 2 keeps pulsing (scale group 1) and rotating, and becomes
        // the stored sun.
        for (int i = 0; i <= index; i++)
        {
            Transform elem = PlayPopup_Multipliers.Find(i.ToString());
            elem.transform.localScale = Vector3.one;
            TweenScale sun = elem.Find("Sun").GetComponents<TweenScale>().First(x => x.tweenGroup == 0);
            TweenAlpha light = elem.Find("Light").GetComponent<TweenAlpha>();
            sun.PlayForward();
            light.PlayForward();
            light.transform.localScale = Vector3.one;
            this.sun = sun.transform;
            if (i != index)
            {
                if (i != 0)
                {
                    Component done = elem.Find("Done");
                    done.transform.localScale = Vector3.one;
                    done.GetComponent<TweenAlpha>().PlayForward();
                }
                yield return new WaitForSeconds(0.3f);
                sun.GetComponent<TweenAlpha>().PlayForward();
                light.PlayReverse();
            } else
            {
                sun.GetComponents<TweenScale>().First(x => x.tweenGroup == 1).PlayForward();
                sun.GetComponent<TweenRotation>().PlayForward();
            }
        }
    }

    public void CloseExplication()
    {
        ExplicationRoot.SetActive(false);
        PlayerPrefs.SetInt("WheelExplain", 1);
    }

    public void Play()
    {
        // isPlaying blocks repeated presses until EndRotation clears it after the spin.
        if (isPlaying)
            return;
        isPlaying = true;

        PlayButton.SetActive(false);

        if (this._indicator == null)
        {
            this._indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, this.masterPivot.gameObject, 1, 11000, 0);
        }

        this.WheelSpeed = 0;
        this.updateRotate = true;
        // The sun's rotation and pulse are paused during the spin and re-enabled in EndRotation.
        sun.GetComponent<TweenRotation>().enabled = false;
        sun.GetComponents<TweenScale>().First(x => x.tweenGroup == 1).enabled = false;

        //Show Full Ad
        if (API_AM_Info.PremiumStatus != API_AM_Info.PremiumSubscriptionStatus.PREMIUM && !API_AM_Info.IsAMPlus)
        {
            if (AdHandler.InterstitialAdAvailable())
            {
                AdHandler.OnInterstitialAdClosed += OnVideoEvent;
                AdHandler.instance.ShowInterstitialAd("tc_wheel");
            }
            else
            {
                AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_FW");
                AM.API.WheelTCGame.RequestWheelTCGamePlay(false);
                AM.API.WheelTCGame.OnWheelTCGamePlayRequestFinished += WheelTCGame_OnWheelTCGamePlayRequestFinished;
            }
        }
        else //Premium status, not ad
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_FW");
            AM.API.WheelTCGame.RequestWheelTCGamePlay(false);
            AM.API.WheelTCGame.OnWheelTCGamePlayRequestFinished += WheelTCGame_OnWheelTCGamePlayRequestFinished;
        }
    }

    void OnVideoEvent(string tag)
    {
        // The tag filter ignores ad closures that belong to other features. The handler
        // unsubscribes only once its own tag is seen.
        if (tag == "tc_wheel")
        {
            AM.API.WheelTCGame.RequestWheelTCGamePlay(true);
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_FW");
            AM.API.WheelTCGame.OnWheelTCGamePlayRequestFinished += WheelTCGame_OnWheelTCGamePlayRequestFinished;
            AdHandler.OnInterstitialAdClosed -= OnVideoEvent;
        }
    }

    void Update()
    {

    }


    private void WheelTCGame_OnWheelTCGamePlayRequestFinished(APIJSON.WHEELTCGAME.PlayResult playResult)
    {
        if (_indicator != null)
        {
            _indicator.transform.parent.gameObject.DestroyIndicator();
        }

        // A gain above 1000 allows the rating popup that Close requests.
        if (playResult.result.gain > 1000)
        {
            RatingHandler.canDisplayRating = true;
        }

        // The result is saved because EndRotation and StartWinSequence read it later.
        savedResult = playResult;

        Vector3 rotationValue;

        // Six full turns (2160 degrees) are added, plus indexScore slices. On the 24-slice wheel,
        // index 3 adds 3 × 15 = 45 degrees backward, for 2205 in total. On the 10-slice wheel the
        // slice offset runs forward instead, so index 3 gives 2160 backward and 108 forward.
        if (wheelSections == 24)
            rotationValue = Vector3.back * 6 * 360 + Vector3.back * playResult.result.indexScore * (360 / wheelSections);
        else
            rotationValue = Vector3.back * 6 * 360 + Vector3.forward * playResult.result.indexScore * (360 / wheelSections);


        updateRotate = false;
        // LocalAxisAdd adds the angle to the current rotation, so later spins start from wherever
        // the last one stopped. The 6-second turn follows WheelCurve.
        masterPivot.DOLocalRotate(rotationValue, 6, RotateMode.LocalAxisAdd)
            .OnComplete(EndRotation)
            .SetEase(WheelCurve)
            .OnStart(() =>
            {
                AudioManager.Instance.PlayOneShot("event:/Specials/FW");
            });

        LoadingHandler.Instance.gameNotificationHandler.RefreshTCWheel();

        AM.API.WheelTCGame.OnWheelTCGamePlayRequestFinished -= WheelTCGame_OnWheelTCGamePlayRequestFinished;

    }

    void EndRotation()
    {
        AudioManager.Instance.PlaySound("event:/Specials/FW_win");

        // The onFinished list is cleared before StartWinAnimation is added, so the callback from
        // GetWinnings's earlier use of the same tween does not fire here.
        wheelAlpha.PlayForward();
        wheelAlpha.onFinished.Clear();
        wheelAlpha.AddOnFinished(StartWinAnimation);

        // The base amount is the gain divided by the multiplier, so a gain of 3000 with multiplier
        // 3 shows 1000 × 3 = 3000.
        Win_BaseAmount.text = AMTools.FormatNumberWithSeparator(savedResult.result.gain / savedResult.result.multiplierBonus, false) + " :tc:";
        Win_Factor.text = "x " + savedResult.result.multiplierBonus.ToString();
        Win_FinalAmount.text = AMTools.FormatNumberWithSeparator(savedResult.result.gain, false) + " :tc:";

        sun.GetComponent<TweenRotation>().enabled = true;
        sun.GetComponents<TweenScale>().First(x => x.tweenGroup == 1).enabled = true;

        // The loop length comes from the base-amount array, so the factor and final-amount arrays
        // must be at least as long.
        for (int i = 0; i < Win_BaseAmount_Tweens.Length; i++)
        {
            Win_BaseAmount_Tweens[i].ResetToBeginning();
            Win_Factor_Tweens[i].ResetToBeginning();
            Win_FinalAmount_Tweens[i].ResetToBeginning();
        }


        isPlaying = false;
    }


    void StartWinAnimation()
    {
        this.StartCoroutine(StartWinSequence());
    }

    IEnumerator StartWinSequence()
    {
        Win_Effect.Play();

        yield return new WaitForSeconds(0.3f);

        // The base and factor labels are only revealed when the multiplier is above 1. Otherwise
        // only the final amount appears. Each next step starts at 70% of the previous tween's
        // duration, so the reveals overlap.
        if (savedResult.result.multiplierBonus > 1)
        {
            foreach (var item in Win_BaseAmount_Tweens)
            {
                item.PlayForward();
            }

            AudioManager.Instance.PlayOneShot("event:/Specials/FW_popup");

            yield return new WaitForSeconds(Win_BaseAmount_Tweens[0].duration * 0.7f);

            foreach (var item in Win_Factor_Tweens)
            {
                item.PlayForward();
            }

            AudioManager.Instance.PlayOneShot("event:/Specials/FW_popup");

            yield return new WaitForSeconds(Win_Factor_Tweens[0].duration * 0.7f);
        }

        foreach (var item in Win_FinalAmount_Tweens)
        {
            item.PlayForward();
        }

        AudioManager.Instance.PlayOneShot("event:/Specials/FW_popup");

        yield return new WaitForSeconds(Win_FinalAmount_Tweens[0].duration * 0.7f);

        // The collect button appears only at the end, and Close checks whether it is active to
        // decide whether the winnings still need collecting.
        Win_GetWinningsButton.SetActive(true);
    }


    void HandleOnBadConnection()
    {
        Hashtable parameters = new Hashtable();

        if (!this._refresh)
        {
            parameters.Add("Request", "AllBanks");
        }
    }

    public void OpenPlatinium()
    {
        PlatiniumTweenScale.PlayForward();
        PlatiniumTweenAlpha.PlayForward();
    }

    public void ClosePlatinium()
    {
        PlatiniumTweenScale.PlayReverse();
        PlatiniumTweenAlpha.PlayReverse();
    }

    public void GetWinnings()
    {
        Win_GetWinningsButton.SetActive(false);

        // The travel-card effect's render-queue modifiers are pointed at the widget that parents
        // the TC resource label. The particles are drawn toward the TC logo in the home layout
        // under this popup's parent.
        Win_TCEffect.GetComponentsInChildren<RenderQueueModifier>().ToList().ForEach(x =>
        {
            x.widget = ResourcesUpdater.Instance.TravelCards.label.transform.parent.GetComponent<UIWidget>();
        });

        Win_TCEffect.transform.position = Win_FinalAmount.transform.position;

        var particle = transform.Find("Particle System Explosion TC").gameObject.GetComponent<ParticlesAttractor>();
        particle.particlesAttractor = this.transform.parent.Find("HomePageLayout/Resources/TC/Logo_TC");
        particle.Init();
        particle.playParticle();
        AM.API.Agenda.RequestRoute("home_wheelTCGame_play");
        AM.API.Agenda.RequestRoute("tcwheel_play");

        // The agenda objectives and resource refresh are delayed by 0.55 s.
        StartCoroutine(syncWithRefresh());


        for (int i = 0; i < Win_BaseAmount_Tweens.Length; i++)
        {
            Win_BaseAmount_Tweens[i].ResetToBeginning();
            Win_Factor_Tweens[i].ResetToBeginning();
            Win_FinalAmount_Tweens[i].ResetToBeginning();
        }
        // This replaces the StartWinAnimation callback. Fading the wheel back out then hides the
        // wheel, circle and play button and shows the "see you" panel.
        wheelAlpha.onFinished.Clear();
        EventDelegate.Add(wheelAlpha.onFinished, () =>
        {
            rootWheel.SetActive(false);
            Circle.SetActive(false);
            PlayButton.SetActive(false);
            SeeYouRoot.SetActive(true);
        });

        wheelAlpha.PlayReverse();
    }

    private IEnumerator syncWithRefresh()
    {
        yield return new WaitForSeconds(0.55f);
        AM.API.Agenda.RequestAgendaEndedObjectives();
        ResourcesUpdater.UpdateResources();
    }

    public override void Close()
    {
        // If the popup closes while winnings are still shown, they are collected first, so the
        // collection request and animation still run.
        if (Win_GetWinningsButton.activeInHierarchy)
        {
            GetWinnings();
            AM.API.Agenda.RequestAgendaEndedObjectives();
        }

        if (this._indicator != null)
        {
            this._indicator.transform.parent.gameObject.DestroyIndicator();
        }

        RatingHandler.DisplayRatingPopup();

        AM.API.User.OnBadConnection -= this.HandleOnBadConnection;
        AM.API.WheelTCGame.OnWheelTCGameRulesRequestFinished -= WheelTCGame_OnWheelTCGameRulesRequestFinished;
    }

    public void CloseWheel()
    {
        AMPopupManager.ClosePopup();
    }

    public void GoToGiftShop()
    {
        // When a shop popup is already loaded, the wheel is just closed. Otherwise the shop opens
        // on the "cadeau" category and rating prompts are suppressed again.
        if (AMPopupManager.instance.GetLoadedPopup("Shop") != null)
        {
            this.CloseWheel();
            return;
        }
        Hashtable parameters = new Hashtable();

        parameters.Add("catName", "cadeau");

        PopupOpener.HashOpenShop(parameters);
        RatingHandler.canDisplayRating = false;
    }

    public override void ReturnButtonUse()
    {
        AMPopupManager.ClosePopup();
    }

}
