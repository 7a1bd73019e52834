/*
 * Tiles are filled by SetParametersAndInitialize, which stores the offer, the server's request
 * time, the shared confirmation popup, the shop popup and the layout table before Initialize draws
 * them. BuyPurchasable subscribes to the purchase answer before it branches, so every request sent
 * from this tile, whether direct or after confirmation, ends in OnWorkshopOfferPurchaseFinished.
 * That handler removes the subscription, ends the loader, asks the shop popup to reload the
 * workshop or shows the failure, and then refreshes badges and resources. The aircraft branch
 * hands the offer to the shop popup's hub selection and leaves the subscription in place for the
 * answer.
 */
using APIJSON.SHOP.WORKSHOP;
using UnityEngine;

// A workshop offer tile of the Shop Popup (Workshop category): shows the offer, buys it with travel cards after a
// confirmation (an aircraft offer asks for its hub first), or collects it when it is a gift (free or AM+ only),
// then reloads the workshop from the server's answer.
public class ShopPurchasableWorkshopOffer : ShopPurchasable
{
	private WorkshopBonus _myOffer;
	private ConfirmationPopupWithTexture _confirmationPopupWithTexture;
	private UITable _containerTable;
	private string _apiRequestDateTime;

	/// <summary>
	/// An offer counts as a gift when it is AM+ only or costs 0; such offers go through SendGift,
	/// not the paid purchase.
	/// </summary>
	private bool IsGift => _myOffer.isVipOnly || _myOffer.amount == 0;

	public void SetParametersAndInitialize(WorkshopBonus offer, string apiRequestDateTime, ConfirmationPopupWithTexture confirmationPopup, ShopPopup shopPopupRef, UITable containerTable)
	{
		_myOffer = offer;
		_apiRequestDateTime = apiRequestDateTime;
		_confirmationPopupWithTexture = confirmationPopup;
		_shopPopup = shopPopupRef;
		_containerTable = containerTable;
		Initialize();
	}

	protected override void Initialize()
	{
		_title.text = _myOffer.label;
		// Unavailability takes precedence: an unavailable offer shows the come-back text even when
		// it is free.
		if (!_myOffer.isAvailable)
		{
			_buyPrice.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupBoutique/CardHolder/ComeBack");
		}
		else if (IsGift)
		{
			_buyPrice.text = I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Free");
		}
		else
		{
			_buyPrice.text = AMTools.AddCurrencyAndFormat(_myOffer.amount, ":tc:");
		}
		// The button works only for an available offer that is either open to all or seen by an
		// AM+ player; a VIP-only offer shows "Free" but stays disabled for other players.
		_buyButton.isEnabled = _myOffer.isAvailable && (!_myOffer.isVipOnly || API_AM_Info.IsAMPlus);
		if (_countdownLabel != null)
		{
			// The countdown is measured against the server's request time, not the device clock;
			// an offer that has already ended shows an empty label.
			System.TimeSpan left = _myOffer.endDate.GetDateTime() - AMTools.GetDateTime(_apiRequestDateTime);
			_countdownLabel.text = left.TotalSeconds > 0 ? AMTools.FormatTime(left, false) : string.Empty;
		}
		if (_myOffer.picturesPath != null && !string.IsNullOrEmpty(_myOffer.picturesPath.defaultPath))
		{
			_webTextureHelper = Helper.WebTextureHelper.Instantiate(_myOffer.picturesPath.defaultPath, _purchasableTexture);
			// The texture is loaded right away only while the tile is active in the hierarchy.
			if (gameObject.activeInHierarchy) _webTextureHelper.Load();
		}
		base.Initialize();
		// The table is re-laid out because the labels and texture set above can change the tile's
		// size.
		if (_containerTable != null) _containerTable.repositionNow = true;
	}

	protected override void BuyPurchasable()
	{
		if (!_myOffer.isAvailable) return;
		// Removing before adding keeps repeated taps from subscribing the handler more than once.
		AM.API.Shop.OnWorkshopOfferPurchaseFinished -= OnWorkshopOfferPurchaseFinished;
		AM.API.Shop.OnWorkshopOfferPurchaseFinished += OnWorkshopOfferPurchaseFinished;
		if (IsGift)
		{
			SendPurchase();
		}
		else if (_myOffer.effectType == "aircraft")
		{
			_shopPopup.OpenWorkshopAircraftHubSelectionPopup(_myOffer);
		}
		else if (ResourcesUpdater.travelCards < _myOffer.amount)
		{
			// No request is sent on this branch, so the subscription made above is removed again;
			// with a price of 100 and 60 cards held, 40 cards are reported as missing.
			AM.API.Shop.OnWorkshopOfferPurchaseFinished -= OnWorkshopOfferPurchaseFinished;
			MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.TravelCards, _myOffer.amount - ResourcesUpdater.travelCards);
			AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
		}
		else
		{
			_confirmationPopupWithTexture.UpdatePopupTitleLabel(_myOffer.label);
			_confirmationPopupWithTexture.UpdatePopupContentLabel(_myOffer.tooltip);
			_confirmationPopupWithTexture.UpdatePopupButton1Label(_buyPrice.text);
			_confirmationPopupWithTexture.SetTexture(_purchasableTexture.mainTexture);
			// The confirm action closes the popup before sending, so the loader is not shown
			// behind it.
			_confirmationPopupWithTexture.SetAction1(() =>
			{
				_confirmationPopupWithTexture.Close();
				SendPurchase();
			});
			_confirmationPopupWithTexture.Open();
		}
	}

	private void SendPurchase()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		if (IsGift)
		{
			AM.API.Shop.SendGift(_myOffer.id.ToString());
		}
		else
		{
			AM.API.Shop.SendWorkshopOfferPurchase(_myOffer.id.ToString(), _myOffer.isSpecialBonus);
		}
	}

	private void OnWorkshopOfferPurchaseFinished(WorkshopEnabled workshopEnabled)
	{
		AM.API.Shop.OnWorkshopOfferPurchaseFinished -= OnWorkshopOfferPurchaseFinished;
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		// A status of 1 is success; any other value shows the transaction failure, and badges and
		// resources are refreshed in both cases.
		if (workshopEnabled.status == 1)
		{
			_shopPopup.ReloadWorkshopAfterSuccessfulBuy();
		}
		else
		{
			ErrorPopup.DisplayErrorWithContent("Popup/PopupShop/TransactionFailure");
		}
		BadgesManager.RefreshBadges();
		ResourcesUpdater.UpdateResources();
	}
}
