using APIJSON.SHOP.CARDHOLDER;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class CardPackDetails : MicroPopup
{
	[Header("Card Pack Details")]
	[SerializeField] private UILabel _titleLabel;
	[Header("Card Pack Details")]
	[SerializeField] private UILabel _buyButtonLabel;
	[SerializeField] private UITexture _purchasableElementTexture;
	[SerializeField] private UIButton _buyButton;
	[SerializeField] private GameObject[] _cardPackTopSkins;
	[SerializeField] private UISprite _currentGiftProgressBar;
	[SerializeField] private UISprite _afterBuyGiftProgressBar;
	[SerializeField] private CardPackOpening _cardPackOpeningPopup;
	
	[Header("Content Preview")]
	[SerializeField] private GameObject[] _contentPreviewObjects;
	[SerializeField] private UILabel[] _economicContentLabels;
	[SerializeField] private UILabel[] _financialContentLabels;
	[SerializeField] private UILabel[] _platinumContentLabels;
	[SerializeField] private UILabel[] _epicContentLabels;

	private const float MaxPointsUntilGift = 1000;
	private bool _initialized;
	private bool _isFreeCardPack;

	private System.Action _afterBuyDelegate;
	
	/// <summary>
	/// Associates the corresponding card pack to the different displays for indexes 0 / 1 / 2 / 3
	///
	/// Parameter:
	/// - cardPack : CardHolder: card pack informations
	/// - cardPackTexture : the momentary texture of the card pack
	/// - priceText : localized translation with :dollar: wildcards
	/// - giftProgressValue : gift progression value
	/// - afterBuyDelegate : a delegate action or a class method as an MonoBehaviour action which is being called after the user clicked the buy card pack button method.
	/// </summary>
	public void InitializeCardPackDetailsAndShow(CardHolder cardPack, Texture cardPackTexture, string priceText, int giftProgressValue, System.Action afterBuyDelegate)
	{
		_purchasableElementTexture.mainTexture = cardPackTexture;
		_titleLabel.text = cardPack.title.ToUpperInvariant();
		_buyButtonLabel.text = priceText;
		_cardPackOpeningPopup.InitializeParameters(cardPack, cardPackTexture);
		_currentGiftProgressBar.fillAmount = _afterBuyGiftProgressBar.fillAmount = 0.0f;
		DOTween.To(() => _currentGiftProgressBar.fillAmount,
			x => _currentGiftProgressBar.fillAmount = AMTools.RemapNumber(x, 0, 1, 0, 0.94f),
			giftProgressValue / MaxPointsUntilGift, 1).SetDelay(0.2f);
		DOTween.To(() => _afterBuyGiftProgressBar.fillAmount,
			x => _afterBuyGiftProgressBar.fillAmount = x,
			AMTools.RemapNumber(giftProgressValue / MaxPointsUntilGift, 0.0f, 1.0f, 0, 0.94f) + cardPack.pointsGift20 / MaxPointsUntilGift, 1).SetDelay(0.2f);
		switch (cardPack.id)
		{
			case 5:
				for (var i = 0; i < _contentPreviewObjects.Length; i++)
				{
					_cardPackTopSkins[i].SetActive(i == 0);
					_contentPreviewObjects[i].SetActive(i == 0);
				}
				for (var i = 0; i < _economicContentLabels.Length; i++)
				{
					_economicContentLabels[i].text = string.Format("x {0}", cardPack.minCardNbByRarity[i].nbCard);
				}
				break;
			case 6:
				for (var i = 0; i < _contentPreviewObjects.Length; i++)
				{
					_cardPackTopSkins[i].SetActive(i == 0 || i == 1);
					_contentPreviewObjects[i].SetActive(i == 1);
				}
				for (var i = 0; i < _financialContentLabels.Length; i++)
				{
					_financialContentLabels[i].text = string.Format("x {0}", cardPack.minCardNbByRarity[i].nbCard);
				}
				break;
			case 7:
				for (var i = 0; i < _contentPreviewObjects.Length; i++)
				{
					_cardPackTopSkins[i].SetActive(i == 0 || i == 2);
					_contentPreviewObjects[i].SetActive(i == 2);
				}
				for (var i = 0; i < _platinumContentLabels.Length; i++)
				{
					_platinumContentLabels[i].text = string.Format("x {0}", cardPack.minCardNbByRarity[i].nbCard);
				}
				break;
			case 8:
				for (var i = 0; i < _contentPreviewObjects.Length; i++)
				{
					_cardPackTopSkins[i].SetActive(i == 0 || i == 3);
					_contentPreviewObjects[i].SetActive(i == 3);
				}
				for (var i = 0; i < _epicContentLabels.Length; i++)
				{
					_epicContentLabels[i].text = string.Format("x {0}", cardPack.minCardNbByRarity[i].nbCard);
				}
				break;
		}
		_buyButton.GetComponent<BoxCollider>().enabled = true;
		_buyButton.onClick.Clear();
		EventDelegate.Add(_buyButton.onClick, () => BuyCardPack(cardPack));
		ShowCardPackDetails();
		if (_initialized)
		{
			return;
		}
		_afterBuyDelegate = afterBuyDelegate;
		_initialized = true;
	}

	/// <summary>
	/// will be called if the buy card pack button is clicked
	/// - registers the listeners for purchased card pack
	/// - loads the next CARDPACK UI flow
	/// </summary>
	/// <param name="cardPack"></param>
	private void BuyCardPack(CardHolder cardPack)
	{
		if (ResourcesUpdater.travelCards >= cardPack.amount || cardPack.isFree)
		{
			_isFreeCardPack = cardPack.isFree;
			AM.API.Shop.OnCardHolderBuyRequestFinished += OnCardPackPurchaseRequestFinished;
			AMPopupManager.instance.GetCurrentPopup().SetRetryAction(() => RequestPurchaseCardPack(cardPack));
			RequestPurchaseCardPack(cardPack);
		}
		else
		{
			MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.TravelCards, cardPack.amount - ResourcesUpdater.travelCards);
		}
	}

	private static void RequestPurchaseCardPack(CardHolder cardPack)
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/PopupShop/TransactionOngoing"));
		AM.API.Shop.SendCardHolderBuyRequest(cardPack.id);
	}

	public void ShowCardPackDetails()
	{
		Open("");
	}

	public void CloseCardPackDetails()
	{
		Close();
	}

	/// <summary>
	/// Associated upon a card pack is purchased.
	/// - check if the purchased card pack message is valid
	/// - loads the bonuses in the aircraft part
	/// - rates through the animation of the gift percentage
	/// - loads the next CARDPACK UI flow too
	/// - hides this stage of the purchase card flow
	/// - calls badge manager and the action to restart the workshop page for resources
	/// </summary>
	private void OnCardPackPurchaseRequestFinished(CardHolderBuy cardPackBought)
	{
		AM.API.Shop.OnCardHolderBuyRequestFinished -= OnCardPackPurchaseRequestFinished;
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		if (cardPackBought.status == 1)
		{
			_buyButton.GetComponent<BoxCollider>().enabled = false;
			for (var i = 0; i < cardPackBought.bonusesActivated.Length; i++)
			{
				if (cardPackBought.bonusesActivated[i].effectType.Contains("aircraft"))
				{
					if (cardPackBought.bonusesActivated[i].skin?.picturePath != null)
					{
						LoadingHandler.Skins.AddSkin(cardPackBought.bonusesActivated[i].skin.id, cardPackBought.bonusesActivated[i].skin.picturePath.GetDefaultResolution());
					}
				}
			}
			if (cardPackBought.gift20BonusesActivated != null)
			{
				for (var i = 0; i < cardPackBought.gift20BonusesActivated.Length; i++)
				{
					if (cardPackBought.gift20BonusesActivated[i].effectType.Contains("aircraft"))
					{
						if (cardPackBought.gift20BonusesActivated[i].skin?.picturePath != null)
						{
							LoadingHandler.Skins.AddSkin(cardPackBought.gift20BonusesActivated[i].skin.id, cardPackBought.gift20BonusesActivated[i].skin.picturePath.GetDefaultResolution());
						}
					}
				}
			}
			DOTween.To(() => _currentGiftProgressBar.fillAmount, x => _currentGiftProgressBar.fillAmount = x, _afterBuyGiftProgressBar.fillAmount, 0.8f).OnComplete(() =>
			{
				_cardPackOpeningPopup.ShowCardPackOpeningPopup(cardPackBought);
				CloseCardPackDetails();
			});
			if (_isFreeCardPack)
			{
				GameNotificationHandler.instance.notification.cardHolder.hasOneFree = false;
			}
		}
		else
		{
			CloseCardPackDetails();
			ErrorPopup.DisplayErrorWithContent("Popup/PopupShop/TransactionFailure");
		}
		_afterBuyDelegate.Invoke();
		BadgesManager.RefreshBadges();
		ResourcesUpdater.UpdateResources();
	}
}
