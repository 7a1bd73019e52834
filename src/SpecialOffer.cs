/*
 * Popup for a timed special offer bought through an in-app purchase. InitOfferParameters stores
 * the offer, builds the purchase object, counts the currencies granted and fills the three- or
 * four-currency layout. ShowSpecialOffer must come after it: it opens the popup, records the show
 * time that CanShowSpecialOffer checks against a ten-hour limit, and starts the countdown. The buy
 * button hands the purchase to IAPHandlerV2 and subscribes to store and server events. Each result
 * handler unsubscribes and ends the loader, and the timeout and bad-connection handlers offer a
 * retry that subscribes again.
 */
using System;
using UnityEngine;
using I2.Loc;
using APIJSON.SHOP;
using DG.Tweening;
using System.Globalization;
using System.Text.RegularExpressions;
using Helper;

public class SpecialOffer : MicroPopup
{
    [Header("Special Offer links")]
    [SerializeField] private UILabel _countdownLabel;
    [SerializeField] private UISprite _countdownGaugeFillSprite;

    [SerializeField] private UITexture _specialOfferTexture3Currencies;
    [SerializeField] private UITexture _specialOfferTexture4Currencies;

    [SerializeField] private GameObject _3currenciesObject;
    [SerializeField] private GameObject _4currenciesObject;

    [SerializeField] private UIButton _buyButton;
    [SerializeField] private UILabel _buyLabel;

    [Header("Special Offer 3 Currencies Content")]
    [SerializeField] private UILabel _dollarAmount3Currencies;
    [SerializeField] private UILabel _nonDiscountAmCoinAmount3Currencies;
    [SerializeField] private UILabel _discountAmCoinAmount3Currencies;
    [SerializeField] private UILabel _nonDiscountTravelCardsAmount3Currencies;
    [SerializeField] private UILabel _discountTravelCardsAmount3Currencies;
    [SerializeField] private UILabel _nonDiscountPriceLabel3Currencies;
    [SerializeField] private UILabel _discountPriceLabel3Currencies;
    [SerializeField] private UILabel _promoLabel3Currencies;

    [Header("Special Offer 4 Currencies Content")]
    [SerializeField] private UILabel _dollarAmount4Currencies;
    [SerializeField] private UILabel _researchDollarAmount4Currencies;
    [SerializeField] private UILabel _nonDiscountAmCoinAmount4Currencies;
    [SerializeField] private UILabel _discountAmCoinAmount4Currencies;
    [SerializeField] private UILabel _nonDiscountTravelCardsAmount4Currencies;
    [SerializeField] private UILabel _discountTravelCardsAmount4Currencies;
    [SerializeField] private UILabel _nonDiscountPriceLabel4Currencies;
    [SerializeField] private UILabel _discountPriceLabel4Currencies;
    [SerializeField] private UILabel _promoLabel4Currencies;

    /// <summary>
    /// This name is passed to InvokeRepeating, so it must match the UpdateCountdown method for the
    /// repeating call to find it.
    /// </summary>
    string UpdateCountdownMethodName = "UpdateCountdown";

    APIJSON.SHOP.Offer _myOffer;

    IAP_Object _myIapObject;

    /// <summary>
    /// Remaining offer time. ShowSpecialOffer sets it, and each UpdateCountdown call reduces it by
    /// one second.
    /// </summary>
    TimeSpan _offerLifeTimeSpan;

    ConfirmationPopup _confirmationPopup;

    WebTextureHelper _webTextureHelper;

    /// <summary>
    /// Number of currency kinds the offer grants, from 0 to 4. Only the counts 3 and 4 have a
    /// layout.
    /// </summary>
    int _nbOfCurrencies;
    /// <summary>
    /// InitOfferParameters sets this and Close clears it. ShowSpecialOffer does nothing while it is
    /// false.
    /// </summary>
    bool _initialized;
    /// <summary>
    /// Prevents loading the picture twice between InitOfferParameters and OnEnable. Close clears it
    /// so the next enable loads again.
    /// </summary>
    bool _textureLoaded;

    /// <summary>
    /// Separate keys keep the last show time for each game mode, chosen by API_AM_Info.IsSpeed.
    /// </summary>
    private const string LastSpecialOfferShownTycoonKey = "LastSpecialOfferShownOnTycoon";
    private const string LastSpecialOfferShownProKey = "LastSpecialOfferShownOnPro";

    /// <summary>
    /// A null offer leaves every field and label unchanged and the popup uninitialized.
    /// </summary>
    public void InitOfferParameters(APIJSON.SHOP.Offer specialOffer, string apiRequestDateTime)
    {
        _myOffer = specialOffer;

        if(_myOffer != null)
        {
            _myIapObject = new IAP_Object()
            {
                offer = _myOffer,
                product = IAPHandlerV2.instance.GetProduct(_myOffer),
                currentDatetime = apiRequestDateTime
            };

            _nbOfCurrencies = 0;

            if (_myOffer.content.dollarAmount > 0) _nbOfCurrencies++;
            if (_myOffer.content.researchDollarAmount > 0) _nbOfCurrencies++;
            // AM coins and travel cards count only when both the normal and the discounted amounts
            // are positive. For example, dollars 1000, research dollars 0, coins 50 and 60, and
            // travel cards 0 and 5 give a count of 2, so neither layout is shown.
            if (_myOffer.content.amCoinsAmount > 0 && _myOffer.content.amCoinsDiscountAmount > 0) _nbOfCurrencies++;
            if (_myOffer.content.travelCardsAmount > 0 && _myOffer.content.travelCardsDiscountAmount > 0) _nbOfCurrencies++;

            _3currenciesObject.SetActive(_nbOfCurrencies == 3);
            _4currenciesObject.SetActive(_nbOfCurrencies == 4);

            // The three-currency texture is used only for a count of 3; every other count loads
            // into the four-currency texture.
            _webTextureHelper = WebTextureHelper.Instantiate(_myOffer.picturePath, _nbOfCurrencies == 3 ? _specialOfferTexture3Currencies : _specialOfferTexture4Currencies);
            // Loading starts only while the object is active in the hierarchy; otherwise OnEnable
            // starts it later.
            if(gameObject.activeInHierarchy)
            {
                _webTextureHelper.Load(1f, true, this);
                _textureLoaded = true;
            }

            HeaderInfo.Header.SetTitle(_myOffer.name);

            SetSpecialOfferContent();

            _buyLabel.text = LocalizationManager.GetTermTranslation("BaseTranslation/Purchase");
            _buyButton.onClick.Clear();
            // The click list is cleared just before, so repeated initialization keeps a single buy
            // handler.
            EventDelegate.Add(_buyButton.onClick, () => { BuySpecialOffer(); });
            _initialized = true;
        }
    }

    private void OnEnable()
    {
        // Picks up a load that InitOfferParameters deferred because the object was inactive at the
        // time.
        if (!_textureLoaded && _webTextureHelper != null)
        {
            _webTextureHelper.Load(1f, true, this);
            _textureLoaded = true;
        }
    }

    public override void Close()
    {
        // Because _initialized is reset, ShowSpecialOffer needs a fresh InitOfferParameters call
        // after closing.
        _initialized = _textureLoaded = false;
        base.Close();
    }

    /// <summary>
    /// Fills the layout that matches _nbOfCurrencies; for any count other than 3 or 4, no label is
    /// written. The four-currency branch does the same work as the three-currency one and also
    /// shows research dollars.
    /// </summary>
    void SetSpecialOfferContent()
    {
        if(_nbOfCurrencies == 3)
        {
            _dollarAmount3Currencies.text = _myOffer.content.dollarAmount.AddCurrencyAndFormat(":dollars:", false);
            _nonDiscountAmCoinAmount3Currencies.text = _myOffer.content.amCoinsAmount.AddCurrencyAndFormat(":amc:", false);
            _discountAmCoinAmount3Currencies.text = _myOffer.content.amCoinsDiscountAmount.AddCurrencyAndFormat(":amc:", false);
            _nonDiscountTravelCardsAmount3Currencies.text = _myOffer.content.travelCardsAmount.AddCurrencyAndFormat(":tc:", false);
            _discountTravelCardsAmount3Currencies.text = _myOffer.content.travelCardsDiscountAmount.AddCurrencyAndFormat(":tc:", false);

            // Without a store product, the price labels keep their previous text, while the
            // reduction percentage is still written.
            if (_myIapObject.product != null)
            {
                // For these currency codes, every number in the store's localized price string is
                // replaced by the price in the current culture's N format, keeping the rest of the
                // string. Other codes show the store string unchanged.
                if (_myIapObject.product.metadata.isoCurrencyCode.Contains("EUR") || _myIapObject.product.metadata.isoCurrencyCode.Contains("JPY") || _myIapObject.product.metadata.isoCurrencyCode.Contains("USD") || _myIapObject.product.metadata.isoCurrencyCode.Contains("GBP"))
                {
                    var regex = new Regex(@"(\d+[,.[:space:]]\d+(?:[.,]\d+)?)|\d+");
                    _discountPriceLabel3Currencies.text = regex.Replace(_myIapObject.product.metadata.localizedPriceString, ((float)_myIapObject.product.metadata.localizedPrice).ToString("N", CultureInfo.CurrentCulture));
                }
                else
                {
                    _discountPriceLabel3Currencies.text = _myIapObject.product.metadata.localizedPriceString;
                }
                // The full price is the store price scaled by offer price over promo price, shown
                // with two decimals and the ISO code appended. For example, a store price of 4.99
                // with offer price 10 and promo price 5 gives 9.98 followed by the code.
                _nonDiscountPriceLabel3Currencies.text = (_myIapObject.product.metadata.localizedPrice * (decimal)(_myOffer.price / _myOffer.promo.price)).ToString("F") + _myIapObject.product.metadata.isoCurrencyCode;
            }

            // The percentage is promo price over offer price, rounded up: 4.99 over 9.99 gives
            // 49.95, which is shown as 50.
            _promoLabel3Currencies.text = LocalizationManager.GetTermTranslation("BaseTranslation/Reduction").Replace("#PERCENT", (Mathf.CeilToInt((float)_myOffer.promo.price / (float)_myOffer.price * 100)).ToString(CultureInfo.InvariantCulture));
        }
        else if(_nbOfCurrencies == 4)
        {
            _dollarAmount4Currencies.text = _myOffer.content.dollarAmount.AddCurrencyAndFormat(":dollars:", false);
            _researchDollarAmount4Currencies.text = _myOffer.content.researchDollarAmount.AddCurrencyAndFormat(":rdollars:", false);
            _nonDiscountAmCoinAmount4Currencies.text = _myOffer.content.amCoinsAmount.AddCurrencyAndFormat(":amc:", false);
            _discountAmCoinAmount4Currencies.text = _myOffer.content.amCoinsDiscountAmount.AddCurrencyAndFormat(":amc:", false);
            _nonDiscountTravelCardsAmount4Currencies.text = _myOffer.content.travelCardsAmount.AddCurrencyAndFormat(":tc:", false);
            _discountTravelCardsAmount4Currencies.text = _myOffer.content.travelCardsDiscountAmount.AddCurrencyAndFormat(":tc:", false);

            if (_myIapObject.product != null)
            {
                if (_myIapObject.product.metadata.isoCurrencyCode.Contains("EUR") || _myIapObject.product.metadata.isoCurrencyCode.Contains("JPY") || _myIapObject.product.metadata.isoCurrencyCode.Contains("USD") || _myIapObject.product.metadata.isoCurrencyCode.Contains("GBP"))
                {
                    var regex = new Regex(@"(\d+[,.[:space:]]\d+(?:[.,]\d+)?)|\d+");
                    _discountPriceLabel4Currencies.text = regex.Replace(_myIapObject.product.metadata.localizedPriceString, ((float)_myIapObject.product.metadata.localizedPrice).ToString("N", CultureInfo.CurrentCulture));
                }
                else
                {
                    _discountPriceLabel4Currencies.text = _myIapObject.product.metadata.localizedPriceString;
                }
                _nonDiscountPriceLabel4Currencies.text = (_myIapObject.product.metadata.localizedPrice * (decimal)(_myOffer.price / _myOffer.promo.price)).ToString("F") + _myIapObject.product.metadata.isoCurrencyCode;
            }

            _promoLabel4Currencies.text = LocalizationManager.GetTermTranslation("BaseTranslation/Reduction").Replace("#PERCENT", (Mathf.CeilToInt((float)_myOffer.promo.price / (float)_myOffer.price * 100)).ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Returns true when no show time is stored for the current mode, or when at least ten hours
    /// have passed since the stored UTC time.
    /// </summary>
    public static bool CanShowSpecialOffer()
    {
        if(API_AM_Info.IsSpeed)
        {
            if (!PlayerPrefs.HasKey(LastSpecialOfferShownTycoonKey))
                return true;

            DateTime lastSpecialOfferShownTime = AMTools.GetDateTime(PlayerPrefs.GetString(LastSpecialOfferShownTycoonKey));
            return (DateTime.UtcNow - lastSpecialOfferShownTime).TotalHours >= 10;
        }
        else
        {
            if (!PlayerPrefs.HasKey(LastSpecialOfferShownProKey))
                return true;

            DateTime lastSpecialOfferShownTime = AMTools.GetDateTime(PlayerPrefs.GetString(LastSpecialOfferShownProKey));
            return (DateTime.UtcNow - lastSpecialOfferShownTime).TotalHours >= 10;
        }
    }

    public void ShowSpecialOffer()
    {
        // Calling this before InitOfferParameters, or after Close, opens nothing and records no
        // time.
        if (_myOffer != null && _initialized)
        {
            Open("");
        
            // The time is written with the invariant culture, so the stored string does not depend
            // on the device locale.
            PlayerPrefs.SetString(API_AM_Info.IsSpeed ? LastSpecialOfferShownTycoonKey : LastSpecialOfferShownProKey, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));

            // Remaining time is the promo end minus the current UTC time.
            _offerLifeTimeSpan = _myOffer.promo.endDate.GetDateTime() - DateTime.UtcNow;

            _countdownLabel.text = AMTools.FormatTime(_offerLifeTimeSpan);
            _countdownGaugeFillSprite.fillAmount = 0;
            // Over one second, the gauge animates from 0 to the elapsed fraction of the promo,
            // which is 1 minus remaining time over total duration; with 48 hours in total and 12
            // left, it reaches 0.75. The per-second countdown starts only when this tween
            // completes, after a further 0.2 seconds.
            DOTween.To(
                () => _countdownGaugeFillSprite.fillAmount,
                x => _countdownGaugeFillSprite.fillAmount = x,
                1f - (float)(_offerLifeTimeSpan.TotalSeconds / (_myOffer.promo.endDate.GetDateTime() - _myOffer.promo.startDate.GetDateTime()).TotalSeconds), 1f)
                .OnComplete(() =>
                {
                    InvokeRepeating(UpdateCountdownMethodName, 0.2f, 1.0f);
                });
        }
    }

    void BuySpecialOffer()
    {
        // Storing the purchase in IAPHandlerV2.CurrentPurchase lets the retry handlers resend it.
        // The listeners are added before the purchase starts, so an early result still reaches
        // this popup.
        IAPHandlerV2.CurrentPurchase = _myIapObject;

        FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionOngoing"));
        AddListeners();
        IAPHandlerV2.controller.InitiatePurchase(_myIapObject.offer.sku, _myIapObject.offer.id.ToString());
    }

    void UpdateCountdown()
    {
        // Counts down one second per call instead of rereading the clock, so the label follows the
        // timing of the repeating call.
        _offerLifeTimeSpan = _offerLifeTimeSpan.Add(TimeSpan.FromSeconds(-1));
        _countdownLabel.text = AMTools.FormatTime(_offerLifeTimeSpan);
        _countdownGaugeFillSprite.fillAmount = 1f - (float)(_offerLifeTimeSpan.TotalSeconds / (_myOffer.promo.endDate.GetDateTime() - _myOffer.promo.startDate.GetDateTime()).TotalSeconds);

        // Once no time remains, the popup is destroyed, which also ends the repeating call.
        if (_offerLifeTimeSpan.TotalSeconds <= 0)
            NGUITools.Destroy(gameObject);
    }

    #region PURCHASE
    /// <summary>
    /// Reuses the confirmation popup set by OnOfferPurchaseTimedOut: its first button runs the
    /// given retry callback and its second closes it. The button labels are set after Open.
    /// </summary>
    void DisplayRetryPopupTimeOut(EventDelegate.Callback callback)
    {
        _confirmationPopup.UpdatePopupLabelsWithKeys("BaseTranslation/Problem", "Popup/PopupBoutique/TimeOutPanel/Label");
        _confirmationPopup.SetAction1(callback);
        _confirmationPopup.SetAction2(() => { _confirmationPopup.Close(); });
        _confirmationPopup.Open("");
        _confirmationPopup.UpdatePopupButtonLabelsWithKeys("Popup/PopupBoutique/OldBtn/Label", "BaseTranslation/Cancel");
    }

    /// <summary>
    /// While a purchase is pending, Android exit handling is blocked.
    /// OnOfferPurchaseRequestFinished listens to both the store success event and the server's
    /// offer event; whichever fires first unsubscribes both.
    /// </summary>
    void AddListeners()
    {
        AndroidExit.DoNotClose = true;

        IAPHandlerV2.OnPurchaseProcessSucceeded += OnOfferPurchaseRequestFinished;
        IAPHandlerV2.OnPurchaseProcessFailed += OnOfferPurchaseFailed;
        AM.API.Shop.OnShopOfferPurchaseRequestFinished += OnOfferPurchaseRequestFinished;
        AM.API.Shop.OnShopPurchaseTimedOut += OnOfferPurchaseTimedOut;
        AM.API.User.OnBadConnection += OnOfferPurchaseBadConnection;
    }

    /// <summary>
    /// Mirrors AddListeners exactly. Every result handler calls it first, so one purchase produces
    /// one outcome.
    /// </summary>
    void RemoveListeners()
    {
        AndroidExit.DoNotClose = false;

        IAPHandlerV2.OnPurchaseProcessSucceeded -= OnOfferPurchaseRequestFinished;
        IAPHandlerV2.OnPurchaseProcessFailed -= OnOfferPurchaseFailed;
        AM.API.Shop.OnShopOfferPurchaseRequestFinished -= OnOfferPurchaseRequestFinished;
        AM.API.Shop.OnShopPurchaseTimedOut -= OnOfferPurchaseTimedOut;
        AM.API.User.OnBadConnection -= OnOfferPurchaseBadConnection;
    }

    void OnOfferPurchaseRequestFinished(APIJSON.GLOBAL.BaseMessage json, bool isSwap)
    {
        RemoveListeners();

        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        // Status 1 is the only success: the popup closes and the reward popup shows the offer
        // picture from the active layout's texture. Any other status shows a failure message.
        if (json.status == 1)
        {
            Close();
            RewardPopupManager.ShowShopReward((_nbOfCurrencies == 3 ? _specialOfferTexture3Currencies.mainTexture : _specialOfferTexture4Currencies.mainTexture), _myOffer.name, LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionSuccess"), null);

            AM.SendInfoToGA("Fin Achat Sans Achat en attente", "AirlineID:" + API_AM_Info._id_player);
        }
        else
        {
            AM.SendInfoToGA("Erreur Achat ! Special Offer", "AirlineID:" + API_AM_Info._id_player + "     message:" + json.fullErrorMessage + "    error code:" + json.errorCode);
            ErrorPopup.DisplayErrorWithContent("Popup/PopupShop/TransactionFailure");
        }
    }

    /// <summary>
    /// A store-side failure: the store's reason text is appended to the localized failure message.
    /// </summary>
    void OnOfferPurchaseFailed(string purchaseFailureReason)
    {
        RemoveListeners();

        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        AM.SendInfoToGA("Erreur Achat ! Special Offer (OnOfferPurchaseFailed server response)", "AirlineID:" + API_AM_Info._id_player);
        ErrorPopup.DisplayErrorWithContent(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionFailure") + "\n" + purchaseFailureReason);
    }

    /// <summary>
    /// After a timeout, listeners are added again only if the player chooses retry, which resends
    /// IAPHandlerV2.CurrentPurchase instead of starting a new purchase.
    /// </summary>
    void OnOfferPurchaseTimedOut(bool isSwap)
    {
        RemoveListeners();

        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        _confirmationPopup = HomePopupManager.ConfirmationPopup();
        DisplayRetryPopupTimeOut(
            () =>
            {
                _confirmationPopup.Close();
                FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionOngoing"));
                AddListeners();
                IAPHandlerV2.instance.RetryPurchase(IAPHandlerV2.CurrentPurchase);
            });

        AM.SendInfoToGA("Fin Achat Avec Code 408", "AirlineID:" + API_AM_Info._id_player);
    }

    /// <summary>
    /// Same retry flow as the timeout, but through the generic connection error popup instead of
    /// the confirmation popup.
    /// </summary>
    void OnOfferPurchaseBadConnection()
    {
        RemoveListeners();

        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        ErrorPopup.DisplayConnectionError(
           () =>
           {
               FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionOngoing"));
               AddListeners();
               IAPHandlerV2.instance.RetryPurchase(IAPHandlerV2.CurrentPurchase);
           });
    }
    #endregion
}
