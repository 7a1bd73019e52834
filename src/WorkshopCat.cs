/*
 * Runs the workshop category of a boutique popup, which fills three item grids from a shop
 * response and takes the player through buying one item. Display stores the instance, may switch
 * the visible grid and requests the offers. OnAtelierRequestFinished then rebuilds the current,
 * previous and special grids, writes countdown labels and wires each item's clicks to
 * WorkshopItemSelected. Selecting an item fills the parent's buy popup. Confirming calls
 * BuyWorkshopItem, which sends the purchase at once or, for aircraft, first goes through a hub
 * popup that leads to ContinueToItemBuy. The pending item's id, object and special flag are fields
 * shared by these steps, the purchase response and the connection-error handler.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorkshopCat : AMPopupCat {
    /// <summary>
    /// Static, so it is shared by every instance and keeps its value after the popup closes;
    /// SwitchWorkshopGrid writes it with an unchecked enum cast, so any integer is stored.
    /// </summary>
    public static WorkshopType CurrentWorkshop = WorkshopType.Classic;
    
    public GameObject _atelier;

    public GameObject _grid1;

    public GameObject _grid2;

    public GameObject _gridS;

    public GameObject rootObjectItemPrefab;

    /// <summary>
    /// Label text of the last item shown in the buy popup, set in WorkshopItemSelected.
    /// </summary>
    private string buyActionStr = string.Empty;

    /// <summary>
    /// Remaining time for each workshop button, taken from the latest offers response; it stays
    /// zero until a response with that workshop arrives.
    /// </summary>
    private TimeSpan dtButtonAtelier1 = TimeSpan.Zero;

    private TimeSpan dtButtonAtelier2 = TimeSpan.Zero;

    private TimeSpan dtButtonAtelierS = TimeSpan.Zero;

    /// <summary>
    /// Id of the item awaiting purchase; it is set on selection, cleared when the purchase response
    /// arrives, and sent with the purchase error report.
    /// </summary>
    private string _workshopId;

    /// <summary>
    /// Special flag of the pending item, sent with the purchase request and with the purchase error
    /// report.
    /// </summary>
    private bool _workshopItemSpecial;

    /// <summary>
    /// Grid element of the item being bought; the purchase response plays its effect animation from
    /// it and calls Validate on it.
    /// </summary>
    public GameObject _workshopObj;

    private GameObject _atelierItemPrefab;

    /// <summary>
    /// Last instance that Display ran on.
    /// </summary>
    public static WorkshopCat instance;

    public GameObject currentEffectButton;

    public override void SetParams() {
        base.SetParams();
    }

    /// <summary>
    /// Calls SwitchWorkshopGrid before base.Display so the chosen grid is already visible when the
    /// category opens; the offers request is sent on every display.
    /// </summary>
    public override void Display(AMPopup parent, Hashtable catParams) {
        instance = this;
        if (catParams != null && catParams["ChosenWorkshop"] != null) {
            // The value goes through ToString and int.Parse, so a non-numeric entry throws a
            // FormatException before the category is shown.
            SwitchWorkshopGrid(int.Parse(catParams["ChosenWorkshop"].ToString()));
        }
        base.Display(parent, catParams);
        ((BoutiqueUpdater)parent).PopupTitle.text = ScriptLocalization.Get("Popup/PopupBoutique/Sprite/Title3");
        // The answer comes back through OnWorkshopOffersRequestFinished, and AddListeners
        // subscribes OnAtelierRequestFinished to it.
        AM.API.Shop.RequestWorkshopOffers();
    }

    public override void CloseCategory() {
        base.CloseCategory();
    }

    /// <summary>
    /// Object.Destroy is deferred to the end of the frame, so old children remain under the grids
    /// while new ones are added after this call; the delayed RefreshGrid repositions again once
    /// they are gone.
    /// </summary>
    private void ClearGrids() {
        Debug.Log("end");
        foreach (Transform item in _grid1.transform) {
            UnityEngine.Object.Destroy(item.gameObject);
        }
        foreach (Transform item2 in _grid2.transform) {
            UnityEngine.Object.Destroy(item2.gameObject);
        }
        foreach (Transform item3 in _gridS.transform) {
            UnityEngine.Object.Destroy(item3.gameObject);
        }
    }

    /// <summary>
    /// Both branches unsubscribe both handlers, so each AddListeners subscription handles only one
    /// offers response.
    /// </summary>
    private void OnAtelierRequestFinished(APIJSON.SHOP.WORKSHOP.Workshop wk) {
        Debug.Log("Workshop ended");
        // On status 0, or when the category was closed before the answer came, only the handlers
        // are removed and the grids keep their old content.
        if (wk.status == 0 || !rootObject.activeSelf) {
            Debug.Log("Atelier Request return status 0 or workshop is inactive");
            AM.API.Shop.OnWorkshopOffersRequestFinished -= OnAtelierRequestFinished;
            AM.API.User.OnBadConnection -= HandleOnBadAtelierConnection;
        }
        else {
            // The three tags are deleted first and sent again below only when a grid holds an
            // available item, so each tag exists only while its grid has one.
            OneSignal.DeleteTag("Workshop1Left");
            OneSignal.DeleteTag("Workshop2Left");
            OneSignal.DeleteTag("WorkshopSLeft");
            APIJSON.SHOP.WORKSHOP.WorkshopOffers list = wk.list;
            ClearGrids();
            // Both dates come from the response, so the countdown is measured against the server's
            // in-game time rather than the device clock.
            DateTime dateTime = AMTools.GetDateTime(list.workshopEndDate.date);
            DateTime dateTime2 = AMTools.GetDateTime(wk.inGameDateTime.date);
            // For example, 1 day 3 hours 7 minutes left gives "01J 03H 07M" in French and "01D 03H
            // 07M" in every other language.
            TimeSpan timeSpan = dateTime - dateTime2;
            dtButtonAtelier1 = timeSpan;
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("rootObject", rootObject);
            dictionary.Add("_grid1", _grid1);
            dictionary.Add("_grid2", _grid2);
            rootObject.transform.Find("BtnAtelier1/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupBoutique/Atelier/BtnAtelier1/Label");
            if (LocalizationManager.CurrentLanguage == "French") {
                rootObject.transform.Find("BtnAtelier1/Date").GetComponent<UILabel>().text = $"{timeSpan.Days:00}J {timeSpan.Hours:00}H {timeSpan.Minutes:00}M";
            }
            else {
                rootObject.transform.Find("BtnAtelier1/Date").GetComponent<UILabel>().text = $"{timeSpan.Days:00}D {timeSpan.Hours:00}H {timeSpan.Minutes:00}M";
            }
            // One counter serves all the loops below; each for resets it to zero.
            int i;
            for (i = 0; i < list.bonusList.Length; i++) {
                GameObject gameObject = NGUITools.AddChild(_grid1, rootObjectItemPrefab);
                gameObject.transform.localScale = Vector3.one * 0.9f;
                BoutiqueAtelierElement component = gameObject.GetComponent<BoutiqueAtelierElement>();
                component.Init(list.bonusList[i]);
                if (list.bonusList[i].isAvailable) {
                    OneSignal.SendTag("Workshop1Left", "Workshop1Left");
                }
                // The delegate is bound by method name, and its parameter slots follow
                // WorkshopItemSelected's signature: id, price, label, description, object, special
                // flag, aircraft flag; slot 5 is set only for the special grid.
                EventDelegate eventDelegate = new EventDelegate(this, "WorkshopItemSelected");
                eventDelegate.parameters[0].value = component.id;
                eventDelegate.parameters[1].value = component.amount;
                eventDelegate.parameters[2].value = component.label;
                eventDelegate.parameters[3].value = component.tooltip;
                eventDelegate.parameters[4].value = gameObject;
                eventDelegate.parameters[6].value = component.isAircraft;
                // Both the inner Btn and the element's own trigger call the same delegate, so a
                // click on either selects the item.
                EventDelegate.Add(gameObject.transform.Find("Btn").GetComponent<UIEventTrigger>().onClick, eventDelegate);
                EventDelegate.Add(gameObject.GetComponent<UIEventTrigger>().onClick, eventDelegate);
            }
            // Lays out the new children at once; RefreshGrid repeats this after the destroyed ones
            // are gone.
            _grid1.GetComponent<UIGrid>().Reposition();
            DateTime dateTime4 = AMTools.GetDateTime(list.previousDateTime.date);
            // The previous workshop's button and items appear only while its time stamp still lies
            // after the in-game time.
            if (dateTime2 < dateTime4) {
                rootObject.transform.Find("BtnAtelier2").gameObject.SetActive(true);
                timeSpan = dateTime4 - dateTime2;
                dtButtonAtelier2 = timeSpan;
                rootObject.transform.Find("BtnAtelier2/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupBoutique/Atelier/BtnAtelier2/Label");
                if (LocalizationManager.CurrentLanguage == "French") {
                    rootObject.transform.Find("BtnAtelier2/Date").GetComponent<UILabel>().text = $"{timeSpan.Days:00}J {timeSpan.Hours:00}H {timeSpan.Minutes:00}M";
                }
                else {
                    rootObject.transform.Find("BtnAtelier2/Date").GetComponent<UILabel>().text = $"{timeSpan.Days:00}D {timeSpan.Hours:00}H {timeSpan.Minutes:00}M";
                }
                for (i = 0; i < list.previousBonusList.Length; i++) {
                    GameObject gameObject2 = NGUITools.AddChild(_grid2, rootObjectItemPrefab);
                    gameObject2.transform.localScale = Vector3.one * 0.9f;
                    BoutiqueAtelierElement component2 = gameObject2.GetComponent<BoutiqueAtelierElement>();
                    component2.Init(list.previousBonusList[i]);
                    if (list.previousBonusList[i].isAvailable) {
                        OneSignal.SendTag("Workshop2Left", "Workshop2Left");
                    }
                    EventDelegate eventDelegate2 = new EventDelegate(this, "WorkshopItemSelected");
                    eventDelegate2.parameters[0].value = component2.id;
                    eventDelegate2.parameters[1].value = component2.amount;
                    eventDelegate2.parameters[2].value = component2.label;
                    eventDelegate2.parameters[3].value = component2.tooltip;
                    eventDelegate2.parameters[4].value = gameObject2;
                    eventDelegate2.parameters[6].value = component2.isAircraft;
                    EventDelegate.Add(gameObject2.transform.Find("Btn").GetComponent<UIEventTrigger>().onClick, eventDelegate2);
                    EventDelegate.Add(gameObject2.GetComponent<UIEventTrigger>().onClick, eventDelegate2);
                }
                _grid2.GetComponent<UIGrid>().Reposition();
            }
            // The special workshop follows the same pattern, using its own end date for the
            // countdown.
            DateTime dateTime6 = AMTools.GetDateTime(list.specialWorkshopEndDate.date);
            if (dateTime2 < dateTime6) {
                rootObject.transform.Find("BtnAtelierS").gameObject.SetActive(true);
                timeSpan = dateTime6 - dateTime2;
                dtButtonAtelierS = timeSpan;
                rootObject.transform.Find("BtnAtelierS/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupBoutique/Atelier/BtnAtelierS/Label");
                if (LocalizationManager.CurrentLanguage == "French") {
                    rootObject.transform.Find("BtnAtelierS/Date").GetComponent<UILabel>().text = $"{timeSpan.Days:00}J {timeSpan.Hours:00}H {timeSpan.Minutes:00}M";
                }
                else {
                    rootObject.transform.Find("BtnAtelierS/Date").GetComponent<UILabel>().text = $"{timeSpan.Days:00}D {timeSpan.Hours:00}H {timeSpan.Minutes:00}M";
                }
                for (i = 0; i < list.specialBonusProfiles.Length; i++) {
                    GameObject gameObject3 = NGUITools.AddChild(_gridS, rootObjectItemPrefab);
                    gameObject3.transform.localScale = Vector3.one * 0.9f;
                    BoutiqueAtelierElement component3 = gameObject3.GetComponent<BoutiqueAtelierElement>();
                    component3.Init(list.specialBonusProfiles[i]);
                    if (list.specialBonusProfiles[i].isAvailable) {
                        OneSignal.SendTag("WorkshopSLeft", "WorkshopSLeft");
                    }
                    EventDelegate eventDelegate3 = new EventDelegate(this, "WorkshopItemSelected");
                    eventDelegate3.parameters[0].value = component3.id;
                    eventDelegate3.parameters[1].value = component3.amount;
                    eventDelegate3.parameters[2].value = component3.label;
                    eventDelegate3.parameters[3].value = component3.tooltip;
                    eventDelegate3.parameters[4].value = gameObject3;
                    // Only the special grid passes true here, so its purchases are sent as
                    // special.
                    eventDelegate3.parameters[5].value = true;
                    eventDelegate3.parameters[6].value = component3.isAircraft;
                    EventDelegate.Add(gameObject3.transform.Find("Btn").GetComponent<UIEventTrigger>().onClick, eventDelegate3);
                    EventDelegate.Add(gameObject3.GetComponent<UIEventTrigger>().onClick, eventDelegate3);
                }
                _gridS.GetComponent<UIGrid>().Reposition();
            }
            // Active bonuses go to the category named "CurrentBonuses", which is switched on first
            // if it is inactive in the hierarchy.
            if (list.currentBonuses.Length > 0) {
                for (i = 0; i < parent.popupCategories.Length; i++) {
                    if (parent.popupCategories[i].categoryName == "CurrentBonuses") {
                        if (!parent.popupCategories[i].gameObject.activeInHierarchy) {
                            parent.popupCategories[i].gameObject.SetActive(true);
                        }
                        Debug.Log("Will create current bonuses");
                        // The coroutine runs on this component and gets the in-game time as the
                        // reference for the bonus durations.
                        StartCoroutine(((CurrentBonusCat)parent.popupCategories[i]).CreateCurrentBonuses(list.currentBonuses, dateTime2));
                    }
                }
            }
            // Removes the loading indicator by destroying the indicator's parent object.
            if (parent._indicator != null) {
                AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);
            }
            else {
                Debug.Log("loader doesn't exist");
            }
            rootObject.GetComponent<UIPanel>().SetDirty();
            // Repositions the grids again after 0.01 seconds, when the children destroyed by
            // ClearGrids have left the hierarchy.
            StartCoroutine(RefreshGrid(0.01f));
            AM.API.Shop.OnWorkshopOffersRequestFinished -= OnAtelierRequestFinished;
            AM.API.User.OnBadConnection -= HandleOnBadAtelierConnection;
        }
    }

    /// <summary>
    /// After the wait, the null checks also catch grids destroyed in the meantime, since a
    /// destroyed Unity object compares equal to null.
    /// </summary>
    public IEnumerator RefreshGrid(float timer) {
        yield return new WaitForSeconds(timer);
        if (_grid1 != null && _grid2 != null && _gridS != null) {
            _grid1.GetComponent<UIGrid>().Reposition();
            _grid2.GetComponent<UIGrid>().Reposition();
            _gridS.GetComponent<UIGrid>().Reposition();
        }
    }

    /// <summary>
    /// Grids are shown and hidden by scale rather than by SetActive, and a scale x of zero marks a
    /// hidden grid. The switch happens only when the target grid is hidden, so repeated calls
    /// change nothing. For example, i = 2 while grid 1 is shown: grid 2 has x = 0, so grids 1 and S
    /// go to zero and grid 2 to one. Values outside 1 to 3 change only CurrentWorkshop.
    /// </summary>
    public void SwitchWorkshopGrid(int i) {
        CurrentWorkshop = (WorkshopType)i;
        if (i == 1) {
            if (_grid1.transform.localScale.x == 0f) {
                _grid2.transform.localScale = Vector3.zero;
                _grid1.transform.localScale = Vector3.one;
                _gridS.transform.localScale = Vector3.zero;
            }
        }
        if (i == 2) {
            if (_grid2.transform.localScale.x == 0f) {
                _grid1.transform.localScale = Vector3.zero;
                _grid2.transform.localScale = Vector3.one;
                _gridS.transform.localScale = Vector3.zero;
            }
        }
        if (i == 3) {
            if (_gridS.transform.localScale.x == 0f) {
                _grid1.transform.localScale = Vector3.zero;
                _grid2.transform.localScale = Vector3.zero;
                _gridS.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Checks the price against the travel-card balance. If it is too low, only the not-enough
    /// message is shown. Otherwise the buy panel is filled and the pending item stored. The popup
    /// opens in both cases.
    /// </summary>
    public void WorkshopItemSelected(string id, double price, string str, string desc, GameObject obj, bool isSpecial = false, bool isAircraft = false) {
        if (ResourcesUpdater.travelCards < price) {
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Label").gameObject.SetActive(value: false);
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("NotEnoughtTC").gameObject.SetActive(value: true);
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("NotEnoughtAMCoins").gameObject.SetActive(value: false);
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Buy").gameObject.SetActive(value: false);
        }
        else {
            Debug.LogWarning("AIRCRAFT SELECTED:" + isAircraft);
            // For an aircraft the hub popup is prepared in its loading state and the hub list is
            // requested; the parent's hubs handler is subscribed to receive it.
            if (isAircraft) {
                ((BoutiqueUpdater)parent)._SetHubPopup.transform.Find("ReadyToDeliver").gameObject.SetActive(value: false);
                ((BoutiqueUpdater)parent)._SetHubPopup.transform.Find("Loading").gameObject.SetActive(value: true);
                EventDelegate eventDelegate = new EventDelegate(this, "ContinueToItemBuy");
                eventDelegate.parameters[0].value = id;
                eventDelegate.parameters[1].value = price;
                eventDelegate.parameters[2].value = str;
                eventDelegate.parameters[3].value = desc;
                eventDelegate.parameters[4].value = obj;
                eventDelegate.parameters[5].value = isSpecial;
                ((BoutiqueUpdater)parent)._SetHubPopup.transform.Find("ReadyToDeliver/ValidationButton").GetComponent<UIEventTrigger>().onClick.Clear();
                EventDelegate.Add(((BoutiqueUpdater)parent)._SetHubPopup.transform.Find("ReadyToDeliver/ValidationButton").GetComponent<UIEventTrigger>().onClick, eventDelegate);
                AM.API.Hubs.OnHubsRequestFinished += ((BoutiqueUpdater)parent).AM_API_Hubs_OnHubsRequestFinished;
                AM.API.Hubs.RequestHubs();
            }
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("NotEnoughtTC").gameObject.SetActive(value: false);
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("NotEnoughtAMCoins").gameObject.SetActive(value: false);
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Label").gameObject.SetActive(value: false);
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Buy").gameObject.SetActive(value: true);
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Buy/Action").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupBoutique/BuyPanel/Buy/Action") + str;
            // The item text is also written after the localized action prefix in the panel above.
            buyActionStr = str;
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Buy/Price/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(price, false, false);
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Buy/Desc").GetComponent<UILabel>().text = desc;
            // BuyWorkshopItem sends the purchase from these fields, so they must be set before YES
            // is pressed.
            _workshopId = id;
            _workshopObj = obj;
            _workshopItemSpecial = isSpecial;
            // The lambda captures this call's isAircraft, which decides in BuyWorkshopItem whether
            // the hub step comes first.
            EventDelegate.Add((((BoutiqueUpdater)parent)._buyPopup.transform.Find("Buy/YES")).GetComponent<UIEventTrigger>().onClick, delegate {
                BuyWorkshopItem(isAircraft);
            });
        }
        ((BoutiqueUpdater)parent)._buyPopup.GetComponent<TweenScale>().PlayForward();
        ((BoutiqueUpdater)parent)._buyPopup.SetActive(value: true);
    }

    /// <summary>
    /// Reached from the hub popup's validation button for aircraft. It closes the hub popup, shows
    /// the waiting label and sends the purchase with the parent's chosen hub id. The response
    /// handlers were already subscribed by BuyWorkshopItem before the hub popup opened.
    /// </summary>
    private void ContinueToItemBuy(string id, double price, string str, string desc, GameObject obj, bool isSpecial) {
        ((BoutiqueUpdater)parent)._SetHubPopup.GetComponent<TweenScale>().PlayReverse();
        ((BoutiqueUpdater)parent)._buyPopup.transform.Find("NotEnoughtTC").gameObject.SetActive(value: false);
        ((BoutiqueUpdater)parent)._buyPopup.transform.Find("NotEnoughtAMCoins").gameObject.SetActive(value: false);
        ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Label").gameObject.SetActive(value: true);
        ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Buy").gameObject.SetActive(value: false);
        // The fields are set again from the values stored in the delegate, so the purchase uses
        // the item that was selected last.
        _workshopId = id;
        _workshopObj = obj;
        _workshopItemSpecial = isSpecial;
        AM.API.Shop.SendWorkshopOfferPurchase(_workshopId, _workshopItemSpecial, ((BoutiqueUpdater)parent)._hubId.ToString());
        ((BoutiqueUpdater)parent)._buyPopup.GetComponent<TweenScale>().PlayForward();
        ((BoutiqueUpdater)parent)._buyPopup.SetActive(value: true);
    }

    /// <summary>
    /// Switches the buy popup to its waiting label and subscribes the purchase handlers before any
    /// request is sent. An aircraft only swaps to the hub popup here, and its request goes out from
    /// ContinueToItemBuy; any other item is sent now without a hub.
    /// </summary>
    public void BuyWorkshopItem(bool isAircraft) {
        ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Label").gameObject.SetActive(value: true);
        ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Buy").gameObject.SetActive(value: false);
        AM.API.Shop.OnWorkshopOfferPurchaseFinished += OnWorkshopOfferPurchaseSucces;
        AM.API.User.OnBadConnection += HandleOnBadAtelierPurchaseConnection;
        if (isAircraft) {
            ((BoutiqueUpdater)parent)._buyPopup.GetComponent<TweenScale>().PlayReverse();
            ((BoutiqueUpdater)parent)._SetHubPopup.GetComponent<TweenScale>().PlayForward();
        }
        else {
            AM.API.Shop.SendWorkshopOfferPurchase(_workshopId, _workshopItemSpecial, null);
        }
    }

    /// <summary>
    /// The id is cleared before anything else, so a bad-connection error raised after this response
    /// reports an empty bonus id.
    /// </summary>
    public void OnWorkshopOfferPurchaseSucces(APIJSON.SHOP.WORKSHOP.WorkshopEnabled wkEnabled) {
        _workshopId = string.Empty;
        // On status 0 the error label is shown, the popup closes and only the bad-connection
        // handler is removed here.
        if (wkEnabled.status == 0) {
            Debug.Log("Atelier Send Offer return status 0");
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            ((BoutiqueUpdater)parent)._buyPopup.transform.Find("Error").gameObject.SetActive(value: true);
            ((BoutiqueUpdater)parent).CloseBuyingPopup(false);
            AM.API.User.OnBadConnection -= HandleOnBadAtelierPurchaseConnection;
        }
        else {
            string bonusEffectType = wkEnabled.bonus.bonusEffectType;
            Debug.Log("Bonus activated:" + wkEnabled.bonus.bonusEffectType);
            // The bonus effect type selects the animation: dollars, research dollars and aircraft
            // each have their own. "researchRate" plays a sound only, and any other type plays a
            // sound and the default animation.
            if (bonusEffectType == "dollarBonus" || bonusEffectType == "dailyDollarBonus") {
                ((BoutiqueUpdater)parent).RootPanel.transform.Find("Effects").GetComponent<WorkshopEffectHandler>().StartAnimationForDollars(_workshopObj, WorkshopEffectHandler.BonusType.Dollars);
            }
            else if (bonusEffectType == "researchDollarBonus" || bonusEffectType == "dailyResearchDollarBonus") {
                ((BoutiqueUpdater)parent).RootPanel.transform.Find("Effects").GetComponent<WorkshopEffectHandler>().StartAnimationForR_D(_workshopObj, WorkshopEffectHandler.BonusType.RDollars);
            }
            else if (bonusEffectType == "aircraft") {
                ((BoutiqueUpdater)parent).RootPanel.transform.Find("Effects").GetComponent<WorkshopEffectHandler>().StartAnimationForAircraft(_workshopObj, WorkshopEffectHandler.BonusType.Aircraft, ((BoutiqueUpdater)parent)._hubName);
            }
            else if (bonusEffectType == "researchRate") {
                AudioManager.Instance.PlayOneShot("event:/Specials/achat_cola");
            }
            else {
                AudioManager.Instance.PlayOneShot("event:/Specials/achat");
                ((BoutiqueUpdater)parent).RootPanel.transform.Find("Effects").GetComponent<WorkshopEffectHandler>().StartAnimationForDefault(_workshopObj, WorkshopEffectHandler.BonusType.Default);
            }
            ((BoutiqueUpdater)parent).CloseBuyingPopup(false);
            // The element is marked as bought only if it still carries its BoutiqueAtelierElement
            // component.
            BoutiqueAtelierElement component = _workshopObj.GetComponent<BoutiqueAtelierElement>();
            if (component != null) {
                component.Validate();
            }
            DateTime dateTime = AMTools.GetDateTime(wkEnabled.inGameDateTime.date);
            DateTime dateTime2 = AMTools.GetDateTime(wkEnabled.bonus.endDate.date);
            // Only a bonus that ends after the current in-game time is added to the current
            // bonuses list.
            if (dateTime2 > dateTime) {
                for (int i = 0; i < parent.popupCategories.Length; i++) {
                    if (parent.popupCategories[i].categoryName == "CurrentBonuses") {
                        ((CurrentBonusCat)parent.popupCategories[i]).CreateCurrentBonus(wkEnabled.bonus, dateTime);
                    }
                }
            }
            // Reloads the resources so the balances shown reflect the purchase; the handlers are
            // removed only on this branch.
            AM.API.Finance.RequestResources();
            AM.API.Shop.OnWorkshopOfferPurchaseFinished -= OnWorkshopOfferPurchaseSucces;
            AM.API.User.OnBadConnection -= HandleOnBadAtelierPurchaseConnection;
        }
    }

    /// <summary>
    /// Removes what AddListeners adds, including the parent's generic bad-connection handler when a
    /// parent is set.
    /// </summary>
    public override void RemoveListeners() {
        base.RemoveListeners();
        if (parent != null) {
            AM.API.User.OnBadConnection -= parent.HandleOnBadConnection;
        }
        AM.API.User.OnBadConnection -= HandleOnBadAtelierConnection;
        AM.API.Shop.OnWorkshopOffersRequestFinished -= OnAtelierRequestFinished;
    }

    /// <summary>
    /// Subscribes both the parent's generic bad-connection handler and this category's own, so a
    /// failure reaches both.
    /// </summary>
    public override void AddListeners() {
        base.AddListeners();
        if (parent != null) {
            AM.API.User.OnBadConnection += parent.HandleOnBadConnection;
        }
        AM.API.User.OnBadConnection += HandleOnBadAtelierConnection;
        AM.API.Shop.OnWorkshopOffersRequestFinished += OnAtelierRequestFinished;
    }

    /// <summary>
    /// Reports a failed offers request to the shared error handler under the request name
    /// "Workshop".
    /// </summary>
    private void HandleOnBadAtelierConnection() {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hashtable = new Hashtable();
        hashtable.Add("Request", "Workshop");
        errorHandler.OpenError(hashtable);
    }

    /// <summary>
    /// Passes the pending bonus id and special flag with the request name, so the error handler
    /// knows which purchase failed.
    /// </summary>
    public void HandleOnBadAtelierPurchaseConnection() {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hashtable = new Hashtable();
        hashtable.Add("Request", "WorkshopPurchase");
        hashtable.Add("bonusId", _workshopId);
        hashtable.Add("isSpecial", _workshopItemSpecial);
        errorHandler.OpenError(hashtable);
    }

    /// <summary>
    /// The values match the integers 1 to 3 that SwitchWorkshopGrid and the "ChosenWorkshop"
    /// parameter use for the current, previous and special grids.
    /// </summary>
    public enum WorkshopType {
        Classic = 1,
        Old = 2,
        Special = 3
    }
}
