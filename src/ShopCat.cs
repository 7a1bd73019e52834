/*
 * Shows one shop category inside a popup, filling a grid with offer items from a shop offers
 * request for the "tc" or "amcoins" shop type. On close it parks the built items in one of two
 * holder objects, so a later display reuses them without a new request. Clicking an item either
 * starts a store in-app purchase through InAppPurchaseHandler and then reports it to the server,
 * or, for "inapp.shop.tc.switch" offers, asks for confirmation and sends a purchase paid from the
 * amCoins balance. Purchases whose server report fails or times out are kept as "achat_N" rows in
 * the params table, and StartBuyOldAchats later replays them one by one, with _nbrWaiting and
 * _currentIndex as shared counters. Server callbacks are subscribed just before each request and
 * removed in the result handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using I2.Loc;
using OnePF;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The parent popup is cast to BoutiqueUpdater throughout, so this category only works under that
/// popup type.
/// </summary>
public class ShopCat : AMPopupCat {
	/// <summary>
	/// Grid whose children are the offer items; its parent carries the UIScrollView that the items
	/// drag.
	/// </summary>
	public GameObject _grid;
	/// <summary>
	/// Button shown while saved purchases wait for replay; its click starts StartBuyOldAchats.
	/// </summary>
	public GameObject _old;
	public GameObject _itemPrefab;
	/// <summary>
	/// Created on the first offers response that has a usable special offer, under the scene's
	/// UICamera; destroyed after every purchase result and recreated on the next response.
	/// </summary>
	private GameObject _rootSpecialOfferPanel;
	/// <summary>
	/// Off-screen holders for the "amcoins" and "tc" items between displays; a holder with children
	/// means that category's offers are already built.
	/// </summary>
	public GameObject _saveAM;
	public GameObject _saveTC;
	/// <summary>
	/// Saved purchase JSON strings loaded by StartBuyOldAchats, indexed by _currentIndex; an entry
	/// is set to null once its replay succeeds.
	/// </summary>
	public string[] _olds;
	public GameObject _popupIllustrationSuccessBuy;
	public GameObject _specialOfferPopup;
	/// <summary>
	/// The purchase in progress: these fields are filled by BuyItem, the store callback or
	/// BuyOldAchats, and read by storage, error reports and the server send.
	/// </summary>
	public string _itemId;
	public string _val;
	public string _cur;
	public long _time;
	public string _objId;
	public string _inappJSON;
	/// <summary>
	/// Result of FindType (1, 2 or 3) for the current purchase, passed to the success popup when a
	/// replay ends.
	/// </summary>
	public int _type;
	[HideInInspector]
	public int _nbrWaiting;
	[HideInInspector]
	public int _currentIndex;
	bool _isGridLoaded;
	public GameObject confirmSwapPanel;
    /// <summary>
    /// Last displayed instance, read by the static methods; null until the first Display.
    /// </summary>
    public static ShopCat _instance;

	/// <summary>
	/// Menu buttons; the one whose subCat equals the current shop type is disabled to mark the open
	/// category.
	/// </summary>
	public SpecialSubCatButton[] hamburgerMenuButtonOverride;
	ShopCatTarget currentShopCatTarget;

	private static Action<Transform> app;

	public override void SetParams() {
		base.SetParams();
		// Counts rows whose key starts with "achat_", i.e. purchases saved for a later replay.
		_nbrWaiting = DatabaseHandler.database.CountLinesFromTable(DatabaseHandler._PARAMS, "key", "key LIKE 'achat_%'", -1);
		_currentIndex = -1;
		if(_nbrWaiting > 0) {
			_old.SetActive(true);
			EventDelegate.Add(_old.GetComponent<UIEventTrigger>().onClick, () => {
				StartBuyOldAchats(((BoutiqueUpdater)parent)._buyPopup, OnShopOfferPurchaseRequestFinished, Shop_OnShopPurchaseTimedOut, HandleOnBadPurchaseConnection);
			});
			Debug.Log("old achat you can do");
		}
	}

	public override void Display(AMPopup parent, Hashtable catParams) {
        // Set first so static callers such as SaveInDb and ReloadCurrentShop target this display.
        _instance = this;
        // Drops the offers handler subscription held from a previous display before the base
        // display runs.
        RemoveListeners();
        base.Display(parent, catParams);
		// currentShopCatTarget still holds the previous category here, so leftover items go back
		// to the holder they came from instead of being destroyed.
		ClearGrid();
        Debug.Log("Shop type trying to load: " + catParams["shopType"].ToString());
        StartCoroutine(DisplayShop(catParams));
    }
	/// <summary>
	/// Runs at the end of the frame, then marks the menu and either restores parked items or
	/// requests new offers. A shopType other than "tc" or "amcoins" leaves the grid empty and the
	/// title unchanged.
	/// </summary>
	IEnumerator DisplayShop(Hashtable catParams) {
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < hamburgerMenuButtonOverride.Length; i++) {
			hamburgerMenuButtonOverride[i].button.animateChildrens = false;

			if (hamburgerMenuButtonOverride[i].subCat == (catParams["shopType"].ToString())) {
				hamburgerMenuButtonOverride[i].button.SetState(UIButtonColor.State.Disabled, true);
			} else {
				hamburgerMenuButtonOverride[i].button.SetState(UIButtonColor.State.Normal, true);
			}

			hamburgerMenuButtonOverride[i].button.animateChildrens = true;
		}

		if (catParams["shopType"].ToString() == "tc") {
			currentShopCatTarget = ShopCatTarget.TC;
			// Parked items exist, so no request is sent and the loading indicator is removed here
			// instead of in OnShopOffersRequestFinished.
			if (_saveTC.transform.childCount > 0) {
				DisplayOldDatas(_saveTC);
				if(parent._indicator != null) AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);
			} else {
				// The grid is filled later by OnShopOffersRequestFinished when the response
				// arrives.
				AM.API.Shop.RequestShopOffers(catParams["shopType"].ToString());
			}
			((BoutiqueUpdater)parent).PopupTitle.text = I2.Loc.ScriptLocalization.Get("Popup/PopupBoutique/Sprite/Title2");
		} else if(catParams["shopType"].ToString() == "amcoins") {
			currentShopCatTarget = ShopCatTarget.AMC;
			if (_saveAM.transform.childCount > 0) {
				DisplayOldDatas(_saveAM);
				if(parent._indicator != null) AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);
			} else {
				AM.API.Shop.RequestShopOffers(catParams["shopType"].ToString());
			}
			((BoutiqueUpdater)parent).PopupTitle.text = I2.Loc.ScriptLocalization.Get("Popup/PopupBoutique/Sprite/Title1");
		}
	}

	/// <summary>
	/// Children are first copied into a list because reparenting while iterating a Transform
	/// changes the very child list being walked. Each moved item gets unit scale and its
	/// UIDragScrollView pointed at the grid's scroll view.
	/// </summary>
	void DisplayOldDatas(GameObject from) {
		List<Transform> childsToMerge = new List<Transform>();
		foreach(Transform child in from.transform) {
			childsToMerge.Add(child);
		}

		childsToMerge.ForEach(
			child => {
				child.parent = _grid.transform;
			}
		);
		childsToMerge.ForEach(
			child => {
				child.localScale = Vector3.one;
			}
		);
		childsToMerge.ForEach(
			child => {
				child.GetComponent<UIDragScrollView>().scrollView = _grid.transform.parent.GetComponent<UIScrollView>();
			}
		);
        StartCoroutine(repositionGrid());
        _isGridLoaded = true;
	}

	/// <summary>
	/// Moves every grid item into the holder matching the open category and resets all menu buttons
	/// to Normal.
	/// </summary>
	public override void CloseCategory() {
		List<Transform> childsToMerge = new List<Transform>();
		foreach(Transform child in _grid.transform) {
			childsToMerge.Add(child);
		}
		childsToMerge.ForEach(
			child => {
				child.parent = currentShopCatTarget == ShopCatTarget.AMC ? _saveAM.transform : _saveTC.transform;
			}
		);

        for (int i = 0; i < hamburgerMenuButtonOverride.Length; i++)
        {
            hamburgerMenuButtonOverride[i].button.animateChildrens = false;
            hamburgerMenuButtonOverride[i].button.SetState(UIButtonColor.State.Normal, true);
            hamburgerMenuButtonOverride[i].button.animateChildrens = true;
        }

        base.CloseCategory();
	}

	/// <summary>
	/// Always takes child 0; SetParent removes it from the grid, so the count drops each pass and
	/// the loop ends when the grid is empty.
	/// </summary>
	void ClearGrid() {
		while(_grid.transform.childCount > 0) {
			if(currentShopCatTarget == ShopCatTarget.AMC) _grid.transform.GetChild(0).SetParent(_saveAM.transform);
			else _grid.transform.GetChild(0).SetParent(_saveTC.transform);
		}
	}

	/// <summary>
	/// Builds one grid item per usable offer. On status 0 or an inactive object it returns before
	/// clearing the loading state or the indicator.
	/// </summary>
	void OnShopOffersRequestFinished(APIJSON.SHOP.AMCTC.AMCTC offers) {
		if (offers.status == 0 || !gameObject.activeSelf){
			Debug.Log("AM/TC Request return status 0 or am/tc is inactive");
			return;
		}

		Debug.Log("Displays shop offers");

		APIJSON.SHOP.Offer[] list = offers.list;
		DateTime today = AMTools.GetDateTime(offers.scriptDateTime.date);
		bool done = false;

		for(int i = 0; i < list.Length; i++) {

			// Without a store inventory every offer is skipped.
			if(API_AM_Info._inventory == null)
				continue;

			OnePF.SkuDetails skud;
			// A NullReferenceException from the lookup is treated the same as an unknown sku.
			try {
				skud = API_AM_Info._inventory.GetSkuDetails(list[i].sku);
			} catch(NullReferenceException) {
				skud = null;
			}
			// Offers with no store details are dropped, except switch offers, which are priced
			// from server values.
			if(skud == null && list[i].offerType != "inapp.shop.tc.switch"){
				continue;
			}

            var item = NGUITools.AddChild(_grid, _itemPrefab);

			// Only the first non-pack offer gets the Split marker; e.g. types [pack, pack,
			// amcoins, tc] mark the item at index 2.
			if(!list[i].offerType.Contains("inapp.shop.pack") && !done) {
				SetContent(item, list[i], i, today, true);
				done = true;
			} else
				SetContent(item, list[i], i, today, false);

			// Invokes BuyItem by name; parameters 0 to 5 map to Id, price, currency, sku, type and
			// isSwitch in that order.
			EventDelegate clickDel = new EventDelegate(this, "BuyItem");
			clickDel.parameters[0].value = (list[i].id).ToString();

			if(skud != null) { //AMC and TC
				item.transform.Find("NoClip/ButtonBuy/Price").GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;

				// For these four currency codes the store's formatted Price is shown; otherwise
				// the raw value and code are joined, e.g. 4.99 and "CHF" give "4.99CHF".
				if(skud.CurrencyCode.Contains("EUR") ||
				   skud.CurrencyCode.Contains("JPY") ||
				   skud.CurrencyCode.Contains("USD") ||
				   skud.CurrencyCode.Contains("GBP"))
					item.transform.Find("NoClip/ButtonBuy/Price").GetComponent<UILabel>().text = skud.Price;
				else
					item.transform.Find("NoClip/ButtonBuy/Price").GetComponent<UILabel>().text = skud.PriceValue.ToString() + skud.CurrencyCode.ToString();

				clickDel.parameters[1].value = skud.PriceValue;
				clickDel.parameters[2].value = skud.CurrencyCode;
				clickDel.parameters[3].value = list[i].sku;
				clickDel.parameters[4].value = FindType(list[i]);
				clickDel.parameters[5].value = false;

				EventDelegate.Add(item.GetComponent<UIEventTrigger>().onClick, clickDel);
				EventDelegate.Add(item.GetComponentInChildren<UIButton>().onClick, clickDel);
			} else if(list[i].offerType == "inapp.shop.tc.switch") { //Switch AMC->TC
				bool isPromo = false;

				// The promo is active when the script date lies inside [startDate, endDate], both
				// ends included.
				if(AMTools.GetDateTime(offers.scriptDateTime.date) <= AMTools.GetDateTime(list[i].promo.endDate.date) && 
				   AMTools.GetDateTime(offers.scriptDateTime.date) >= AMTools.GetDateTime(list[i].promo.startDate.date)) {
					isPromo = true;
				}

				if(isPromo) {
					// A promo price of 0 shows the regular price; a nonzero promo price that
					// differs also reveals PromoPrice with the regular price.
					if(list[i].promo.price != 0)
						item.transform.Find("NoClip/ButtonBuy/Price").GetComponent<UILabel>().text = list[i].promo.price.ToString();
					else
						item.transform.Find("NoClip/ButtonBuy/Price").GetComponent<UILabel>().text = list[i].price.ToString();

					if(list[i].promo.price != list[i].price && list[i].promo.price != 0) {
						item.transform.Find("NoClip/ButtonBuy/PromoPrice").gameObject.SetActive(true);
						item.transform.Find("NoClip/ButtonBuy/PromoPrice").GetComponent<UILabel>().text = list[i].price.ToString();
					}
				} else {
					item.transform.Find("NoClip/ButtonBuy/Price").GetComponent<UILabel>().text = list[i].price.ToString();
					item.transform.Find("NoClip/ButtonBuy/PromoPrice").gameObject.SetActive(false);
				}

				item.transform.Find("NoClip/ButtonBuy/AMCoins").gameObject.SetActive(true);

				if(!isPromo) clickDel.parameters[1].value = list[i].price.ToString();
				else clickDel.parameters[1].value = list[i].promo.price.ToString();
				clickDel.parameters[2].value = string.Empty;
				clickDel.parameters[3].value = string.Empty;
				clickDel.parameters[4].value = FindType(list[i]);
				clickDel.parameters[5].value = true;
				// Switch items open a confirmation first; its YES button then runs the BuyItem
				// delegate built above.
				EventDelegate clickDelIsSwitch = new EventDelegate(this, "OpenConfirmationSwap");
				if(isPromo) {
					clickDelIsSwitch.parameters[0].value = clickDel;
					// Shows the promo price when above 0, else the regular price, with the
					// discounted travel card amount; e.g. promo.price 500 shows 500.
					if(list[i].promo.price > 0) clickDelIsSwitch.parameters[1].value = (int)list[i].promo.price;
					else clickDelIsSwitch.parameters[1].value = (int)list[i].price;
					clickDelIsSwitch.parameters[2].value = (int)list[i].content.travelCardsDiscountAmount;
				} else {
					clickDelIsSwitch.parameters[0].value = clickDel;
					clickDelIsSwitch.parameters[1].value = (int)list[i].price;
					clickDelIsSwitch.parameters[2].value = (int)list[i].content.travelCardsAmount;
				}

				EventDelegate.Add(item.GetComponent<UIEventTrigger>().onClick, clickDelIsSwitch);
				EventDelegate.Add(item.GetComponentInChildren<UIButton>().onClick, clickDelIsSwitch);
			}
		}

		// The special offer is only set up when its sku is known to the store and its id is not
		// -1.
		if(API_AM_Info._inventory != null && offers.specialOffer != null && _specialOfferPopup != null
			&& API_AM_Info._inventory.GetSkuDetails(offers.specialOffer.sku) != null
			&& (offers.specialOffer.id != -1)) {
			if(_rootSpecialOfferPanel == null)
				_rootSpecialOfferPanel = NGUITools.AddChild(
					transform.root.GetComponentInChildren<UICamera>().gameObject,
					_specialOfferPopup
				);
			_rootSpecialOfferPanel.GetComponent<SpecialOfferUpdater>().Initialize(offers.specialOffer, today);
			// Clearing Close's handlers and adding OpenSpecialOffer makes closing the shop reveal
			// the special offer, which was scaled to zero so it stays hidden until then.
			parent.RootPanel.transform.Find("Close").GetComponent<UIEventTrigger>().onClick.Clear();
			_rootSpecialOfferPanel.transform.localScale = Vector3.zero;
			EventDelegate.Add(parent.RootPanel.transform.Find("Close").GetComponent<UIEventTrigger>().onClick, OpenSpecialOffer);
		}

		parent._loading = false;
		if(parent._indicator != null)
			AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);
		// Offers arrived, so the offers bad connection handler is no longer needed.
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		StartCoroutine(repositionGrid());
		_isGridLoaded = true;
	}

	/// <summary>
	/// Names the item after its offer index and shows the Split child only when split is true.
	/// </summary>
	private void SetContent(GameObject item, APIJSON.SHOP.Offer offer, int i, DateTime dt, bool split) {
		item.name = i.ToString();
		if(split) {
			item.transform.Find("Split").gameObject.SetActive(true);
		}
		item.transform.Find("NoClip/Name").GetComponent<UILabel>().text = offer.name;
        item.GetComponent<BoutiqueElement>().Initialize(offer.picturePath, offer, dt);
    }

	/// <summary>
	/// Scans keys achat_1 to achat_49, copying each found value into _olds and deleting its row,
	/// and stops once _nbrWaiting values are read. Gaps are skipped: with rows achat_2 and achat_5
	/// and _nbrWaiting 2, _olds becomes [achat_2, achat_5] and the scan stops after i = 5. Rows
	/// beyond achat_49 are not read, and their _olds slots stay null.
	/// </summary>
	public void StartBuyOldAchats(GameObject scaledPopup, API_AM_SHOP.OnShopOfferPurchaseFinishedHandler PurchaseFinished, API_AM_SHOP.OnShopPurchaseTimedOutHandler TimeOut, API_AM_USER.OnBadConnectionHandler BadConnection){
		scaledPopup.GetComponent<TweenScale>().PlayForward();
		scaledPopup.SetActive(true);
		_currentIndex = -1;
		Debug.Log("NBR WAITING:" + _nbrWaiting);
		int current = 1;
		_olds = new string[_nbrWaiting];
		for(int i =1; current <= _nbrWaiting && i < 50; i ++){
			if(DatabaseHandler.database.SelectItemFromTable(DatabaseHandler._PARAMS, "value", "key = 'achat_" + i + "'", 1).Count > 0) {
				_olds[current-1] = DatabaseHandler.database.SelectItemFromTable(DatabaseHandler._PARAMS, "value", "key = 'achat_" + i + "'", 1)[0].FindData("value").ToString();
				DatabaseHandler.database.DeleteFromWhere(DatabaseHandler._PARAMS, "key = 'achat_" + i + "'");
				Debug.Log("find the achat_" + i);
				current ++;
			} else {
				Debug.Log("nothing find for achat_" + i);
			}
		}
		// The DisableBuyingPopup enumerator is only started by BuyOldAchats once every saved
		// purchase has been handled.
		BuyOldAchats(((BoutiqueUpdater)parent)._buyPopup, ((BoutiqueUpdater)parent).DisableBuyingPopup(((BoutiqueUpdater)parent)._buyPopup.GetComponent<UITweener>().duration, true), PurchaseFinished, TimeOut, BadConnection);
	}

	/// <summary>
	/// Advances _currentIndex and sends that saved purchase, with the handlers subscribed so that a
	/// success calls back here for the next one. When the index reaches _nbrWaiting, the counters
	/// are reset, resources are refreshed, the success popup shows with _type and the enumerator
	/// runs.
	/// </summary>
	public void BuyOldAchats(GameObject scaledPopup, IEnumerator enumerator, API_AM_SHOP.OnShopOfferPurchaseFinishedHandler PurchaseFinished, API_AM_SHOP.OnShopPurchaseTimedOutHandler TimeOut, API_AM_USER.OnBadConnectionHandler BadConnection){
		
		_currentIndex ++;
        if(_currentIndex == _nbrWaiting){
			_nbrWaiting = 0;
			_currentIndex = -1;
            AM.API.Finance.RequestResources();
			
			scaledPopup.GetComponent<TweenScale>().PlayReverse();

            GameObject accomplishmentBuyAmcoins = NGUITools.AddChild(NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu")).gameObject, _popupIllustrationSuccessBuy);
            accomplishmentBuyAmcoins.GetComponent<BuyAmcoinsCongrats>().Pop(_type);

			StartCoroutine(enumerator);
			return;
		}
		Debug.Log("I'm going to buy old[" + _currentIndex + "]");
		string val = _olds[_currentIndex];
		JSONNode o = SimpleJSON.JSON.Parse(val);
		_itemId = (string) o["offerId"];
		_val = (string) o["price"];
		// The date is read as a double and truncated to long.
		_time = (long) o["transactionDate"].AsDouble;
		_objId = (string) o["transactionId"];
		_cur = (string) o["currency"];
		_inappJSON = (string) o["jsoninapp"];

		AM.API.Shop.OnShopOfferPurchaseRequestFinished += PurchaseFinished;
		AM.API.Shop.OnShopPurchaseTimedOut += TimeOut;
		AM.API.User.OnBadConnection += BadConnection;
		
		// The store payload is read back from the file named by jsoninapp, e.g. "achat_3" under
		// PathHolder.SavePath; File.ReadAllText throws if that file is missing.
		string inApp = File.ReadAllText(Path.Combine(PathHolder.SavePath, _inappJSON));
		AM.API.Shop.SendShopOfferPurchase(_itemId, _val, _time, _objId, _cur, inApp, false);
    }

	/// <summary>
	/// Destroys the grid items instead of parking them, then requests the current category's offers
	/// again and shows a loading indicator. It requires an earlier Display, because it reads
	/// _instance.
	/// </summary>
	public static void ReloadCurrentShop() {
		while(_instance._grid.transform.childCount > 0)
			DestroyImmediate(_instance._grid.transform.GetChild(0).gameObject);
		if(_instance.currentShopCatTarget == ShopCatTarget.AMC)
			AM.API.Shop.RequestShopOffers("amcoins");
		else
			AM.API.Shop.RequestShopOffers("tc");
        ((BoutiqueUpdater)_instance.parent)._indicator = AMTools.SpawnLoadingPrefab(_instance.parent.PrefabLoading, ((BoutiqueUpdater)_instance.parent)._loadingContainer, 1.0f, 11000);
    }

	/// <summary>
	/// "inapp.shop.amcoins" gives 1, any type containing "inapp.shop.tc" (including
	/// "inapp.shop.tc.switch") gives 2, and anything else gives 3; the amcoins check comes first.
	/// </summary>
	int FindType(APIJSON.SHOP.Offer offer){
		if(offer.offerType.Contains("inapp.shop.amcoins")){
			return 1;
		}else if(offer.offerType.Contains("inapp.shop.tc")){
			return 2;
		}else{
			return 3;
		}
	}


	#region SwitchPopup
	/// <summary>
	/// Fills #VALUEAMC and #VALUETRAV in the localized label, wires YES to the purchase delegate
	/// and NO to closing, then replays the scale tween from its start.
	/// </summary>
	void OpenConfirmationSwap(EventDelegate del, int priceAM, int valTrav) {
		confirmSwapPanel.transform.Find("Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupBoutique/ConfirmSwapPanel/Label").
			Replace("#VALUEAMC", AMTools.FormatNumberWithSpace(priceAM, false, false)).
			Replace("#VALUETRAV", AMTools.FormatNumberWithSpace(valTrav, false, false));
		EventDelegate.Add(confirmSwapPanel.transform.Find("YES").GetComponent<UIEventTrigger>().onClick, del);
		EventDelegate.Add(confirmSwapPanel.transform.Find("NO").GetComponent<UIEventTrigger>().onClick, CloseConfirmationSwap);

		confirmSwapPanel.gameObject.SetActive(true);
		confirmSwapPanel.GetComponent<TweenScale>().ResetToBeginning();
		confirmSwapPanel.GetComponent<TweenScale>().PlayForward();
	}

	void CloseConfirmationSwap() {
		StartCoroutine(CloseConfirmationSwapRoutine());
	}

	/// <summary>
	/// Waits the tween duration before deactivating so the reverse scale animation is visible.
	/// </summary>
	IEnumerator CloseConfirmationSwapRoutine() {
		confirmSwapPanel.GetComponent<TweenScale>().PlayReverse();
		yield return new WaitForSeconds(confirmSwapPanel.GetComponent<TweenScale>().duration);
		confirmSwapPanel.gameObject.SetActive(false);
	}

	void OpenSpecialOffer() {
		_rootSpecialOfferPanel.SetActive(true);
		_rootSpecialOfferPanel.GetComponent<TweenScale>().PlayForward();
	}
	#endregion
	
	/// <summary>
	/// Each step is a frame apart: the first wait lets newly added children register before
	/// Reposition, then the scroll view parent is toggled off and on before its position is reset.
	/// </summary>
	IEnumerator repositionGrid() {
		yield return null;
		_grid.GetComponent<UIGrid>().Reposition();
		yield return null;
		_grid.transform.parent.gameObject.SetActive(false);
		yield return null;
		_grid.transform.parent.gameObject.SetActive(true);
		_grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
	}

	#region Buying
	/// <summary>
	/// Stores the purchase fields and shows the buy popup in its waiting Label state. Store
	/// purchases continue in InAppPurchaseSucceded or InAppPurchaseFailed. Switch purchases go to
	/// the server directly with time 0 and an empty transaction id.
	/// </summary>
	void BuyItem(string Id, string price, string currency, string sku, int type, bool isSwitch = false) {
		_itemId = Id;
		_val = price;
		_cur = currency;
		_type = type;

		((BoutiqueUpdater)parent)._buyPopup.transform.Find("Label").gameObject.SetActive(true);
		((BoutiqueUpdater)parent)._buyPopup.transform.Find("Buy").gameObject.SetActive(false);
		((BoutiqueUpdater)parent)._buyPopup.GetComponent<TweenScale>().PlayForward();
		((BoutiqueUpdater)parent)._buyPopup.SetActive(true);


		if(isSwitch)
			CloseConfirmationSwap();

		if(!isSwitch) {
			InAppPurchaseHandler.OnPurchaseProcessSucceded += InAppPurchaseSucceded;
			InAppPurchaseHandler.OnPurchaseProcessFailed += InAppPurchaseFailed;
			InAppPurchaseHandler.Buy(sku);
		} else {
			// The price must parse as an integer, e.g. "500"; int.Parse throws on a value like
			// "4.99". A balance below the price shows NotEnoughtAMCoins and sends nothing.
			if(ResourcesUpdater.amCoins >= int.Parse(price)) {
                AM.API.Shop.OnShopOfferPurchaseRequestFinished += OnShopOfferPurchaseRequestFinished;
				AM.API.Shop.OnShopPurchaseTimedOut += Shop_OnShopPurchaseTimedOut;
				AM.API.User.OnBadConnection += HandleOnBadPurchaseConnection;
				AM.API.Shop.SendShopOfferPurchase(_itemId, _val, 0, string.Empty, _cur, OpenIABEventManager.base64JSON, true);
            } else {
				((BoutiqueUpdater)parent)._buyPopup.transform.Find("Label").gameObject.SetActive(false);
				((BoutiqueUpdater)parent)._buyPopup.transform.Find("NotEnoughtAMCoins").gameObject.SetActive(true);
                AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            }

        }
	}

	/// <summary>
	/// Keeps the order id and time for later storage and error reports, sends the store payload to
	/// the server, and unsubscribes both store events so the next BuyItem gets a single callback.
	/// </summary>
	void InAppPurchaseSucceded(OnePF.Purchase obj) {
		_objId = obj.OrderId;
		_time = obj.PurchaseTime;
		AM.API.Shop.OnShopOfferPurchaseRequestFinished += OnShopOfferPurchaseRequestFinished;
		AM.API.Shop.OnShopPurchaseTimedOut += Shop_OnShopPurchaseTimedOut;
		AM.API.User.OnBadConnection += HandleOnBadPurchaseConnection;
		AM.API.Shop.SendShopOfferPurchase(_itemId, _val, obj.PurchaseTime, obj.OrderId, _cur, OpenIABEventManager.base64JSON, false);
		InAppPurchaseHandler.OnPurchaseProcessSucceded -= InAppPurchaseSucceded;
		InAppPurchaseHandler.OnPurchaseProcessFailed -= InAppPurchaseFailed;
	}

	/// <summary>
	/// Shows Error, closes the buy popup and unsubscribes both store events; no purchase data is
	/// saved on this path.
	/// </summary>
	void InAppPurchaseFailed(string obj) {
		Debug.Log(obj);
		((BoutiqueUpdater)parent)._buyPopup.transform.Find("Error").gameObject.SetActive(true);
		((BoutiqueUpdater)parent)._buyPopup.GetComponent<TweenScale>().PlayReverse();
		StartCoroutine(((BoutiqueUpdater)parent).DisableBuyingPopup(((BoutiqueUpdater)parent)._buyPopup.GetComponent<UITweener>().duration, false));
		InAppPurchaseHandler.OnPurchaseProcessSucceded -= InAppPurchaseSucceded;
		InAppPurchaseHandler.OnPurchaseProcessFailed -= InAppPurchaseFailed;
	}

	/// <summary>
	/// Writes the unreplayed purchases from _currentIndex onward back as rows numbered from 1, then
	/// sets _nbrWaiting to the count written. E.g. _nbrWaiting 3 and a failure at index 1 write
	/// _olds[1] as achat_1 and _olds[2] as achat_2, and leave _nbrWaiting at 2.
	/// </summary>
	public void StoreOldPaymentFailedDatas() {
		int i = 1;
		while(_currentIndex < _nbrWaiting) {
			Debug.Log("Storing element " + _currentIndex + "with the name achat_" + i);
			List<List<SQLiteAPIData>> query = new List<List<SQLiteAPIData>>();
			List<SQLiteAPIData> dat = new List<SQLiteAPIData>();
			dat.Add(new SQLiteAPIData("key", "achat_" + i));
			Debug.Log("Storing purchase with :" + _olds[_currentIndex]);
			dat.Add(new SQLiteAPIData("value", _olds[_currentIndex]));
			query.Add(dat);
			DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, query);
			i ++;
			_currentIndex ++;
		}
		_nbrWaiting = i - 1;
		_currentIndex = -1;
	}

	/// <summary>
	/// Does nothing without a displayed instance. It increments _nbrWaiting first and uses the new
	/// value as N, writing the store payload to a file named achat_N and a params row achat_N with
	/// the JSON, double quotes escaped with a backslash.
	/// </summary>
	public static void SaveInDb(OnePF.Purchase pur) {
		if(_instance == null)
			return;
		_instance._nbrWaiting ++;
		OnePF.JSON json = new OnePF.JSON();
		json["offerId"] = _instance._itemId;
		json["price"] = _instance._val;
		json["transactionDate"] = pur.PurchaseTime;
		json["transactionId"] = pur.OrderId;
		json["currency"] = _instance._cur;
		json["jsoninapp"] = "achat_" + _instance._nbrWaiting;
		File.WriteAllText(Path.Combine(PathHolder.SavePath, json.ToString("jsoninapp")), OpenIABEventManager.base64JSON);
		List<List<SQLiteAPIData>> query = new List<List<SQLiteAPIData>>();
		List<SQLiteAPIData> dat = new List<SQLiteAPIData>();
		Debug.Log("NBR WAITING:" + _instance._nbrWaiting);
		dat.Add(new SQLiteAPIData("key", "achat_" + _instance._nbrWaiting));
		dat.Add(new SQLiteAPIData("value", json.serialized.Replace("\"", "\\\"")));
		query.Add(dat);
		DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, query);
		Debug.Log("I have store achat_" + _instance._nbrWaiting);
	}

	/// <summary>
	/// Takes the key number from _nbrWaiting before incrementing it: with _nbrWaiting 0 the row is
	/// achat_0 and the count becomes 1, which also reveals the _old button.
	/// </summary>
	void StorePaymentFailedDatas() {
		OnePF.JSON json = new OnePF.JSON();
		json["offerId"] = _itemId;
		json["price"] = _val;
		json["transactionDate"] = _time.ToString();
		json["transactionId"] = _objId;
		json["currency"] = _cur;
		json["jsoninapp"] = "achat_" + _instance._nbrWaiting;
		File.WriteAllText(Path.Combine(PathHolder.SavePath, json.ToString("jsoninapp")), OpenIABEventManager.base64JSON);
		Debug.Log(json["offerId"].ToString());
		List<List<SQLiteAPIData>> query = new List<List<SQLiteAPIData>>();
		List<SQLiteAPIData> dat = new List<SQLiteAPIData>();
		dat.Add(new SQLiteAPIData("key", "achat_" + _nbrWaiting));
		dat.Add(new SQLiteAPIData("value", json.serialized.Replace("\"", "\\\"")));
		query.Add(dat);
		DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, query);
		_nbrWaiting ++;
		if(_nbrWaiting == 1) {
			_old.SetActive(true);
			EventDelegate.Add(_old.GetComponent<UIEventTrigger>().onClick, () => {
				StartBuyOldAchats(((BoutiqueUpdater)parent)._buyPopup, OnShopOfferPurchaseRequestFinished, Shop_OnShopPurchaseTimedOut, HandleOnBadPurchaseConnection);
			});
		}
	}

	/// <summary>
	/// Deletes the row keyed by the current count and decrements it; after SaveInDb created achat_3
	/// with count 3, this removes achat_3 and leaves 2.
	/// </summary>
	public void RemoveLastPurchaseInDb() {
		DatabaseHandler.database.DeleteFromWhere(DatabaseHandler._PARAMS, "key = 'achat_" + _nbrWaiting + "'");
		_nbrWaiting --;
	}

	public static void RemoveLastPurchaseInDbStatic() {
		DatabaseHandler.database.DeleteFromWhere(DatabaseHandler._PARAMS, "key = 'achat_" + _instance._nbrWaiting + "'");
		_instance._nbrWaiting --;
	}

	/// <summary>
	/// Sets the message as the bug position, submits it through the first BugHandler found in the
	/// scene and hides the error popup.
	/// </summary>
	public void SubmitInAppError(String message) {
		BugHandler.SetCurrentPosition(message);
		FindObjectOfType<BugHandler>().SubmitBug();
		((BoutiqueUpdater)parent)._errorPopup.SetActive(false);
	}

	/// <summary>
	/// The three purchase handlers are removed first, so each send gets exactly one result.
	/// </summary>
	void OnShopOfferPurchaseRequestFinished(APIJSON.GLOBAL.BaseMessage json, bool isSwitch) {
		Debug.Log(json);
		Debug.Log((_currentIndex + 1) + " sur un total de: " + _nbrWaiting);
		AM.API.User.OnBadConnection -= HandleOnBadPurchaseConnection;
        AM.API.Shop.OnShopOfferPurchaseRequestFinished -= OnShopOfferPurchaseRequestFinished;
		AM.API.Shop.OnShopPurchaseTimedOut -= Shop_OnShopPurchaseTimedOut;
		// On success during a replay with more entries left, e.g. _currentIndex 1 of 3, the entry
		// is cleared and the next one is sent. Otherwise the resources refresh, the saved row is
		// removed and the success popup is shown as 2 for TC or 1 for AMC. A switch failure with
		// errorCode 108 shows NotEnoughtAMCoins instead.
		if (json.status != 0 ) {
			if(_currentIndex >= 0 && _currentIndex + 1 < _nbrWaiting){
				_olds[_currentIndex] = null;
				Debug.Log("achat n°" + _currentIndex);
				BuyOldAchats(((BoutiqueUpdater)parent)._buyPopup, ((BoutiqueUpdater)parent).DisableBuyingPopup(((BoutiqueUpdater)parent)._buyPopup.GetComponent<UITweener>().duration, true), OnShopOfferPurchaseRequestFinished, Shop_OnShopPurchaseTimedOut, HandleOnBadPurchaseConnection);
            }
			else
			{
                AM.API.Finance.RequestResources();
				AM.SendInfoToGA("Fin Achat Sans Achat en attente", "AirlineID:" + API_AM_Info._id_player);
				((BoutiqueUpdater)parent)._buyPopup.GetComponent<TweenScale>().PlayReverse();
				RemoveLastPurchaseInDb();

                GameObject accomplishmentBuyAmcoins = NGUITools.AddChild(NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu")).gameObject, _popupIllustrationSuccessBuy);
                accomplishmentBuyAmcoins.GetComponent<BuyAmcoinsCongrats>().Pop(currentShopCatTarget == ShopCatTarget.TC ? 2 : 1);

                StartCoroutine(((BoutiqueUpdater)parent).DisableBuyingPopupBeforeIllus(((BoutiqueUpdater)parent)._buyPopup.GetComponent<UITweener>().duration, true));
            }
		}
		else if(isSwitch && json.errorCode == 108) {
			((BoutiqueUpdater)parent)._buyPopup.transform.Find("NotEnoughtAMCoins").gameObject.SetActive(true);
			((BoutiqueUpdater)parent)._buyPopup.transform.Find("Label").gameObject.SetActive(false);
		} else {
			((BoutiqueUpdater)parent)._buyPopup.GetComponent<TweenScale>().PlayReverse();
			// Any other failure closes the buy popup and opens the error popup with the server's
			// message.
			AM.SendInfoToGA("Fin Achat Avec Status 0", "AirlineID:" + API_AM_Info._id_player);
			StartCoroutine(((BoutiqueUpdater)parent).DisableBuyingPopup(((BoutiqueUpdater)parent)._buyPopup.GetComponent<UITweener>().duration, false));
			((BoutiqueUpdater)parent)._errorPopup.SetActive(true);
			// The contact button reports the transaction id for store purchases, or "Switch" for
			// switch purchases.
			EventDelegate contactTeam = new EventDelegate(this, "SubmitInAppError");
			if(!isSwitch) {
				contactTeam.parameters[0] = new EventDelegate.Parameter("Achat Boutique : " + _objId);
			} else {
				contactTeam.parameters[0] = new EventDelegate.Parameter("Achat Boutique : Switch");
			}
			((BoutiqueUpdater)parent)._errorPopup.transform.Find("Label").GetComponent<UILabel>().text = json.fullErrorMessage;
			EventDelegate.Add(((BoutiqueUpdater)parent)._errorPopup.GetComponentInChildren<UIEventTrigger>().onClick, contactTeam);
			((BoutiqueUpdater)parent)._errorPopup.GetComponent<TweenScale>().ResetToBeginning();
			((BoutiqueUpdater)parent)._errorPopup.GetComponent<TweenScale>().PlayForward();
			// A failed replay writes the remaining purchases back to the database; outside a
			// replay, the first waiting purchase reveals the _old button.
			if( _currentIndex != -1 && ! isSwitch) {
				StoreOldPaymentFailedDatas();
			} else if(_currentIndex == -1 && _instance._nbrWaiting == 1 && ! isSwitch) {
				_instance._old.SetActive(true);
				EventDelegate.Add(_instance._old.GetComponent<UIEventTrigger>().onClick, () => {
					_instance.StartBuyOldAchats(((BoutiqueUpdater)parent)._buyPopup, OnShopOfferPurchaseRequestFinished, Shop_OnShopPurchaseTimedOut, HandleOnBadPurchaseConnection);
				});
			}
		}
		// Removed after every result; the next offers response creates it again.
		Destroy(_rootSpecialOfferPanel);
	}


	/// <summary>
	/// Mirrors the failure path with the timeout popup. Retry is cleared before it is rewired, so
	/// only one retry handler stays, and it replays every saved purchase through StartBuyOldAchats.
	/// </summary>
	void Shop_OnShopPurchaseTimedOut(bool isSwitch) {
		((BoutiqueUpdater)parent)._buyPopup.GetComponent<TweenScale>().PlayReverse();
		AM.SendInfoToGA("Fin Achat Avec Code 408", "AirlineID:" + API_AM_Info._id_player);
		StartCoroutine(((BoutiqueUpdater)parent).DisableBuyingPopup(((BoutiqueUpdater)parent)._buyPopup.GetComponent<UITweener>().duration, false));
		((BoutiqueUpdater)parent)._timeoutPopup.SetActive(true);
		EventDelegate contactTeam = new EventDelegate(this, "SubmitInAppError");
		if(!isSwitch) {
			contactTeam.parameters[0] = new EventDelegate.Parameter("Timeout Achat Boutique : " + _objId);
		}else {
			contactTeam.parameters[0] = new EventDelegate.Parameter("Timeout Achat Boutique : Switch");
		}
		EventDelegate.Add(((BoutiqueUpdater)parent)._timeoutPopup.transform.Find("Contact").GetComponent<UIEventTrigger>().onClick, contactTeam);
		((BoutiqueUpdater)parent)._timeoutPopup.GetComponent<TweenScale>().ResetToBeginning();
		((BoutiqueUpdater)parent)._timeoutPopup.GetComponent<TweenScale>().PlayForward();
		((BoutiqueUpdater)parent)._timeoutPopup.transform.Find("Retry").gameObject.SetActive(true);
		((BoutiqueUpdater)parent)._timeoutPopup.transform.Find("Retry").GetComponent<UIEventTrigger>().onClick.Clear();
		EventDelegate.Add(((BoutiqueUpdater)parent)._timeoutPopup.transform.Find("Retry").GetComponent<UIEventTrigger>().onClick, () => {
			((BoutiqueUpdater)parent)._timeoutPopup.transform.Find("Retry").gameObject.SetActive(false);
			((BoutiqueUpdater)parent)._timeoutPopup.GetComponent<TweenScale>().PlayReverse();
			StartBuyOldAchats(((BoutiqueUpdater)parent)._buyPopup, OnShopOfferPurchaseRequestFinished, Shop_OnShopPurchaseTimedOut, HandleOnBadPurchaseConnection);
		});
		if(_currentIndex != -1 && ! isSwitch) {
			StoreOldPaymentFailedDatas();
		} else if(_currentIndex == -1 && _instance._nbrWaiting == 1 && ! isSwitch) {
			_old.SetActive(true);
			EventDelegate.Add(_old.GetComponent<UIEventTrigger>().onClick, () => {
				StartBuyOldAchats(((BoutiqueUpdater)parent)._buyPopup, OnShopOfferPurchaseRequestFinished, Shop_OnShopPurchaseTimedOut, HandleOnBadPurchaseConnection);
			});
		}
		Destroy(_rootSpecialOfferPanel);
		// Only the finished and timed-out handlers are removed here; HandleOnBadPurchaseConnection
		// stays subscribed.
		AM.API.Shop.OnShopOfferPurchaseRequestFinished -= OnShopOfferPurchaseRequestFinished;
		AM.API.Shop.OnShopPurchaseTimedOut -= Shop_OnShopPurchaseTimedOut;
	}

	/// <summary>
	/// Passes the stored purchase fields and the current store payload to the shared error handler,
	/// so the request can be retried from there.
	/// </summary>
	void HandleOnBadPurchaseConnection() {
		var errorHandler = MainRouter.ErrorHandler;
		Hashtable parameters = new Hashtable();
		parameters.Add("Request", "purchase");
		parameters.Add("item", _itemId);
		parameters.Add("price", _val);
		parameters.Add("currency", _cur);
		parameters.Add("objId", _objId);
		parameters.Add("purchaseTime", _time);
		parameters.Add("jsoninapp", OpenIABEventManager.base64JSON);
		errorHandler.OpenError(parameters);
	}

	/// <summary>
	/// Only the offers response handler is managed by these listener overrides; the purchase
	/// handlers are added per request.
	/// </summary>
	public override void RemoveListeners() {
		base.RemoveListeners();
        AM.API.Shop.OnShopOffersRequestFinished -= OnShopOffersRequestFinished;
    }

	public override void AddListeners() {
		base.AddListeners();
		AM.API.Shop.OnShopOffersRequestFinished += OnShopOffersRequestFinished;
    }

	/// <summary>
	/// Reports the failed offers request together with the shop type string of the open category.
	/// </summary>
	public void HandleOnBadConnection() {
		var errorHandler = MainRouter.ErrorHandler;
		Hashtable parameters = new Hashtable();
		parameters.Add("Request", "ShopOffers");
		parameters.Add("type", currentShopCatTarget == ShopCatTarget.AMC ? "amcoins" : "tc");
		errorHandler.OpenError(parameters);
	}
	#endregion



	/// <summary>
	/// AMC matches "amcoins" and TC matches "tc". AMC is the default value, so the first ClearGrid,
	/// before any category is chosen, parks items in _saveAM.
	/// </summary>
	enum ShopCatTarget { AMC, TC }
}
