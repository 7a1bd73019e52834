/*
 * Runs the purchase of one special offer. It sets up the offer card and its buy action, drives the
 * store purchase, reports it to the game server and shows the buy, error, timeout or
 * congratulation popups. Initialize fills the card through SpecialOfferElement and binds BuyItem
 * to clicks; BuyItem records the purchase on ShopCat._instance and starts the store purchase.
 * InAppPurchaseSucceded then forwards the receipt to the server, and
 * OnShopOfferPurchaseRequestFinished or Shop_OnShopPurchaseTimedOut handles the answer. Handlers
 * are subscribed just before the step that raises them and removed in the handlers that follow and
 * in Destroy. ShopCat._instance holds the purchase data and the queue of pending older purchases
 * shared by all these steps.
 */
using DG.Tweening;
// using FGUnity.Utils; (a plug-in of a newer version; nothing in this file uses it)
using I2.Loc;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialOfferUpdater : MonoBehaviour
{
    public GameObject item;

    public GameObject _buyPopup;

    public GameObject _errorPopup;

    public GameObject _timeoutPopup;

    public GameObject buyButton;

    public GameObject _popupIllustrationSuccessBuy;

    private DateTime dt;

    /// <summary>
    /// Set by the latest Awake so ClosePanelStatic can close the panel without a reference to it.
    /// </summary>
    private static SpecialOfferUpdater instance;

    private void Awake()
    {
        instance = this;
    }

    public void Initialize(APIJSON.SHOP.Offer offer, DateTime dt)
    {
        if (API_AM_Info._inventory == null)
        {
            Debug.Log("Inventory is null");
        }
        this.dt = dt;
        OnePF.SkuDetails skuDetails;
        // A NullReferenceException during the SKU lookup, such as from a null inventory, leaves
        // skuDetails null. The card then shows no store price, and the price, currency and SKU
        // arguments of the buy action stay unset.
        try
        {
            skuDetails = API_AM_Info._inventory.GetSkuDetails(offer.sku);
        }
        catch (NullReferenceException)
        {
            skuDetails = null;
        }
        SetItemContent(offer);
        // BuyItem is resolved by name, and parameters 0 to 4 map in order to its Id, price,
        // currency, sku and type arguments. The same delegate is added to both the card and the
        // buy button.
        var eventDelegate = new EventDelegate(this, "BuyItem");
        Debug.Log("INITIALIZE/OFFER_ID:" + offer.id);
        eventDelegate.parameters[0].value = offer.id.ToString();
        if (skuDetails != null)
        {
            // For a currency code containing EUR, JPY, USD or GBP, the store's formatted Price
            // follows the localized label. Any other code shows the raw PriceValue followed by the
            // code.
            if (skuDetails.CurrencyCode.Contains("EUR") || skuDetails.CurrencyCode.Contains("JPY") || skuDetails.CurrencyCode.Contains("USD") || skuDetails.CurrencyCode.Contains("GBP"))
            {
                item.transform.Find("NoClip/ButtonBuy/Price").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupSpecialOfferPanel/Panel/Offer/NoClip/ButtonBuy/Label") + skuDetails.Price;
            }
            else
            {
                item.transform.Find("NoClip/ButtonBuy/Price").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupSpecialOfferPanel/Panel/Offer/NoClip/ButtonBuy/Label") + skuDetails.PriceValue.ToString() + skuDetails.CurrencyCode.ToString();
            }
            eventDelegate.parameters[1].value = skuDetails.PriceValue;
            eventDelegate.parameters[2].value = skuDetails.CurrencyCode;
            eventDelegate.parameters[3].value = offer.sku;
        }
        else
        {
            Debug.Log("Impossible d'acceder aux details du SKU: " + offer.sku);
        }
        eventDelegate.parameters[4].value = FindType(offer);
        EventDelegate.Add(item.GetComponent<UIEventTrigger>().onClick, eventDelegate);
        EventDelegate.Add(buyButton.GetComponent<UIButton>().onClick, eventDelegate);
    }

    private void SetItemContent(APIJSON.SHOP.Offer offer)
    {
        item.transform.Find("NoClip/Name").GetComponent<UILabel>().text = offer.name;
        item.GetComponent<SpecialOfferElement>().Initialize(offer.picturePath, offer, dt);
    }

    /// <summary>
    /// Checks run in order and the first substring match wins: inapp.shop.amcoins gives 1,
    /// inapp.shop.tc gives 2 and anything else gives 3. BuyItem stores the number on ShopCat as the
    /// purchase type.
    /// </summary>
    private int FindType(APIJSON.SHOP.Offer offer)
    {
        if (offer.offerType.Contains("inapp.shop.amcoins"))
        {
            return 1;
        }
        if (offer.offerType.Contains("inapp.shop.tc"))
        {
            return 2;
        }
        return 3;
    }

    public void ClosePanel()
    {
        StartCoroutine(Destroy());
    }

    /// <summary>
    /// Plays the scale tween in reverse and drops the store and server result handlers so no
    /// callback reaches the destroyed panel. It waits the tween's duration, then destroys the
    /// panel. The popup manager closes without destroying when a CongratsAnimations object exists
    /// in the scene, and closes normally otherwise.
    /// </summary>
    public IEnumerator Destroy()
    {
        base.GetComponent<TweenScale>().PlayReverse();
        InAppPurchaseHandler.OnPurchaseProcessSucceded -= new InAppPurchaseHandler.PurchaseProcessSuccededDelegate(InAppPurchaseSucceded);
        InAppPurchaseHandler.OnPurchaseProcessFailed -= new InAppPurchaseHandler.PurchaseProcessFailedDelegate(InAppPurchaseFailed);
        AM.API.Shop.OnShopPurchaseTimedOut -= new API_AM_SHOP.OnShopPurchaseTimedOutHandler(Shop_OnShopPurchaseTimedOut);
        AM.API.Shop.OnShopOfferPurchaseRequestFinished -= new API_AM_SHOP.OnShopOfferPurchaseFinishedHandler(OnShopOfferPurchaseRequestFinished);
        AM.API.Shop.OnShopOfferPurchaseRequestFinished -= new API_AM_SHOP.OnShopOfferPurchaseFinishedHandler(OnShopOfferPurchaseRequestFinished);
        AM.API.Shop.OnShopOfferPurchaseRequestFinished -= new API_AM_SHOP.OnShopOfferPurchaseFinishedHandler(OnShopOfferPurchaseRequestFinished);
        AM.API.Shop.OnShopOfferPurchaseRequestFinished -= new API_AM_SHOP.OnShopOfferPurchaseFinishedHandler(OnShopOfferPurchaseRequestFinished);
        yield return new WaitForSeconds(base.GetComponent<TweenScale>().duration);
        base.gameObject.SetActive(false);
        UnityEngine.Object.Destroy(base.gameObject);
        if (UnityEngine.Object.FindObjectOfType<CongratsAnimations>() != null)
        {
            AMPopupManager.ClosePopupWithoutDestroy();
        }
        else
        {
            AMPopupManager.ClosePopup();
        }
    }

    public static void ClosePanelStatic()
    {
        instance.ClosePanel();
    }

    /// <summary>
    /// Stores id, price, currency and type on ShopCat._instance, where the server send and the
    /// bad-connection report read them back. Both colliders are disabled so the offer cannot be
    /// clicked again during the flow; a store failure or a server error turns them back on. The
    /// store handlers are subscribed before Buy so that a result raised during the call is caught.
    /// </summary>
    private void BuyItem(string Id, string price, string currency, string sku, int type)
    {
        ShopCat._instance._itemId = Id;
        ShopCat._instance._val = price;
        ShopCat._instance._cur = currency;
        ShopCat._instance._type = type;
        _buyPopup.transform.Find("Label").gameObject.SetActive(value: true);
        _buyPopup.transform.Find("Buy").gameObject.SetActive(value: false);
        Debug.Log("Buy Item/Item_ID:" + ShopCat._instance._itemId);
        _buyPopup.GetComponent<TweenScale>().PlayForward();

        _buyPopup.SetActive(value: true);
        item.GetComponent<BoxCollider>().enabled = false;
        buyButton.GetComponent<BoxCollider>().enabled = false;
        InAppPurchaseHandler.OnPurchaseProcessSucceded += new InAppPurchaseHandler.PurchaseProcessSuccededDelegate(InAppPurchaseSucceded);
        InAppPurchaseHandler.OnPurchaseProcessFailed += new InAppPurchaseHandler.PurchaseProcessFailedDelegate(InAppPurchaseFailed);
        InAppPurchaseHandler.Buy(sku);
    }

    /// <summary>
    /// Keeps the order id and purchase time on ShopCat, then subscribes the server result, timeout
    /// and bad-connection handlers before sending. The send carries the stored id, price and
    /// currency plus the receipt from OpenIABEventManager. Removing the store handlers afterwards
    /// leaves the next BuyItem with a single subscription of each.
    /// </summary>
    private void InAppPurchaseSucceded(OnePF.Purchase obj)
    {
        Debug.Log("ORDER ID:" + obj.OrderId);
        ShopCat._instance._objId = obj.OrderId;
        ShopCat._instance._time = obj.PurchaseTime;
        
        AM.API.Shop.OnShopOfferPurchaseRequestFinished += new API_AM_SHOP.OnShopOfferPurchaseFinishedHandler(OnShopOfferPurchaseRequestFinished);
        AM.API.Shop.OnShopPurchaseTimedOut += new API_AM_SHOP.OnShopPurchaseTimedOutHandler(Shop_OnShopPurchaseTimedOut);
        AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(HandleOnBadPurchaseConnection);
        Debug.Log("Passing Item ID to server, with value:" + ShopCat._instance._itemId);
        AM.API.Shop.SendShopOfferPurchase(ShopCat._instance._itemId, ShopCat._instance._val, obj.PurchaseTime, obj.OrderId, ShopCat._instance._cur, OpenIABEventManager.base64JSON, false);

        InAppPurchaseHandler.OnPurchaseProcessSucceded -= new InAppPurchaseHandler.PurchaseProcessSuccededDelegate(InAppPurchaseSucceded);
        InAppPurchaseHandler.OnPurchaseProcessFailed -= new InAppPurchaseHandler.PurchaseProcessFailedDelegate(InAppPurchaseFailed);
    }

    /// <summary>
    /// Shows the Error child, reverses the buy popup's tween and hides the popup after the tween's
    /// duration without closing the panel. The colliders come back on, so the offer can be bought
    /// again.
    /// </summary>
    private void InAppPurchaseFailed(string obj)
    {
        Debug.Log(obj);
        _buyPopup.transform.Find("Error").gameObject.SetActive(value: true);
        _buyPopup.GetComponent<TweenScale>().PlayReverse();
        StartCoroutine(DisableBuyingPopup(_buyPopup.GetComponent<UITweener>().duration, isClosed: false));
        item.GetComponent<BoxCollider>().enabled = true;
        buyButton.GetComponent<BoxCollider>().enabled = true;
        InAppPurchaseHandler.OnPurchaseProcessSucceded -= new InAppPurchaseHandler.PurchaseProcessSuccededDelegate(InAppPurchaseSucceded);
        InAppPurchaseHandler.OnPurchaseProcessFailed -= new InAppPurchaseHandler.PurchaseProcessFailedDelegate(InAppPurchaseFailed);
    }

    /// <summary>
    /// Unsubscribes first so each server answer is handled once. A nonzero status counts as
    /// accepted. If more queued purchases follow the current one, its slot in _olds is cleared and
    /// ShopCat sends the next one with these same handlers. Otherwise resources are refreshed, the
    /// last stored purchase is removed, the congratulation popup is spawned and the panel closes
    /// once the buy popup hides. Status 0 re-enables the offer and shows the server's error message
    /// with a report action.
    /// </summary>
    private void OnShopOfferPurchaseRequestFinished(APIJSON.GLOBAL.BaseMessage json, bool isSwitch)
    {
        Debug.Log(json);
        Debug.Log(ShopCat._instance._currentIndex + 1 + " sur un total de: " + ShopCat._instance._nbrWaiting);
        AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(HandleOnBadPurchaseConnection);
        AM.API.Shop.OnShopOfferPurchaseRequestFinished -= new API_AM_SHOP.OnShopOfferPurchaseFinishedHandler(OnShopOfferPurchaseRequestFinished);
        AM.API.Shop.OnShopPurchaseTimedOut -= new API_AM_SHOP.OnShopPurchaseTimedOutHandler(Shop_OnShopPurchaseTimedOut);
        if (json.status != 0)
        {
            // With _nbrWaiting 3, index 0 gives 1 < 3 and moves on to the next queued purchase,
            // while index 2 gives 3 < 3 and ends the queue. An index of -1 also takes the final
            // branch.
            if (ShopCat._instance._currentIndex >= 0 && ShopCat._instance._currentIndex + 1 < ShopCat._instance._nbrWaiting)
            {
                ShopCat._instance._olds[ShopCat._instance._currentIndex] = null;
                Debug.Log("achat n°" + ShopCat._instance._currentIndex);
                ShopCat._instance.BuyOldAchats(_buyPopup, DisableBuyingPopup(_buyPopup.GetComponent<UITweener>().duration, isClosed: true), OnShopOfferPurchaseRequestFinished, Shop_OnShopPurchaseTimedOut, HandleOnBadPurchaseConnection);
            }
            else
            {
                AM.API.Finance.RequestResources();
                AM.SendInfoToGA("Fin Achat Sans Achat en attente", "AirlineID:" + API_AM_Info._id_player);
                _buyPopup.GetComponent<TweenScale>().PlayReverse();
                ShopCat._instance.RemoveLastPurchaseInDb();
                GameObject gameObject = NGUITools.AddChild(NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu")).gameObject, _popupIllustrationSuccessBuy);
                gameObject.GetComponent<BuyAmcoinsCongrats>().Pop(1);
                StartCoroutine(DisableBuyingPopup(_buyPopup.GetComponent<UITweener>().duration, isClosed: true));
            }
        }
        else
        {
            item.GetComponent<BoxCollider>().enabled = true;
            buyButton.GetComponent<BoxCollider>().enabled = true;
            _buyPopup.GetComponent<TweenScale>().PlayReverse();
            AM.SendInfoToGA("Fin Achat Avec Status 0", "AirlineID:" + API_AM_Info._id_player);
            StartCoroutine(DisableBuyingPopup(_buyPopup.GetComponent<UITweener>().duration, isClosed: false));
            _errorPopup.SetActive(value: true);
            EventDelegate eventDelegate = new EventDelegate(this, "SubmitInAppError");
            // The report message carries the order id, or a fixed text when none was recorded.
            eventDelegate.parameters[0].value = "Achat Boutique : " + (ShopCat._instance._objId ?? "Order ID is NULL");
            EventDelegate.Add(_errorPopup.GetComponentInChildren<UIEventTrigger>().onClick, eventDelegate);
            _errorPopup.transform.Find("Label").GetComponent<UILabel>().text = json.fullErrorMessage;
            _errorPopup.GetComponent<TweenScale>().ResetToBeginning();
            _errorPopup.GetComponent<TweenScale>().PlayForward();
            if (ShopCat._instance._currentIndex != -1)
            {
                ShopCat._instance.StoreOldPaymentFailedDatas();
            }
        }
    }

    /// <summary>
    /// Hides the buy popup and shows the timeout popup. Its report action names the order id, or
    /// Switch when isSwitch is set. Like the finished handler, it then stores the failed purchase
    /// data when the index is not -1 and drops both server handlers.
    /// </summary>
    private void Shop_OnShopPurchaseTimedOut(bool isSwitch)
    {
        _buyPopup.GetComponent<TweenScale>().PlayReverse();
        AM.SendInfoToGA("Fin Achat Avec Code 408", "AirlineID:" + API_AM_Info._id_player);
        StartCoroutine(DisableBuyingPopup(_buyPopup.GetComponent<UITweener>().duration, isClosed: false));
        _timeoutPopup.SetActive(value: true);
        EventDelegate eventDelegate = new EventDelegate(this, "SubmitInAppError");
        if (!isSwitch)
        {
            eventDelegate.parameters[0] = new EventDelegate.Parameter("Timeout Achat Boutique : " + ShopCat._instance._objId);
        }
        else
        {
            eventDelegate.parameters[0] = new EventDelegate.Parameter("Timeout Achat Boutique : Switch");
        }
        EventDelegate.Add(_timeoutPopup.transform.Find("Contact").GetComponent<UIEventTrigger>().onClick, eventDelegate);
        _timeoutPopup.GetComponent<TweenScale>().ResetToBeginning();
        _timeoutPopup.GetComponent<TweenScale>().PlayForward();
        _timeoutPopup.transform.Find("Retry").gameObject.SetActive(value: true);
        // Clearing Retry's click list before adding leaves one retry action after repeated
        // timeouts. Retry hides itself, closes the timeout popup and restarts ShopCat's processing
        // of stored purchases with this panel's handlers.
        _timeoutPopup.transform.Find("Retry").GetComponent<UIEventTrigger>().onClick.Clear();
        EventDelegate.Add(_timeoutPopup.transform.Find("Retry").GetComponent<UIEventTrigger>().onClick, delegate
        {
            _timeoutPopup.transform.Find("Retry").gameObject.SetActive(false);
            _timeoutPopup.GetComponent<TweenScale>().PlayReverse();
            ShopCat._instance.StartBuyOldAchats(_buyPopup, OnShopOfferPurchaseRequestFinished, Shop_OnShopPurchaseTimedOut, HandleOnBadPurchaseConnection);
        });
        if (ShopCat._instance._currentIndex != -1)
        {
            ShopCat._instance.StoreOldPaymentFailedDatas();
        }
        AM.API.Shop.OnShopOfferPurchaseRequestFinished -= new API_AM_SHOP.OnShopOfferPurchaseFinishedHandler(OnShopOfferPurchaseRequestFinished);
        AM.API.Shop.OnShopPurchaseTimedOut -= new API_AM_SHOP.OnShopPurchaseTimedOutHandler(Shop_OnShopPurchaseTimedOut);
    }

    /// <summary>
    /// Records the message as the bug position, submits through the first BugHandler found in the
    /// scene and hides the error popup.
    /// </summary>
    public void SubmitInAppError(string message)
    {
        BugHandler.SetCurrentPosition(message);
        UnityEngine.Object.FindObjectOfType<BugHandler>().SubmitBug();
        _errorPopup.SetActive(value: false);
    }

    /// <summary>
    /// Passes the request kind, every stored purchase value and the receipt to the router's
    /// ErrorHandler, so it receives everything the server send used.
    /// </summary>
    private void HandleOnBadPurchaseConnection()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hashtable = new Hashtable();
        hashtable.Add("Request", "purchase");
        hashtable.Add("item", ShopCat._instance._itemId);
        hashtable.Add("price", ShopCat._instance._val);
        hashtable.Add("currency", ShopCat._instance._cur);
        hashtable.Add("objId", ShopCat._instance._objId);
        hashtable.Add("purchaseTime", ShopCat._instance._time);
        hashtable.Add("jsoninapp", OpenIABEventManager.base64JSON);
        errorHandler.OpenError(hashtable);
    }

    /// <summary>
    /// Waits the given time, which callers set to the buy popup's tween duration. It then hides the
    /// NotEnought and Error children and the popup itself through AMTools.CallBackFunction, with
    /// _buyPopup as named context. With isClosed set, it closes the whole panel through ClosePanel.
    /// </summary>
    private IEnumerator DisableBuyingPopup(float duration, bool isClosed)
    {
        yield return new WaitForSeconds(duration);
        var suspects = new Dictionary<string, object>
        {
            { "_buyPopup", _buyPopup }
        };
        AMTools.CallBackFunction<NullReferenceException>("SpecialOffertUpdater.DisableBuyingPopup", gameObject, suspects, delegate {
            _buyPopup.transform.Find("NotEnought").gameObject.SetActive(false);
            _buyPopup.transform.Find("Error").gameObject.SetActive(false);
            _buyPopup.SetActive(false);
        });
        if (isClosed)
        {
            ClosePanel();
        }
    }
}
