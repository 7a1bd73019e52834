/*
 * Keeps the player's four currency amounts in static fields and shows them on four UI labels. When
 * the component is enabled, and again whenever AMTools.TimeStamp has moved 300 past the last
 * request, it asks AM.API.Finance for the resources. The answer arrives through
 * OnResourcesRequestFinished and is handled by a coroutine that shakes each changed label and
 * counts its number to the new value. Other code can push amounts straight from any server message
 * with SaveResources, or ask for a new request with UpdateResources. The static missing-amount
 * properties raise an event on each set so listeners can follow.
 */
using System.Collections;
using APIJSON.FINANCES;
using DG.Tweening;
using UnityEngine;

public class ResourcesUpdater : MonoBehaviour
{
    public UILabel AMCoins;
    public UILabel Dollars;
    public UILabel R_Dollars;
    public UILabel TravelCards;
    /// <summary>
    /// These are static, so every part of the game reads the same amounts; while a count tween
    /// runs, each holds the in-between value it last reached.
    /// </summary>
    public static double amCoins = 0;
    public static double dollars = 0;
    /// <summary>
    /// Holds the dollars stored in PlayerPrefs by the previous answer, or the current dollars when
    /// nothing was stored yet.
    /// </summary>
    public static double lastDollarAmount = 0;
    public static double researchDollars = 0;
    public static double travelCards = 0;
    /// <summary>
    /// Set true once an answer has filled the amounts, by UpdateVars or SaveResources; nothing here
    /// sets it back to false.
    /// </summary>
    public static bool resourcesReady = false;

    public GameObject loadingPrefab;
    private LoadingIndicator AMCoins_l;
    private LoadingIndicator Dollars_l;
    /// <summary>
    /// Assigned in Start, so it stays null until the first Start has run; SaveResources checks it
    /// before showing amounts.
    /// </summary>
    public static ResourcesUpdater Instance;
    /// <summary>
    /// Holds the AMTools.TimeStamp value of the last request, which Update compares against.
    /// </summary>
    private int timeRequest;
    /// <summary>
    /// Kept so a new answer can kill a count that is still running for the same amount.
    /// </summary>
    private Tweener amCoinsTween, dollarsTween, researchDollarsTween, travelcardsTween;

    private void Start()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        // OnEnable runs on every activation, including through Show(true), so each one resets the
        // timer and sends a fresh request.
        timeRequest = AMTools.TimeStamp();
        AM.API.Finance.OnResourcesRequestFinished += OnFinish;
        AM.API.Finance.RequestResources();
    }

    private void OnDisable()
    {
        // Unsubscribing keeps OnFinish, which starts a coroutine, from firing while the object is
        // inactive, where Unity cannot start coroutines.
        AM.API.Finance.OnResourcesRequestFinished -= OnFinish;
    }

    private void OnDestroy()
    {
        AM.API.Finance.OnResourcesRequestFinished -= OnFinish;
    }

    private void Update()
    {
        //automatic new request
        if (AMTools.TimeStamp() - timeRequest >= 300) {
            timeRequest = AMTools.TimeStamp();
            AM.API.Finance.RequestResources();
        }
    }

    /// <summary>
    /// Writes random numbers into the four labels and then starts itself again by name, so it keeps
    /// looping until it is stopped.
    /// </summary>
    IEnumerator AnimateNumbers()
    {
        yield return new WaitForSeconds(Time.deltaTime);
        AMCoins.text = AMTools.FormatNumberWithSpace(Random.Range(0, 9999), false, false);
        Dollars.text = AMTools.FormatNumberWithSpace(Random.Range(0, 999999999), false, false);
        R_Dollars.text = AMTools.FormatNumberWithSpace(Random.Range(0, 999999999), false, false);
        TravelCards.text = AMTools.FormatNumberWithSpace(Random.Range(0, 999999), false, false);
        StartCoroutine("AnimateNumbers");
    }
    private void OnFinish(ResourcesRequest resourcesRequest)
    {
        StartCoroutine(UpdateVars(resourcesRequest));
    }

    IEnumerator UpdateVars(ResourcesRequest resourcesRequest)
    {
        // Polls once per frame so the amounts do not change while a workshop effect is still
        // animating.
        while (WorkshopEffectHandler.WaitForEndAnimBeforeUpdateResources)
        {
            yield return null;
        }

        if (amCoins != resourcesRequest.ressources.amCoins)
        {
            Vector3 amcScale = Vector3.one;
            // The shake runs for 0.5 seconds with the pivot at Center so the label grows around
            // its middle; on completion the pivot goes back to Left and the scale back to one.
            AMCoins.transform.DOShakeScale(.5f, .3f, 20, 90, true).OnStart(() =>
            {
                AMCoins.pivot = UIWidget.Pivot.Center;
                amcScale = AMCoins.transform.localScale;
            }).OnComplete(() =>
            {
                AMCoins.pivot = UIWidget.Pivot.Left;
                AMCoins.transform.localScale = Vector3.one;
            });
            // Two tweens writing the same static amount would fight each other, so the earlier one
            // is killed first.
            if (amCoinsTween != null) DOTween.Kill(amCoinsTween.id);
            // Counts in floats over 0.5 seconds; large values lose precision (16777217 becomes
            // 16777216 as a float), so OnComplete writes the exact server value at the end.
            amCoinsTween = DOTween.To(x => amCoins = x, (float)amCoins, (float)resourcesRequest.ressources.amCoins, 0.5f)
              .OnUpdate(() => AMCoins.text = AMTools.FormatNumberWithSpace(amCoins, false, false))
              .OnComplete(() =>
              {
                  amCoins = resourcesRequest.ressources.amCoins;
                  AMCoins.text = AMTools.FormatNumberWithSpace(resourcesRequest.ressources.amCoins, false, false);
              });
        }
        else
        {
            // An unchanged amount is written without animation so the label still shows the
            // current value.
            AMCoins.text = AMTools.FormatNumberWithSpace(amCoins, false, false);
        }

        if (dollars != resourcesRequest.ressources.dollar)
        {
            Vector3 dollarScale = Vector3.one;
            Dollars.transform.DOShakeScale(.5f, .3f, 20, 90, true).OnStart(() =>
            {
                Dollars.pivot = UIWidget.Pivot.Center;
                dollarScale = Dollars.transform.localScale;
            }).OnComplete(() =>
            {
                Dollars.pivot = UIWidget.Pivot.Left;
                Dollars.transform.localScale = Vector3.one;
            });
            if (dollarsTween != null) DOTween.Kill(dollarsTween.id);
            dollarsTween = DOTween.To(x => dollars = x, (float)dollars, (float)resourcesRequest.ressources.dollar, 0.5f)
               .OnUpdate(() => Dollars.text = AMTools.FormatNumberWithSpace(dollars, false, false))
                .OnComplete(() =>
                {
                    dollars = resourcesRequest.ressources.dollar;
                    Dollars.text = AMTools.FormatNumberWithSpace(resourcesRequest.ressources.dollar, false, false);
                });
        }
        else
        {
            Dollars.text = AMTools.FormatNumberWithSpace(dollars, false, false);
        }

        if (researchDollars != resourcesRequest.ressources.researchDollars)
        {
            Vector3 rdollarScale = Vector3.one;
            R_Dollars.transform.DOShakeScale(.5f, .3f, 20, 90, true).OnStart(() =>
            {
                R_Dollars.pivot = UIWidget.Pivot.Center;
                rdollarScale = R_Dollars.transform.localScale;
            }).OnComplete(() =>
            {
                R_Dollars.pivot = UIWidget.Pivot.Left;
                R_Dollars.transform.localScale = Vector3.one;
            });
            if (researchDollarsTween != null) DOTween.Kill(researchDollarsTween.id);
            researchDollarsTween = DOTween.To(x => researchDollars = x, (float)researchDollars, (float)resourcesRequest.ressources.researchDollars, 0.5f)
              .OnUpdate(() => R_Dollars.text = AMTools.FormatNumberWithSpace(researchDollars, false, false))
              .OnComplete(() =>
              {
                  researchDollars = resourcesRequest.ressources.researchDollars;
                  R_Dollars.text = AMTools.FormatNumberWithSpace(resourcesRequest.ressources.researchDollars, false, false);
              });                
        }
        else
        {
            R_Dollars.text = AMTools.FormatNumberWithSpace(researchDollars, false, false);
        }

        if (travelCards != resourcesRequest.ressources.travelCards)
        {
            Vector3 travelcardScale = Vector3.one;
            TravelCards.transform.DOShakeScale(.5f, .3f, 20, 90, true).OnStart(() =>
            {
                TravelCards.pivot = UIWidget.Pivot.Center;
                travelcardScale = TravelCards.transform.localScale;
            }).OnComplete(() =>
            {
                TravelCards.pivot = UIWidget.Pivot.Left;
                TravelCards.transform.localScale = Vector3.one;
            });
            if (travelcardsTween != null) DOTween.Kill(travelcardsTween.id);
            travelcardsTween = DOTween.To(x => travelCards = x, (float)travelCards, (float)resourcesRequest.ressources.travelCards, 0.5f)
              .OnUpdate(() => TravelCards.text = AMTools.FormatNumberWithSpace(travelCards, false, false))
              .OnComplete(() =>
              {
                  travelCards = resourcesRequest.ressources.travelCards;
                  TravelCards.text = AMTools.FormatNumberWithSpace(resourcesRequest.ressources.travelCards, false, false);
              });
        }
        else
        {
            TravelCards.text = AMTools.FormatNumberWithSpace(travelCards, false, false);
        }

        // The stored string comes from the SetString below in the previous run of this coroutine,
        // so lastDollarAmount holds the dollars from the answer before; on the very first answer
        // it falls back to the current value.
        if (!PlayerPrefs.HasKey("lastDollarAmount"))
        {
            lastDollarAmount = dollars;
        }
        else
        {
            lastDollarAmount = System.Convert.ToDouble(PlayerPrefs.GetString("lastDollarAmount"));
        }
        PlayerPrefs.SetString("lastDollarAmount", dollars.ToString());

        
        resourcesReady = true;
    }

    public delegate void OnMissingAmountUpdatedHandler(int value);
    public static event OnMissingAmountUpdatedHandler OnMissingAmcoinAmountUpdated;
    public static event OnMissingAmountUpdatedHandler OnMissingTCAmountUpdated;
    public static event System.Action OnAmPlusStatusUpdated;

    private static int _missingAmcoinsToBuy;
    private static int _missingTCToBuy;

    // What the player lacks for a purchase, shown by the missing-amount labels
    public static int MissingAmcoinsToBuy
    {
        get { return _missingAmcoinsToBuy; }
        // Raises the event on every set, even when the value does not change.
        set { _missingAmcoinsToBuy = value; OnMissingAmcoinAmountUpdated?.Invoke(value); }
    }

    public static int MissingTCToBuy
    {
        get { return _missingTCToBuy; }
        set { _missingTCToBuy = value; OnMissingTCAmountUpdated?.Invoke(value); }
    }

    // Keeps the amounts that an answer of the server carries (those it sent) and shows them
    public static void SaveResources(APIJSON.GLOBAL.BaseMessage message)
    {
        APIJSON.GLOBAL.Resources sent = message?.resources;
        if (sent != null)
        {
            // long.MinValue marks a field the server left out, so only the amounts it sent replace
            // the current ones; these writes skip the count animation.
            if (sent.dollar != long.MinValue) dollars = sent.dollar;
            if (sent.researchDollars != long.MinValue) researchDollars = sent.researchDollars;
            if (sent.amCoins != long.MinValue) amCoins = sent.amCoins;
            if (sent.travelCards != long.MinValue) travelCards = sent.travelCards;
            resourcesReady = true;
            // Unity's bool check on Instance also fails for a destroyed component.
            if (Instance) Instance.ShowAmounts();
        }
        var loading2 = message as APIJSON.LOADING.Loading2;
        if (loading2 != null && loading2.premium != null)
        {
            API_AM_Info._premiumStatus = loading2.premium.status;
            // The raw status is kept as it came; the enum gets it only when it names a defined
            // member, and NONE otherwise.
            API_AM_Info.PremiumStatus = System.Enum.IsDefined(typeof(API_AM_Info.PremiumSubscriptionStatus), loading2.premium.status)
                ? (API_AM_Info.PremiumSubscriptionStatus)loading2.premium.status : API_AM_Info.PremiumSubscriptionStatus.NONE;
            API_AM_Info.EndOfPremiumDate = loading2.premium.limitDate;
            OnAmPlusStatusUpdated?.Invoke();
        }
    }

    // Asks the server for the amounts again (after a purchase or a gain)
    public static void UpdateResources()
    {
        // The answer comes back through OnFinish only while an instance is enabled and subscribed.
        AM.API.Finance.RequestResources();
    }

    public void Show(bool show)
    {
        // Activating the object runs OnEnable, which sends a new request.
        gameObject.SetActive(show);
    }

    private void ShowAmounts()
    {
        AMCoins.text = AMTools.FormatNumberWithSpace(amCoins, false, false);
        Dollars.text = AMTools.FormatNumberWithSpace(dollars, false, false);
        R_Dollars.text = AMTools.FormatNumberWithSpace(researchDollars, false, false);
        TravelCards.text = AMTools.FormatNumberWithSpace(travelCards, false, false);
    }
}
