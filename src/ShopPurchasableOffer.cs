/*
 * Shows one shop offer card and runs its purchase. The caller passes the offer data in through
 * SetParametersAndInitialize, and Initialize fills in the picture, the content and discount
 * labels, the skins, the countdown and the displayed price. When the offer is in promo or is
 * special, a repeating Invoke counts the remaining time down once per second and strips the promo
 * display, or destroys a special card, when the time runs out. A buy takes one of two routes. One
 * is a store purchase through IAPHandlerV2. The other, used when IsSwitch is set, is a coin swap
 * sent through AM.API.Shop. Both routes subscribe the same static handlers, and each handler
 * unsubscribes them all before it shows the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using DG.Tweening;
using Helper;
using I2.Loc;
using UnityEngine;

public class ShopPurchasableOffer : ShopPurchasable
{
  [Header("Purchasable Offer")]
  [SerializeField]
  private UILabel[] _detailsLeft;
  [SerializeField]
  private UILabel[] _detailsRight;
  [SerializeField]
  private GameObject _promoSkin;
  [SerializeField]
  private GameObject _specialOfferSkin;
  [SerializeField]
  private GameObject _countdownObject;
  [SerializeField]
  private GameObject[] _contentItems;
  [SerializeField]
  private GameObject[] _promoDetailsObjects;
  [SerializeField]
  private UILabel _specialOfferLabel;
  [SerializeField]
  private UISprite _countdownGaugeFillSprite;
  [SerializeField]
  private UITable[] _uiTables;
  [SerializeField]
  private UIGrid[] _uiGrids;
  /// <summary>
  /// The offer data as given by the caller. Its promo dates drive both the promo check and the
  /// countdown.
  /// </summary>
  private APIJSON.SHOP.Offer _myOffer;
  private IAP_Object _myIapObject;
  /// <summary>
  /// The server time string from the shop request. The promo window is tested against it rather
  /// than the device clock, and it is also copied into the IAP object.
  /// </summary>
  private string _apiRequestDateTime;
  private bool _initialized;
  private bool _isInPromo;
  private bool _isSpecialOffer;
  private bool _refreshCountdown;
  /// <summary>
  /// The time left before the promo ends. It is taken from the clock in LaunchCountdown and then
  /// reduced by one second on each tick.
  /// </summary>
  private TimeSpan _offerLifeTimeSpan;
  /// <summary>
  /// Used only when a special offer expires, to lay out the parent grid again after this card is
  /// destroyed.
  /// </summary>
  private UIGrid _uiGridReference;
  /// <summary>
  /// These name the two tick methods. The Invoke calls below use matching string literals, so
  /// renaming a tick method means changing those strings too.
  /// </summary>
  private const string UpdateCountdownWithFillGaugeMethodName = "UpdateCountdownWithFillGauge";
  private const string UpdateCountdownMethodName = "UpdateCountdown";

  public void SetParametersAndInitialize(
    APIJSON.SHOP.Offer offer,
    string apiRequestDateTime,
    ConfirmationPopup confirmationPopupRef,
    ShopPopup shopPopupRef,
    bool special,
    UIGrid uiGridRef = null,
    bool forceFullInitialization = false)
  {
    // References and the grid are refreshed on every call, but the layout is rebuilt only the
    // first time or when forceFullInitialization is set. A null grid keeps the one stored earlier.
    this._myOffer = offer;
    this._apiRequestDateTime = apiRequestDateTime;
    this._confirmationPopup = confirmationPopupRef;
    this._shopPopup = shopPopupRef;
    this._isSpecialOffer = special;
    if ((UnityEngine.Object) uiGridRef != (UnityEngine.Object) null)
      this._uiGridReference = uiGridRef;
    if (this._initialized && !forceFullInitialization)
      return;
    this.Initialize();
  }

  protected override void Initialize()
  {
    // The texture is loaded straight away only if the card is active in the hierarchy.
    this._webTextureHelper = WebTextureHelper.Instantiate(this._myOffer.picturePath, this._purchasableTexture);
    if (this.gameObject.activeInHierarchy)
      this._webTextureHelper.Load(1f, true);
    this._purchasableTexture.fixedAspect = true;
    // A special offer counts as in promo even without valid promo dates. This flag has to be set
    // before SetOfferContentDetails, which reads it to decide whether discount lines are shown.
    this._isInPromo = ShopPurchasableOffer.IsInPromo(this._myOffer.promo, AMTools.GetDateTime(this._apiRequestDateTime)) || this._isSpecialOffer;
    this.SetOfferContentDetails(this._myOffer);
    if ((UnityEngine.Object) this._promoSkin != (UnityEngine.Object) null)
      this._promoSkin.SetActive(this._isInPromo && !this._isSpecialOffer);
    if ((UnityEngine.Object) this._specialOfferSkin != (UnityEngine.Object) null)
      this._specialOfferSkin.SetActive(this._isSpecialOffer);
    if (this._isSpecialOffer)
      this._specialOfferLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupShop/SpecialOfferLabel", true, 0, true);
    if ((UnityEngine.Object) this._countdownObject != (UnityEngine.Object) null)
    {
      if (this._isInPromo || this._isSpecialOffer)
        this.LaunchCountdown();
      else
        this._countdownObject.SetActive(false);
    }
    if ((UnityEngine.Object) this._title != (UnityEngine.Object) null)
      this._title.text = this._myOffer.name;
    // The IAP object bundles the offer, its store product (which may be null) and the server time.
    // BuyPurchasable later hands it to IAPHandlerV2 as the current purchase.
    this._myIapObject = new IAP_Object()
    {
      offer = this._myOffer,
      product = IAPHandlerV2.instance.GetProduct(this._myOffer),
      currentDatetime = this._apiRequestDateTime
    };
    if (this._myIapObject.product != null)
    {
      // For these four currency codes, every number found in the store's localized string is
      // replaced by the numeric price formatted with "N" in the current culture, and the symbol
      // text is kept. For example, "$4.99" becomes "$4.99" under en-US but "$4,99" under fr-FR.
      // Any other currency shows the store string unchanged.
      if (this._myIapObject.product.metadata.isoCurrencyCode.Contains("EUR") || this._myIapObject.product.metadata.isoCurrencyCode.Contains("JPY") || this._myIapObject.product.metadata.isoCurrencyCode.Contains("USD") || this._myIapObject.product.metadata.isoCurrencyCode.Contains("GBP"))
      {
        Regex regex = new Regex("(\\d+[,.[:space:]]\\d+(?:[.,]\\d+)?)|\\d+");
        this._buyPrice.text = regex.Replace(this._myIapObject.product.metadata.localizedPriceString, ((float) this._myIapObject.product.metadata.localizedPrice).ToString("N", (IFormatProvider) CultureInfo.CurrentCulture));
      }
      else
        this._buyPrice.text = this._myIapObject.product.metadata.localizedPriceString;
    }
    else if (this._myIapObject.IsSwitch)
    {
      // With no store product, a swap offer shows its coin price. The promo price is shown only
      // while in promo and when it is greater than zero. Any other offer without a product is
      // disabled.
      if (this._isInPromo)
        this._buyPrice.text = this._myOffer.promo.price <= 0.0 ? AMTools.AddCurrencyAndFormat(this._myOffer.price, ":amc:", false) : AMTools.AddCurrencyAndFormat(this._myOffer.promo.price, ":amc:", false);
      else
        this._buyPrice.text = AMTools.AddCurrencyAndFormat(this._myOffer.price, ":amc:", false);
    }
    else
      this.EnablePurchasable(false);
    base.Initialize();
    this._initialized = true;
  }

  protected override void BuyPurchasable()
  {
    // Set before either route, because the timeout and bad-connection retries read
    // IAPHandlerV2.CurrentPurchase rather than this card's own field.
    IAPHandlerV2.CurrentPurchase = this._myIapObject;
    if (this._myIapObject.IsSwitch)
    {
      // With no confirmation popup the swap cannot be confirmed, so the buy does nothing.
      if (!((UnityEngine.Object) this._confirmationPopup != (UnityEngine.Object) null))
        return;
      this.DisplayConfirmationPopupSwap((EventDelegate.Callback) (() =>
      {
        // The callback runs when the user confirms. Coins are checked again at that moment, and
        // the shortfall is truncated to a long. For example, a price of 150 with 100 coins opens
        // the overlay asking for 50.
        double num = this._isInPromo ? this._myIapObject.offer.promo.price : this._myIapObject.offer.price;
        this._confirmationPopup.Close();
        if (ResourcesUpdater.amCoins >= num)
        {
          FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionOngoing", true, 0, true));
          this.AddListeners();
          this.RequestSwap(num);
        }
        else
        {
          MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, (long) (num - ResourcesUpdater.amCoins));
          AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
        }
      }), !this._isInPromo ? this._myIapObject.offer.price : this._myIapObject.offer.promo.price, !this._isInPromo ? this._myIapObject.offer.content.travelCardsAmount : this._myIapObject.offer.content.travelCardsDiscountAmount);
    }
    else
    {
      FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionOngoing", true, 0, true));
      this.AddListeners();
      // Store route: the loader and listeners come first so that success or failure from
      // IAPHandlerV2 reaches this card.
      IAPHandlerV2.controller.InitiatePurchase(this._myIapObject.offer.sku, this._myIapObject.offer.id.ToString());
    }
  }

  /// <summary>
  /// The price is written with the invariant culture so the decimal separator is a dot whatever the
  /// device locale. The stored server time string is parsed back into a DateTime.
  /// </summary>
  private void RequestSwap(double swapPrice) => AM.API.Shop.SendShopOfferPurchase(this._myIapObject.offer.id.ToString(), swapPrice.ToString((IFormatProvider) CultureInfo.InvariantCulture), DateTime.Parse(this._myIapObject.currentDatetime), "", "", "", true);

  private void OnDisable()
  {
    // Stops the repeating ticks while the card is hidden. OnEnable restarts them, with the
    // remaining time taken fresh from the clock.
    if (!this._initialized || !this._isInPromo && !this._isSpecialOffer)
      return;
    this.CancelInvoke("UpdateCountdownWithFillGauge");
    this.CancelInvoke("UpdateCountdown");
  }

  protected override void OnEnable()
  {
    base.OnEnable();
    if (!this._initialized || !this._isInPromo && !this._isSpecialOffer)
      return;
    // LaunchCountdown recomputes the time from DateTime.UtcNow, so time that passed while the card
    // was disabled is counted.
    this.LaunchCountdown();
  }

  /// <summary>
  /// A label-only card ticks every second after 0.2 s. A card with a gauge first tweens the fill
  /// from 0 to the elapsed fraction over one second, and starts the ticks only when that tween
  /// completes.
  /// </summary>
  private void LaunchCountdown()
  {
    this._offerLifeTimeSpan = this._myOffer.promo.endDate.GetDateTime() - DateTime.UtcNow;
    this._countdownLabel.text = AMTools.FormatTime(this._offerLifeTimeSpan, false);
    if ((UnityEngine.Object) this._countdownGaugeFillSprite == (UnityEngine.Object) null)
    {
      this.InvokeRepeating("UpdateCountdown", 0.2f, 1f);
    }
    else
    {
      this._countdownGaugeFillSprite.fillAmount = 0.0f;
      // Fill is 1 minus remaining time over promo length. For example, a 10 h promo with 2.5 h
      // left tweens the gauge to 0.75.
      DOTween.To(() => this._countdownGaugeFillSprite.fillAmount, x => this._countdownGaugeFillSprite.fillAmount = x, 1f - (float) (this._offerLifeTimeSpan.TotalSeconds / (this._myOffer.promo.endDate.GetDateTime() - this._myOffer.promo.startDate.GetDateTime()).TotalSeconds), 1f).OnComplete(() => this.InvokeRepeating("UpdateCountdownWithFillGauge", 0.2f, 1f));
    }
  }

  /// <summary>
  /// Each tick subtracts one second and recomputes the fill against the full promo length, so the
  /// gauge rises as the end nears.
  /// </summary>
  private void UpdateCountdownWithFillGauge()
  {
    this._offerLifeTimeSpan = this._offerLifeTimeSpan.Add(TimeSpan.FromSeconds(-1.0));
    this._countdownLabel.text = AMTools.FormatTime(this._offerLifeTimeSpan, false);
    this._countdownGaugeFillSprite.fillAmount = 1f - (float) (this._offerLifeTimeSpan.TotalSeconds / (this._myOffer.promo.endDate.GetDateTime() - this._myOffer.promo.startDate.GetDateTime()).TotalSeconds);
    if (this._offerLifeTimeSpan.TotalSeconds > 0.0)
      return;
    // At or below zero, a special card is destroyed and the grid laid out again. An ordinary promo
    // card only loses its promo display.
    if (this._isSpecialOffer)
    {
      NGUITools.Destroy(this.gameObject);
      this._uiGridReference.Reposition();
    }
    else
      this.RemovePromoSkin();
  }

  private void UpdateCountdown()
  {
    this._offerLifeTimeSpan = this._offerLifeTimeSpan.Add(TimeSpan.FromSeconds(-1.0));
    this._countdownLabel.text = AMTools.FormatTime(this._offerLifeTimeSpan, false);
    if (this._offerLifeTimeSpan.TotalSeconds > 0.0)
      return;
    this.RemovePromoSkin();
  }

  /// <summary>
  /// Returns the card to its non-promo look. It hides the skin, countdown and discount rows, and
  /// writes the base content amounts back into both label columns, removing the discount text from
  /// the right column.
  /// </summary>
  private void RemovePromoSkin()
  {
    this._promoSkin.SetActive(false);
    if ((UnityEngine.Object) this._countdownObject != (UnityEngine.Object) null)
      this._countdownObject.SetActive(false);
    if (this._promoDetailsObjects != null)
    {
      for (int index = 0; index < this._promoDetailsObjects.Length; ++index)
        this._promoDetailsObjects[index].SetActive(false);
    }
    // The same order of currencies as SetOfferContentDetails, so each slot keeps the line it had
    // there. Slots beyond the list hide their content item.
    List<string> _displayList = new List<string>();
    if (this._myOffer.content.amCoinsAmount > 0.0)
      _displayList.Add(AMTools.AddCurrencyAndFormat(this._myOffer.content.amCoinsAmount, ":amc:", false));
    if (this._myOffer.content.travelCardsAmount > 0.0)
      _displayList.Add(AMTools.AddCurrencyAndFormat(this._myOffer.content.travelCardsAmount, ":tc:", false));
    if (this._myOffer.content.dollarAmount > 0.0)
      _displayList.Add(AMTools.AddCurrencyAndFormat(this._myOffer.content.dollarAmount, ":dollars:", false));
    if (this._myOffer.content.researchDollarAmount > 0.0)
      _displayList.Add(AMTools.AddCurrencyAndFormat(this._myOffer.content.researchDollarAmount, ":rdollars:", false));
    if (this._myOffer.content.ticketsAmount > 0.0)
      _displayList.Add(AMTools.AddCurrencyAndFormat(this._myOffer.content.ticketsAmount, ":tickets:", false));
    if (this._detailsRight != null)
    {
      for (int index = 0; index < this._detailsRight.Length; ++index)
      {
        if (_displayList.Count > index)
        {
          if (this._detailsRight.Length > index)
            this._detailsRight[index].text = _displayList[index];
          if (this._detailsLeft != null && this._detailsLeft.Length > index)
            this._detailsLeft[index].text = _displayList[index];
        }
        else
          this._contentItems?[index].SetActive(false);
      }
    }
    // Tables and grids are laid out again because rows were hidden or their text changed size.
    if (this._uiTables != null)
    {
      for (int index = 0; index < this._uiTables.Length; ++index)
        this._uiTables[index].Reposition();
    }
    if (this._uiGrids == null)
      return;
    for (int index = 0; index < this._uiGrids.Length; ++index)
      this._uiGrids[index].Reposition();
  }

  /// <summary>
  /// Both bounds are exclusive. A promo with either date missing is never active, and a time
  /// exactly equal to the start or the end counts as outside.
  /// </summary>
  private static bool IsInPromo(APIJSON.SHOP.Promo promo, DateTime now)
  {
    if (promo.startDate.date == null || promo.endDate.date == null)
      return false;
    DateTime dateTime1 = AMTools.GetDateTime(promo.startDate.date);
    DateTime dateTime2 = AMTools.GetDateTime(promo.endDate.date);
    DateTime dateTime3 = now;
    return dateTime1 < dateTime3 && dateTime2 > dateTime3;
  }

  /// <summary>
  /// Fills the labels in two passes. The first writes each positive base amount into the left and
  /// right labels, in the order coins, travel cards, dollars, research dollars, tickets. Slots with
  /// no amount hide their content item. For example, 100 coins and 5 travel cards in three slots
  /// fill slots 0 and 1 and hide slot 2.
  /// </summary>
  private void SetOfferContentDetails(APIJSON.SHOP.Offer offer)
  {
    List<string> _displayContentList = new List<string>();
    if (offer.content.amCoinsAmount > 0.0)
      _displayContentList.Add(AMTools.AddCurrencyAndFormat(offer.content.amCoinsAmount, ":amc:", false));
    if (offer.content.travelCardsAmount > 0.0)
      _displayContentList.Add(AMTools.AddCurrencyAndFormat(offer.content.travelCardsAmount, ":tc:", false));
    if (offer.content.dollarAmount > 0.0)
      _displayContentList.Add(AMTools.AddCurrencyAndFormat(offer.content.dollarAmount, ":dollars:", false));
    if (offer.content.researchDollarAmount > 0.0)
      _displayContentList.Add(AMTools.AddCurrencyAndFormat(offer.content.researchDollarAmount, ":rdollars:", false));
    if (offer.content.ticketsAmount > 0.0)
      _displayContentList.Add(AMTools.AddCurrencyAndFormat(offer.content.ticketsAmount, ":tickets:", false));
    if (this._detailsRight != null)
    {
      for (int index = 0; index < this._detailsRight.Length; ++index)
      {
        if (_displayContentList.Count > index)
        {
          if (this._detailsRight.Length > index)
            this._detailsRight[index].text = _displayContentList[index];
          if (this._detailsLeft != null && this._detailsLeft.Length > index)
            this._detailsLeft[index].text = _displayContentList[index];
        }
        else
          this._contentItems?[index].SetActive(false);
      }
    }
    _displayContentList.Clear();
    // The second pass, run only in promo, overwrites the right labels with the positive discount
    // amounts (coins, travel cards, tickets), each wrapped in an NGUI color tag and closed by [-].
    // The left labels keep the base amounts. Slots with no discount hide their promo detail
    // object.
    if (this._isInPromo)
    {
      if (offer.content.amCoinsDiscountAmount > 0.0)
        _displayContentList.Add(AMTools.AddCurrencyAndFormat(offer.content.amCoinsDiscountAmount, ":amc:", false));
      if (offer.content.travelCardsDiscountAmount > 0.0)
        _displayContentList.Add(AMTools.AddCurrencyAndFormat(offer.content.travelCardsDiscountAmount, ":tc:", false));
      if (offer.content.ticketsDiscountAmount > 0.0)
        _displayContentList.Add(AMTools.AddCurrencyAndFormat(offer.content.ticketsDiscountAmount, ":tickets:", false));
      if (this._detailsLeft != null)
      {
        for (int index = 0; index < this._detailsLeft.Length; ++index)
        {
          if (_displayContentList.Count > index)
          {
            if (this._detailsRight != null && this._detailsRight.Length > index)
            {
              this._detailsRight[index].text = "[03FA06]" + _displayContentList[index] + "[-]";
            }
          }
          else
            this._promoDetailsObjects?[index].SetActive(false);
        }
      }
    }
    else if (this._promoDetailsObjects != null)
    {
      for (int index = 0; index < this._promoDetailsObjects.Length; ++index)
        this._promoDetailsObjects[index].SetActive(false);
    }
    if (this._uiTables != null)
    {
      for (int index = 0; index < this._uiTables.Length; ++index)
        this._uiTables[index].Reposition();
    }
    if (this._uiGrids == null)
      return;
    for (int index = 0; index < this._uiGrids.Length; ++index)
      this._uiGrids[index].Reposition();
  }

  private void DisplayConfirmationPopupSwap(
    EventDelegate.Callback callback,
    double priceAmCoins,
    double valueTravelCards)
  {
    // The confirmation text fills the #VALUEAMC and #VALUETRAV placeholders of the translated term
    // with the formatted coin price and travel-card amount. The second button only closes the
    // popup.
    this._confirmationPopup.UpdatePopupLabelsWithKeys("Popup/PopupShop/SwapTitle", "");
    this._confirmationPopup.UpdatePopupContentLabel(LocalizationManager.GetTermTranslation("Popup/PopupShop/SwapConfirmation").Replace("#VALUEAMC", AMTools.AddCurrencyAndFormat(priceAmCoins, ":amc:", false)).Replace("#VALUETRAV", AMTools.AddCurrencyAndFormat(valueTravelCards, ":tc:", false)));
    this._confirmationPopup.SetAction1(callback);
    this._confirmationPopup.SetAction2((EventDelegate.Callback) (() => this._confirmationPopup.Close()));
    this._confirmationPopup.Open("");
  }

  /// <summary>
  /// The popup shown after a store purchase times out. Its first button runs the retry callback.
  /// The button labels are set after Open.
  /// </summary>
  private void DisplayConfirmationPopupTimeOut(EventDelegate.Callback callback)
  {
    this._confirmationPopup.UpdatePopupLabelsWithKeys("BaseTranslation/Problem", "Popup/PopupBoutique/TimeOutPanel/Label");
    this._confirmationPopup.SetAction1(callback);
    this._confirmationPopup.SetAction2((EventDelegate.Callback) (() => this._confirmationPopup.Close()));
    this._confirmationPopup.Open("");
    this._confirmationPopup.UpdatePopupButtonLabelsWithKeys("Popup/PopupBoutique/OldBtn/Label", "BaseTranslation/Cancel");
  }

  /// <summary>
  /// AndroidExit.DoNotClose stays true for the whole transaction. Each result handler below calls
  /// RemoveListeners first, so one result ends the transaction and no handler stays attached to
  /// these static events. Every retry subscribes again before it sends its request.
  /// </summary>
  private void AddListeners()
  {
    AndroidExit.DoNotClose = true;
    // Both store success and the shop API's purchase result go to the same handler, which is why
    // it takes an isSwap flag.
    IAPHandlerV2.OnPurchaseProcessSucceeded += new IAPHandlerV2.PurchaseProcessSuccededDelegate(this.OnOfferPurchaseRequestFinished);
    IAPHandlerV2.OnPurchaseProcessFailed += new IAPHandlerV2.PurchaseProcessFailedDelegate(this.OnOfferPurchaseFailed);
    AM.API.Shop.OnShopOfferPurchaseRequestFinished += new API_AM_SHOP.OnShopOfferPurchaseFinishedHandler(this.OnOfferPurchaseRequestFinished);
    AM.API.Shop.OnShopPurchaseTimedOut += new API_AM_SHOP.OnShopPurchaseTimedOutHandler(this.OnOfferPurchaseTimedOut);
    AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(this.OnOfferPurchaseBadConnection);
  }

  private void RemoveListeners()
  {
    AndroidExit.DoNotClose = false;
    // Unsubscribing with new delegate instances works because C# delegates compare equal when they
    // share the same target and method.
    IAPHandlerV2.OnPurchaseProcessSucceeded -= new IAPHandlerV2.PurchaseProcessSuccededDelegate(this.OnOfferPurchaseRequestFinished);
    IAPHandlerV2.OnPurchaseProcessFailed -= new IAPHandlerV2.PurchaseProcessFailedDelegate(this.OnOfferPurchaseFailed);
    AM.API.Shop.OnShopOfferPurchaseRequestFinished -= new API_AM_SHOP.OnShopOfferPurchaseFinishedHandler(this.OnOfferPurchaseRequestFinished);
    AM.API.Shop.OnShopPurchaseTimedOut -= new API_AM_SHOP.OnShopPurchaseTimedOutHandler(this.OnOfferPurchaseTimedOut);
    AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(this.OnOfferPurchaseBadConnection);
  }

  private void OnOfferPurchaseRequestFinished(APIJSON.GLOBAL.BaseMessage json, bool isSwap)
  {
    this.RemoveListeners();
    FullScreenLoader.InfiniteLoader.StaticEndLoading();
    // On status 1, the top reward animation uses the first positive amount in the order coins,
    // travel cards, dollars, research dollars. It is turned off when the offer has none of these,
    // or when offerType contains "pack". Closing the reward popup reloads the shop's offers.
    if (json.status == 1)
    {
      bool displayTopReward = !this._myOffer.offerType.Contains("pack");
      CurrenciesParticlesManagement.CurrencyType rewardType;
      if (this._myOffer.content.amCoinsAmount > 0.0)
      {
        rewardType = CurrenciesParticlesManagement.CurrencyType.AMCoins;
      }
      else if (this._myOffer.content.travelCardsAmount > 0.0)
      {
        rewardType = CurrenciesParticlesManagement.CurrencyType.TravelCards;
      }
      else if (this._myOffer.content.dollarAmount > 0.0)
      {
        rewardType = CurrenciesParticlesManagement.CurrencyType.Dollars;
      }
      else if (this._myOffer.content.researchDollarAmount > 0.0)
      {
        rewardType = CurrenciesParticlesManagement.CurrencyType.RDollars;
      }
      else
      {
        displayTopReward = false;
        rewardType = CurrenciesParticlesManagement.CurrencyType.Dollars;
      }
      RewardPopupManager.ShowShopReward(this._purchasableTexture.mainTexture, this._myOffer.name, LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionSuccess", true, 0, true), new EventDelegate.Callback(this._shopPopup.ReloadOffersAfterSuccessfulBuy), displayTopReward, rewardType);
      AM.SendInfoToGA("Fin Achat Sans Achat en attente", "AirlineID:" + API_AM_Info._id_player);
    }
    else if (isSwap && json.errorCode == 108)
    {
      MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, (long) ((this._isInPromo ? this._myIapObject.offer.promo.price : this._myIapObject.offer.price) - ResourcesUpdater.amCoins));
      AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
    }
    else
      ErrorPopup.DisplayErrorFromServer(json);
  }

  private void OnOfferPurchaseFailed(string purchaseFailureReason)
  {
    this.RemoveListeners();
    FullScreenLoader.InfiniteLoader.StaticEndLoading();
    ErrorPopup.DisplayErrorWithContent(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionFailure", true, 0, true) + "\n" + purchaseFailureReason);
  }

  /// <summary>
  /// A swap timeout offers a retry that resends the same price. A store timeout offers a retry of
  /// IAPHandlerV2's current purchase. Both retries subscribe the listeners again, and the analytics
  /// event is sent whichever popup is shown.
  /// </summary>
  private void OnOfferPurchaseTimedOut(bool isSwap)
  {
    this.RemoveListeners();
    FullScreenLoader.InfiniteLoader.StaticEndLoading();
    if (isSwap)
    {
      ErrorPopup.DisplayConnectionError((EventDelegate.Callback) (() =>
      {
        this.AddListeners();
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionOngoing", true, 0, true));
        this.RequestSwap(this._isInPromo ? this._myIapObject.offer.promo.price : this._myIapObject.offer.price);
      }));
    }
    else
    {
      this.DisplayConfirmationPopupTimeOut((EventDelegate.Callback) (() =>
      {
        this._confirmationPopup.Close();
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionOngoing", true, 0, true));
        this.AddListeners();
        IAPHandlerV2.instance.RetryPurchase(IAPHandlerV2.CurrentPurchase);
      }));
    }
    AM.SendInfoToGA("Fin Achat Avec Code 408", "AirlineID:" + API_AM_Info._id_player);
  }

  /// <summary>
  /// The shop popup decides how to present the connection error. Its retry callback subscribes
  /// again and retries the current purchase through IAPHandlerV2.
  /// </summary>
  private void OnOfferPurchaseBadConnection()
  {
    this.RemoveListeners();
    FullScreenLoader.InfiniteLoader.StaticEndLoading();
    this._shopPopup.HandleShopBadConnection((EventDelegate.Callback) (() =>
    {
      FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionOngoing", true, 0, true));
      this.AddListeners();
      IAPHandlerV2.instance.RetryPurchase(IAPHandlerV2.CurrentPurchase);
    }));
  }
}
