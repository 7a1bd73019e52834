/*
 * Runs a luggage-opening minigame screen and an in-app top-up of AM coins for buying a replay.
 * OpenLuggage swaps in the opened luggage texture, slides the picked luggage away and requests a
 * result. HandleOnMinigameRequested receives that result, creates the matching gain prefab under
 * "Mask", fills labels by result code, and offers a paid replay when both the server and a
 * PlayerPrefs flag allow it. The purchase runs InitInAppBuy, then the shop-offers callback,
 * BuyAMCoins, the store callbacks and finally the server confirmation, passing itemId, price,
 * currency, objId and time between steps through fields. Every subscription made in Awake and
 * InitInAppBuy is removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using I2.Loc;
using OnePF;
using SimpleJSON;
using AssetBundles;


/// <summary>
/// Expects TweenPosition, TweenScale and UITexture on its own GameObject; the public fields are the
/// UI objects it animates and relabels.
/// </summary>
public class BigLuggageHandler : MonoBehaviour
{
	#region Components
	TweenPosition tweenPosition;
	TweenScale tweenScale;
	UITexture texture;
	#endregion

	#region Objects
	/// <summary>
	/// Gain prefab instance for the current result; PopoutGift and WaitBeforeReset both use it, and
	/// WaitBeforeReset destroys it and sets it back to null.
	/// </summary>
	GameObject bufferGift;
	public UILabel tableauAffichageLabel;
	public GameObject messageSecretaire;
	public GameObject replayButton;
	public GameObject buyAMCoinsPanel;
	public GameObject PopupConfirmation;
	public GameObject buyPopup;
	public GameObject popupIllustrationSuccessBuy;
	public GameObject errorPopup;
	#endregion

	#region Data
	/// <summary>
	/// Each entry is matched by giftName against result.code. Every match adds a child, and
	/// bufferGift keeps only the last one.
	/// </summary>
	public System.Collections.Generic.List<Gain> gains;
	/// <summary>
	/// Replay price taken from availability.oneMoreGameAmCoinsAmount; OpenConfirmation compares it
	/// with the player's coin balance.
	/// </summary>
	private double amcValueToReplay;
	#endregion



	/// <summary>
	/// If the object starts inactive, the SetActive(true) at the top of OpenLuggage runs Awake
	/// first, so the result handler is subscribed before RequestMinigame is called.
	/// </summary>
	void Awake()
	{
		this.tweenPosition = GetComponent<TweenPosition>();
		this.tweenScale = GetComponent<TweenScale>();
		this.texture = GetComponent<UITexture>();

		AM.API.Minigame.OnMinigameRequested += this.HandleOnMinigameRequested;
		BugHandler.SetCurrentPosition("Jeu de la valise");

		this.InitInAppBuy();
	}

	#region Minigame
	/// <summary>
	/// Bundle that LoadValiseHD reads the HD opened-luggage textures from.
	/// </summary>
	private string assetBundleName = "texturehd";
	/// <summary>
	/// Reads result.code, result.amount, availability.canPlayOneMoreTime and
	/// availability.oneMoreGameAmCoinsAmount from the node.
	/// </summary>
	void HandleOnMinigameRequested(SimpleJSON.JSONNode node)
	{
		StartCoroutine(this.SoundParamUpdate());

		for (int i = 0; i < this.gains.Count; i++)
		{
			if (this.gains[i].giftName == node["result"]["code"].Value)
			{
				this.bufferGift = NGUITools.AddChild(transform.Find("Mask").gameObject, this.gains[i].giftObject);
			}
		}
		int amount = 0;
		// The rating flag is only ever set here, never cleared: "3000" sets it, while "2999" or a
		// non-numeric amount leaves it as it was.
		if (int.TryParse(node["result"]["amount"].Value, out amount) && amount >= 3000)
		{
			RatingHandler.canDisplayRating = true;
		}
		// Rewinds the gift's tween so PopoutGift plays it from its start pose.
		this.bufferGift.GetComponent<UITweener>().ResetToBeginning();
		switch (node["result"]["code"].Value)
		{
			case "LGD01":
			case "CMN01":
			case "CMN02":
				{
					// Day-count codes. Both ternary branches give the same suffix, so "3" becomes
					// "3" plus a space and the localized WeekDays/Day text; int.Parse throws on a
					// non-numeric amount.
					this.bufferGift.GetComponentInChildren<UILabel>().text = node["result"]["amount"].Value + ((int.Parse(node["result"]["amount"].Value) <= 1) ? (" " + ScriptLocalization.Get("WeekDays/Day")) : (" " + ScriptLocalization.Get("WeekDays/Day")));
					// ResetGain sets this delay to 0 for the reverse slide, so each result case
					// sets 1.5 s again before playing forward.
					this.messageSecretaire.GetComponent<TweenPosition>().delay = 1.5f;
					this.messageSecretaire.GetComponentInChildren<UILabel>().text = ScriptLocalization.Get("Valise/BigLuggageContainer/BigLuggage/Gain1");
					this.messageSecretaire.GetComponent<TweenPosition>().PlayForward();
					break;
				}
			case "CMN03":
			case "CMN04":
			case "CMN05":
			case "CMN06":
			case "RAR01":
			case "RAR02":
			case "RAR03":
			case "LGD02":
			case "LGD03":
				{
					// Amount codes: the value is parsed as a double and formatted by
					// AMTools.FormatNumberWithSpace; the next two groups add " tickets" or " $" to
					// the same text.
					this.bufferGift.GetComponentInChildren<UILabel>().text = AMTools.FormatNumberWithSpace(double.Parse(node["result"]["amount"].Value), false, false);
					this.messageSecretaire.GetComponent<TweenPosition>().delay = 1.5f;
					this.messageSecretaire.GetComponentInChildren<UILabel>().text = ScriptLocalization.Get("Valise/BigLuggageContainer/BigLuggage/Gain1");
					this.messageSecretaire.GetComponent<TweenPosition>().PlayForward();
					break;
				}
			case "CMN08":
			case "CMN09":
				{
					this.bufferGift.GetComponentInChildren<UILabel>().text = AMTools.FormatNumberWithSpace(double.Parse(node["result"]["amount"].Value), false, false) + " tickets";
					this.messageSecretaire.GetComponent<TweenPosition>().delay = 1.5f;
					this.messageSecretaire.GetComponentInChildren<UILabel>().text = ScriptLocalization.Get("Valise/BigLuggageContainer/BigLuggage/Gain1");
					this.messageSecretaire.GetComponent<TweenPosition>().PlayForward();
					break;
				}
			case "CMN10":
			case "CMN11":
			case "RAR04":
				{
					this.bufferGift.GetComponentInChildren<UILabel>().text = AMTools.FormatNumberWithSpace(double.Parse(node["result"]["amount"].Value), false, false) + " $";
					this.messageSecretaire.GetComponent<TweenPosition>().delay = 1.5f;
					this.messageSecretaire.GetComponentInChildren<UILabel>().text = ScriptLocalization.Get("Valise/BigLuggageContainer/BigLuggage/Gain1");
					this.messageSecretaire.GetComponent<TweenPosition>().PlayForward();
					break;
				}
			// This code puts the amount and the Gain2 text into the message label instead of the
			// gift label, but the gift instance is still used by the tween reset and PopoutGift.
			case "CMN07":
				{
					this.messageSecretaire.GetComponent<TweenPosition>().delay = 1.5f;
					this.messageSecretaire.GetComponentInChildren<UILabel>().text = node["result"]["amount"].Value;
					UILabel label = this.messageSecretaire.GetComponentInChildren<UILabel>();
					label.text = label.text + "\n " + ScriptLocalization.Get("Valise/BigLuggageContainer/BigLuggage/Gain2");
					this.messageSecretaire.GetComponent<TweenPosition>().PlayForward();
					break;
				}
		}
		// Replay is offered only when the server allows it and the "CanBuyOtherLuggage" key exists
		// with a nonzero value; a missing key counts as not allowed.
		if (node["availability"]["canPlayOneMoreTime"].AsBool && PlayerPrefs.HasKey("CanBuyOtherLuggage") && PlayerPrefs.GetInt("CanBuyOtherLuggage") != 0)
		{
			this.replayButton.GetComponentInChildren<UILabel>().text = (ScriptLocalization.Get("Valise/Message/ReplayButton/Label")).Replace("#VALUE", node["availability"]["oneMoreGameAmCoinsAmount"].Value);
			this.PopupConfirmation.transform.Find("Label").GetComponent<UILabel>().text = (ScriptLocalization.Get("Valise/PopupAchat/ValidationLabel")).Replace("#AMOUNT", node["availability"]["oneMoreGameAmCoinsAmount"].Value);
			this.replayButton.SetActive(true);
			this.amcValueToReplay = node["availability"]["oneMoreGameAmCoinsAmount"].AsDouble;
			EventDelegate.Add(this.replayButton.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(this.OpenConfirmation));
		}
		else
		{
			this.replayButton.SetActive(false);
		}
		// Starting from the current position lets ResetGain's PlayReverse return the panel to
		// where it was before this result.
		this.tweenPosition.SetStartToCurrentValue();
		this.tweenPosition.PlayForward();
		this.tweenScale.PlayForward();
		this.tableauAffichageLabel.text = ScriptLocalization.Get("Valise/TableauAffichage/Label2");
		// Both coroutines run in parallel: the notification is rescheduled, and the gift pops out
		// once the panel slide has lasted tweenPosition.duration.
		StartCoroutine(this.CancelNotifThenSchedule());
		StartCoroutine(this.PopoutGift());
	}

	/// <summary>
	/// Only a strictly smaller balance opens the purchase panel. With a price of 50, a balance of
	/// 40 opens the purchase panel, while 50 opens the confirmation.
	/// </summary>
	public void OpenConfirmation()
	{
		if (ResourcesUpdater.amCoins < this.amcValueToReplay)
		{
			this.OpenPanelNotEnoughAMCoins();
		}
		else
		{
			this.PopupConfirmation.GetComponent<TweenScale>().PlayForward();
		}
	}

	public void CloseConfirmation()
	{
		this.PopupConfirmation.GetComponent<TweenScale>().PlayReverse();
	}

	void OpenPanelNotEnoughAMCoins()
	{
		this.buyAMCoinsPanel.GetComponent<TweenScale>().PlayForward();
	}

	/// <summary>
	/// Also reverses buyPopup, because this is called after both purchase outcomes to clear the
	/// whole purchase UI.
	/// </summary>
	public void ClosePanelNotEnoughAMCoins()
	{
		this.buyAMCoinsPanel.GetComponent<TweenScale>().PlayReverse();
		this.buyPopup.GetComponent<TweenScale>().PlayReverse();
	}

	/// <summary>
	/// Message and panel reverse with the same duration, so WaitBeforeReset waits that long and
	/// destroys the gift once both are hidden.
	/// </summary>
	public void ResetGain()
	{
		this.CloseConfirmation();
		this.messageSecretaire.GetComponent<TweenPosition>().delay = 0f;
		this.messageSecretaire.GetComponent<TweenPosition>().PlayReverse();
		// Temporary duration override; WaitBeforeReset puts 0.3 back, which PopoutGift then uses
		// as its wait for the next result.
		this.tweenPosition.duration = this.messageSecretaire.GetComponent<TweenPosition>().duration;
		this.tweenPosition.PlayReverse();
		StartCoroutine(this.WaitBeforeReset());
	}

	IEnumerator WaitBeforeReset()
	{
		yield return new WaitForSeconds(this.messageSecretaire.GetComponent<TweenPosition>().duration);
		Destroy(this.bufferGift);
		this.bufferGift = null;
		this.tweenPosition.duration = 0.3f;
	}

	/// <summary>
	/// Replaces local notification 1, leaving two frames between cancelling and scheduling. A game
	/// opened at 10:00 schedules the alert for 10:00 the next day, local time.
	/// </summary>
	IEnumerator CancelNotifThenSchedule()
	{
		AMLocalNotification.CancelNotification(1);
		yield return null;
		yield return null;
		AMLocalNotification.ScheduleLocalNotification(string.Empty, System.DateTime.Now.ToLocalTime().AddDays(1.0), 1, ScriptLocalization.Get("Valise/BigLuggageContainer/BigLuggage/Alert"));

		yield break;
	}
	#endregion

	#region Open the luggage
	/// <summary>
	/// The substring checks are case-sensitive ("rouge", "verte", "violet", then "Bleu", "Rose")
	/// and the first match wins. With no match the texture stays as it was and no HD load starts.
	/// </summary>
	public void OpenLuggage(GameObject luggageSelected)
	{
		gameObject.SetActive(true);

		string str = luggageSelected.GetComponent<UISprite>().spriteName;
		String assetBundleFolder = "SD";

		if (str.Contains("rouge"))
		{
			// Shows the SD texture from Resources right away; LoadValiseHD replaces it only when
			// AMTools.isHD.
			this.texture.mainTexture = (Resources.Load("Valise" + assetBundleFolder + "/Valise-rouge-OUVERTE") as Texture2D);
			StartCoroutine(this.LoadValiseHD("Valise-rouge-OUVERTE"));
		}
		else if (str.Contains("verte"))
		{
			this.texture.mainTexture = (Resources.Load("Valise" + assetBundleFolder + "/Valise-verte-OUVERTE") as Texture2D);
			StartCoroutine(this.LoadValiseHD("Valise-verte-OUVERTE"));
		}
		else if (str.Contains("violet"))
		{
			this.texture.mainTexture = (Resources.Load("Valise" + assetBundleFolder + "/Valise-violet-OUVERTE") as Texture2D);
			StartCoroutine(this.LoadValiseHD("Valise-violet-OUVERTE"));
		}
		else if (str.Contains("Bleu"))
		{
			this.texture.mainTexture = (Resources.Load("Valise" + assetBundleFolder + "/Valise-Bleu-OUVERTE") as Texture2D);
			StartCoroutine(this.LoadValiseHD("Valise-Bleu-OUVERTE"));
		}
		else if (str.Contains("Rose"))
		{
			this.texture.mainTexture = (Resources.Load("Valise" + assetBundleFolder + "/Valise-Rose-OUVERTE") as Texture2D);
			StartCoroutine(this.LoadValiseHD("Valise-Rose-OUVERTE"));
		}
		
		// Moves the luggage to this object's parent, then sets both tween ends to its current
		// position and overrides only to.y. It therefore drops straight down to y -1000 (HD) or
		// -500, keeping x and z.
		luggageSelected.transform.parent = this.transform.parent;
		luggageSelected.GetComponent<TweenPosition>().SetStartToCurrentValue();
		luggageSelected.GetComponent<TweenPosition>().SetEndToCurrentValue();

		
		if(AMTools.isHD){
			luggageSelected.GetComponent<TweenPosition>().to.y = -1000f;
		}else{
			luggageSelected.GetComponent<TweenPosition>().to.y = -500f;
		}

		luggageSelected.GetComponent<TweenPosition>().Play();
		this.tableauAffichageLabel.text = ScriptLocalization.Get("Valise/TableauAffichage/Label3");
		// The answer comes back through OnMinigameRequested to HandleOnMinigameRequested.
		AM.API.Minigame.RequestMinigame();
		// Stored with DateTime.ToString(), so the text follows the device's current culture
		// format.
		PlayerPrefs.SetString("lastValiseGamePlayed", DateTime.Now.ToString());
	}

	/// <summary>
	/// Does nothing in SD. In HD it yields until the bundle asset is loaded, then swaps it in over
	/// the SD texture.
	/// </summary>
	IEnumerator LoadValiseHD(string name){
        if(AMTools.isHD) {
			AssetBundleLoadAssetOperation operation = AssetBundleManager.LoadAssetAsync(assetBundleName, new AssetData(name, "Texture"));
			yield return operation;
			this.texture.mainTexture = (operation.GetAsset<Texture>() as Texture2D);
        }
    }
	#endregion

	#region Destroy
	/// <summary>
	/// Removes all four static subscriptions and fades out the luggage win sound.
	/// </summary>
	void OnDestroy()
	{
		AM.API.Minigame.OnMinigameRequested -= this.HandleOnMinigameRequested;
		InAppPurchaseHandler.OnPurchaseProcessSucceded -= this.InAppPurchaseSucceded;
		InAppPurchaseHandler.OnPurchaseProcessFailed -= this.InAppPurchaseFailed;
		AM.API.Shop.OnShopOffersRequestFinished -= this.Shop_OnShopOffersRequestFinished;
		AudioManager.Instance.StopSound("event:/Specials/luggage_win", FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}
	#endregion
	/// <summary>
	/// Waits as long as the panel's position tween lasts, then plays the gift's own tween;
	/// bufferGift must already be set by the result handler.
	/// </summary>
	IEnumerator PopoutGift(){
		yield return new WaitForSeconds(this.tweenPosition.duration);
		Debug.Log(this.bufferGift);
		bufferGift.GetComponent<TweenPosition>().PlayForward();
	}


	/// <summary>
	/// If "click" is already positive, the event is stopped and restarted with click set to 1.
	/// Otherwise click goes to 0 and back to 1 one frame later, so the change spans a frame.
	/// </summary>
	IEnumerator SoundParamUpdate()
	{
		if (LuggagesGenerator.LuggageSoundEvent.GetParamValue("click") > 0)
		{
			LuggagesGenerator.LuggageSoundEvent.Stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			LuggagesGenerator.LuggageSoundEvent.Start("click", 1);
		}
		else
		{
			LuggagesGenerator.LuggageSoundEvent.SetParamValue("click", 0);
			yield return null;
			LuggagesGenerator.LuggageSoundEvent.SetParamValue("click", 1);
		}
	}

	#region InAppPurchase

	/// <summary>
	/// Store product checked in the inventory, matched against shop offers and passed to
	/// InAppPurchaseHandler.Buy.
	/// </summary>
	private string sku = InAppPurchaseHandler.SKU_NANO_PACK_AMC;
	private int type = 1;

	/// <summary>
	/// The buy button stays disabled until Shop_OnShopOffersRequestFinished finds an offer for the
	/// sku. The catch turns a null inventory into a null detail, which also marks the purchase
	/// unavailable.
	/// </summary>
	public void InitInAppBuy()
	{
		InAppPurchaseHandler.OnPurchaseProcessSucceded += this.InAppPurchaseSucceded;
		InAppPurchaseHandler.OnPurchaseProcessFailed += this.InAppPurchaseFailed;
		this.buyAMCoinsPanel.transform.Find("amcoins").GetComponent<BoxCollider>().enabled = false;
		this.buyAMCoinsPanel.transform.Find("amcoins").GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, false);
		if (API_AM_Info._inventory == null)
		{
			Debug.Log("Inventory is null");
			this.InAppPurchaseAvailable = false;
		}
		try
		{
			this.detail = API_AM_Info._inventory.GetSkuDetails(this.sku);
		}
		catch(NullReferenceException)
		{
			this.detail = null;
		}
		if (this.detail == null)
		{
			this.InAppPurchaseAvailable = false;
		}
		AM.API.Shop.RequestShopOffers("amcoins");
		AM.API.Shop.OnShopOffersRequestFinished += this.Shop_OnShopOffersRequestFinished;
	}

	/// <summary>
	/// A status of 0 leaves the purchase unavailable. Otherwise only the first offer whose sku
	/// matches is used, thanks to the break.
	/// </summary>
	private void Shop_OnShopOffersRequestFinished(APIJSON.SHOP.AMCTC.AMCTC offers)
	{
		if (offers.status == 0)
		{
			Debug.Log("Server returned 0, no inapp purchase can be made");
			this.InAppPurchaseAvailable = false;
			return;
		}
		Debug.Log("The server will parse current date time");
		DateTime t = AMTools.GetDateTime(offers.scriptDateTime.date);
		for (int i = 0; i < offers.list.Length; i++)
		{
			Debug.Log("Will browse offers list");
			APIJSON.SHOP.Offer offer = offers.list[i];
			if (offer.sku == this.sku)
			{
				Debug.Log("Offer found");
				this.id = offer.id.ToString();
				Debug.Log("Offer id saved");
				this.InAppPurchaseAvailable = true;
				Debug.Log("InApp Purchase made available");
				bool flag = false;
				Debug.Log("Watching for potential promo");
				if (offer.promo.startDate.date != null && offer.promo.endDate.date != null && AMTools.GetDateTime(offers.scriptDateTime.date) > AMTools.GetDateTime(offer.promo.endDate.date) && AMTools.GetDateTime(offers.scriptDateTime.date) < AMTools.GetDateTime(offer.promo.startDate.date))
				{
					Debug.Log("No Promo");
					flag = false;
				}
				else if (offer.promo.startDate.date == null && offer.promo.endDate.date == null)
				{
					flag = false;
				}
				else
				{
					Debug.Log("Maybe Promo");
					DateTime d = AMTools.GetDateTime(offer.promo.startDate.date);
					Debug.Log("Parsed promo start date");
					DateTime t2 = AMTools.GetDateTime(offer.promo.endDate.date);
					Debug.Log("Parsed promo end date");
					Debug.Log("Will process if is in promo");
					if (t < t2 && t > d)
					{
						Debug.Log("Is in promo");
						flag = true;
					}
					else
					{
						Debug.Log("Is not in promo");
						flag = false;
					}
				}
				if (flag)
				{
					Debug.Log("Will display promo price");
					// In a promo, the main label shows the discount amount and the "Promo" label
					// shows the regular amount.
					this.buyAMCoinsPanel.transform.Find("amcoins/AMCAmount").GetComponent<UILabel>().text = offer.content.amCoinsDiscountAmount.ToString();
					this.buyAMCoinsPanel.transform.Find("amcoins/Promo").gameObject.SetActive(true);
					this.buyAMCoinsPanel.transform.Find("amcoins/Promo").GetComponent<UILabel>().text = offer.content.amCoinsAmount.ToString();
				}
				else
				{
					Debug.Log("Wil display normal price");
					this.buyAMCoinsPanel.transform.Find("amcoins/AMCAmount").GetComponent<UILabel>().text = offer.content.amCoinsAmount.ToString();
					this.buyAMCoinsPanel.transform.Find("amcoins/Promo").gameObject.SetActive(false);
				}
				Debug.Log("Check if the price contains supported currency characters by the font");
				// For JPY, USD and GBP the store's formatted Price is shown. Other currencies show
				// PriceValue followed directly by the code, for example "4.99" and "EUR" become
				// "4.99EUR".
				if (this.detail.CurrencyCode.Contains("JPY") || this.detail.CurrencyCode.Contains("USD") || this.detail.CurrencyCode.Contains("GBP"))
				{
					Debug.Log("Display the price from detail including currency symbol");
					this.buyAMCoinsPanel.transform.Find("amcoins/Price").GetComponent<UILabel>().text = this.detail.Price;
				}
				else
				{
					Debug.Log("Display the price from detail and currency code");
					this.buyAMCoinsPanel.transform.Find("amcoins/Price").GetComponent<UILabel>().text = this.detail.PriceValue.ToString() + this.detail.CurrencyCode.ToString();
				}
				Debug.Log("Will enable collider of the button");
				this.buyAMCoinsPanel.transform.Find("amcoins").GetComponent<BoxCollider>().enabled = true;
				Debug.Log("Will enalbe the normal state of the button");
				this.buyAMCoinsPanel.transform.Find("amcoins").GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, false);
				// Builds the click handler by method name. The four parameters are filled in
				// BuyAMCoins order: offer id, price value, currency code and false.
				EventDelegate eventDelegate = new EventDelegate(this, "BuyAMCoins");
				eventDelegate.parameters[0].value = this.id;
				if (this.detail != null)
				{
					eventDelegate.parameters[1].value = this.detail.PriceValue;
					eventDelegate.parameters[2].value = this.detail.CurrencyCode;
					eventDelegate.parameters[3].value = false;
					EventDelegate.Add(this.buyAMCoinsPanel.transform.Find("amcoins").GetComponent<UIEventTrigger>().onClick, eventDelegate);
				}
				break;
			}
		}
	}
	/// <summary>
	/// Keeps id, price and currency for the server confirmation and for
	/// HandleOnBadPurchaseConnection, shows the waiting popup and starts the store purchase.
	/// </summary>
	private void BuyAMCoins(string Id, string price, string currency, bool isSwitch = false)
	{
		this.itemId = Id;
		this.price = price;
		this.currency = currency;
		this.buyPopup.GetComponent<TweenScale>().PlayForward();
		InAppPurchaseHandler.Buy(this.sku);
	}

	/// <summary>
	/// Subscribes to the server reply and to bad connection for this purchase only, then sends the
	/// store order id, purchase time and base64 receipt.
	/// </summary>
	private void InAppPurchaseSucceded(Purchase obj)
	{
		this.objId = obj.OrderId;
		this.time = obj.PurchaseTime;
		AM.API.Shop.OnShopOfferPurchaseRequestFinished += this.OnShopOfferPurchaseRequestFinished;
		AM.API.User.OnBadConnection += this.HandleOnBadPurchaseConnection;
		AM.API.Shop.SendShopOfferPurchase(this.itemId, this.price, obj.PurchaseTime, obj.OrderId, this.currency, OpenIABEventManager.base64JSON, false);
	}
	/// <summary>
	/// Unsubscribes both handlers first, so each purchase gets one reply. A nonzero status
	/// refreshes resources and shows the congratulation popup; status 0 shows errorPopup instead.
	/// </summary>
	private void OnShopOfferPurchaseRequestFinished(APIJSON.GLOBAL.BaseMessage json, bool isSwitch)
	{
		Debug.Log(json);
		AM.API.User.OnBadConnection -= this.HandleOnBadPurchaseConnection;
		AM.API.Shop.OnShopOfferPurchaseRequestFinished -= this.OnShopOfferPurchaseRequestFinished;
		if (json.status != 0)
		{
			AM.API.Finance.RequestResources();
			AM.SendInfoToGA("Fin Achat Sans Achat en attente", "AirlineID:" + API_AM_Info._id_player);
			this.buyPopup.GetComponent<TweenScale>().PlayReverse();
			// The congratulation popup goes under the camera for the Default layer, and its whole
			// hierarchy is moved to that layer.
			GameObject gameObject = NGUITools.AddChild(NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Default")).gameObject, this.popupIllustrationSuccessBuy);
			AMTools.SetLayerRecursively(gameObject, LayerMask.NameToLayer("Default"));
			gameObject.GetComponent<BuyAmcoinsCongrats>().Pop(1);
			StartCoroutine(this.DisableAMCoinsPopup(this.buyPopup.GetComponent<UITweener>().duration));
			this.ClosePanelNotEnoughAMCoins();
			return;
		}
			this.ClosePanelNotEnoughAMCoins();
			this.buyPopup.GetComponent<TweenScale>().PlayReverse();
			AM.SendInfoToGA("Fin Achat Avec Status 0", "AirlineID:" + API_AM_Info._id_player);
			StartCoroutine(this.DisableAMCoinsPopup(this.buyPopup.GetComponent<UITweener>().duration));
			this.errorPopup.SetActive(true);
			EventDelegate eventDelegate = new EventDelegate(this, "SubmitInAppError");
			// Replaces the first parameter outright, so the bug report carries the order id from
			// InAppPurchaseSucceded.
			eventDelegate.parameters[0] = new EventDelegate.Parameter("Achat Boutique (Valise) : " + this.objId);
			EventDelegate.Add(errorPopup.GetComponentInChildren<UIEventTrigger>().onClick, eventDelegate);
			errorPopup.GetComponent<TweenScale>().ResetToBeginning();
			errorPopup.GetComponent<TweenScale>().PlayForward();
	}

	/// <summary>
	/// Sets the BugHandler position to the message before SubmitBug, so the report is tagged with
	/// it, then hides the error popup.
	/// </summary>
	public void SubmitInAppError(string message)
	{
		BugHandler.SetCurrentPosition(message);
		UnityEngine.Object.FindObjectOfType<BugHandler>().SubmitBug();
		this.errorPopup.SetActive(false);
	}

	/// <summary>
	/// Passes every pending purchase field, receipt included, to the shared ErrorHandler when the
	/// confirmation request hits a bad connection.
	/// </summary>
	private void HandleOnBadPurchaseConnection()
	{
		ErrorHandler erroHandler = MainRouter.ErrorHandler;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Request", "purchase");
		hashtable.Add("item", this.itemId);
		hashtable.Add("price", this.price);
		hashtable.Add("currency", this.currency);
		hashtable.Add("objId", this.objId);
		hashtable.Add("purchaseTime", this.time);
		hashtable.Add("jsoninapp", OpenIABEventManager.base64JSON);
		erroHandler.OpenError(hashtable);
	}

	/// <summary>
	/// Shows the Error child on buyPopup while it scales out; DisableAMCoinsPopup hides it again
	/// after the panel's tween duration.
	/// </summary>
	private void InAppPurchaseFailed(string obj)
	{
		Debug.Log(obj);
		this.buyPopup.transform.Find("Error").gameObject.SetActive(true);
		buyPopup.GetComponent<TweenScale>().PlayReverse();
		StartCoroutine(this.DisableAMCoinsPopup(buyAMCoinsPanel.GetComponent<UITweener>().duration));
	}

	/// <summary>
	/// After the wait, buyPopup's "Error" child is hidden through AMTools.CallBackFunction, with
	/// buyPopup listed in suspects. The "wrong" sound plays whenever this runs, including after a
	/// successful purchase.
	/// </summary>
	private IEnumerator DisableAMCoinsPopup(float duration)
	{
		yield return new WaitForSeconds(duration);
		
		Dictionary<string, object> suspects = new Dictionary<string, object>();
		suspects.Add("buyPopup", this.buyPopup);
		
		AMTools.CallBackFunction<NullReferenceException>("ResearchUpdater.ErrorDetail", this.gameObject, suspects, delegate
		{
			this.buyPopup.transform.Find("Error").gameObject.SetActive(false);
		}
		);
		AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
	}

	/// <summary>
	/// id comes from the matched offer, itemId, price and currency from BuyAMCoins, and objId and
	/// time from the store purchase.
	/// </summary>
	private string id;
    private string itemId;
	private string price;
	private string currency;
	private string objId;
	private long time;
	private OnePF.SkuDetails detail;

	/// <summary>
	/// False when the inventory or SKU detail is missing or the server returns status 0; true once
	/// a matching offer is found.
	/// </summary>
	private bool InAppPurchaseAvailable;
	#endregion
}
