/*
 * Runs a shop popup with six categories. Each category's server response is cached once, in a
 * static dictionary keyed by the category's enum integer, and item widgets are built from it.
 * SelectShopCategory subscribes the response handlers, then either displays cached data or sends a
 * request. Each handler stores the response and calls DisplayCurrentCategory, which unsubscribes
 * and fills that category's widgets. One offers response serves Packs, AmCoins and TravelCards
 * together. Selecting Workshop or CardsWallet can chain a second request for the special offer,
 * and the purchase-reload methods drop cache keys and select the category again to refetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.GLOBAL;
using APIJSON.SHOP;
using APIJSON.SHOP.AMCTC;
using APIJSON.SHOP.CARDHOLDER;
using APIJSON.SHOP.WORKSHOP;
using UnityEngine;

public class ShopPopup : AMPopupWithCat
{
	/// <summary>
	/// The offer type values and the test-name filter used when offers are split between tabs, plus
	/// the request arguments. The literal strings in DisplayCurrentCategory and RequestAllOffers
	/// hold the same values.
	/// </summary>
	private static class ShopOfferType
	{
		internal const string PacksType = "inapp.shop.pack";

		internal const string AmCoinsType = "inapp.shop.amcoins";

		internal const string TravelCardsType = "inapp.shop.tc";

		internal const string SwapType = "inapp.shop.tc.switch";

		internal const string TestName = "Test";

		internal const string AmCoinsRequest = "amcoins";

		internal const string TravelCardsRequest = "tc";

		internal const string AllShopOffers = "all";
	}

	/// <summary>
	/// The integer values match the order of the entries SetParameters adds to the footer sorter
	/// (All 0 to ResourcesOnly 3). SortWorkshopCategoryItems casts its int argument straight to
	/// this enum.
	/// </summary>
	private enum WorkshopCategorySortMode
	{
		All,
		AircraftOnly,
		BonusesOnly,
		ResourcesOnly
	}

	/// <summary>
	/// Keys of _currentBonusEffects. Both are filled from the same workshop response.
	/// </summary>
	public enum BonusEffectOrigin
	{
		WorkshopOrigin,
		CardsWalletOrigin
	}

	/// <summary>
	/// The integer values are the _categoryDataCache keys: Packs 0, AmCoins 1, TravelCards 2,
	/// Workshop 3, CardsWallet 4, AmPlus 5. The literal keys in the reload methods and
	/// GetCardsCollection depend on this order. The names are also passed to GetCat and must match
	/// the strings in SelectShopCategory.
	/// </summary>
	private enum ShopCategory
	{
		Packs,
		AmCoins,
		TravelCards,
		Workshop,
		CardsWallet,
		AmPlus
	}

	/// <summary>
	/// Static, so cached responses outlive a single popup instance until SetExitSystem clears them.
	/// Keys 0, 1 and 2 all point to the same offers object.
	/// </summary>
	private static Dictionary<int, BaseMessage> _categoryDataCache;

	/// <summary>
	/// Filled only when a workshop response arrives after OpenBonusEffectsPopup. Reading it before
	/// that makes the dictionary indexer throw KeyNotFoundException.
	/// </summary>
	private static Dictionary<BonusEffectOrigin, CurrentBonus[]> _currentBonusEffects;

	/// <summary>
	/// Built on first use from the cached card holder data and then reused as is.
	/// </summary>
	private static List<APIJSON.SHOP.CARDHOLDER.CardHolderBonus> _currentCardsCollection;

	private ShopCategory _currentShopCategory;

	/// <summary>
	/// Set by ReloadOffersAfterSuccessfulBuy and passed to the TravelCards item initialization.
	/// Reset after one display, so only the first redraw after a purchase sees it.
	/// </summary>
	private bool _refreshTravelCardsOffers;

	/// <summary>
	/// Same as the travel cards flag, but for the AmCoins tab.
	/// </summary>
	private bool _refreshAmCoinsOffers;

	/// <summary>
	/// Set when Workshop or CardsWallet data is requested while the Packs entry (key 0) is missing.
	/// The response handler then chains RequestAllOffers, so the special offer carried by the
	/// offers response is loaded as well.
	/// </summary>
	private bool _specialOffersRequired;

	/// <summary>
	/// True once a special offer has been initialized on the home special offer popup. Close reads
	/// it.
	/// </summary>
	private bool _displaySpecialOffer;

	/// <summary>
	/// Redirects the next workshop response to the bonus effects popup instead of the workshop
	/// display.
	/// </summary>
	private bool _bonusEffectsRequired;

	/// <summary>
	/// Set when any workshop item is built as a gift, either VIP-only or with amount zero. It gates
	/// the gift indicator in SortWorkshopCategoryItems.
	/// </summary>
	private bool _workshopHasGift;

	[Header("Shop Popup Links")]
	[SerializeField]
	private ConfirmationPopup _confirmationPopup;

	[SerializeField]
	private ConfirmationPopupWithTexture _confirmationPopupWithTexture;

	[SerializeField]
	private ConfirmationPopupWithHubSelection _workshopAircraftHubSelection;

	[SerializeField]
	private CardPackDetails _cardPackDetails;

	[SerializeField]
	private UIPopupListCustom _workshopFooterSorter;

	[SerializeField]
	private UIScrollBar _workshopScrollBar;

	[Header("Left Menu Links")]
	[SerializeField]
	private GameObject _cardsWalletButtonObject;

	[SerializeField]
	private UIGrid _leftMenuGrid;

	[Header("Shop Item Prefabs")]
	[SerializeField]
	private GameObject _purchasablePackItemPrefab;

	[SerializeField]
	private GameObject _additionalPurchasableOfferItem;

	[SerializeField]
	private GameObject _cardWalletActiveBonusPrefab;

	[SerializeField]
	private GameObject _workshopPurchasablePrefab;

	[SerializeField]
	private GameObject _workshopGiftPrefab;

	[SerializeField]
	private GameObject _workshopGiftHereObject;

	private WorkshopCategorySortMode _currentWorkshopCategorySortMode;

	private int CurrentShopCategoryInt => (int)_currentShopCategory;

	/// <summary>
	/// Takes a ShopCategory name. Listeners are subscribed first, so the response of the request
	/// started here is handled. An unknown name only subscribes them. The retry action is the same
	/// request, so a retry after a bad connection repeats it. Packs, AmCoins and TravelCards all
	/// use RequestAllOffers because one response fills all three keys.
	/// </summary>
	public void SelectShopCategory(string newCategory)
	{
		AddListeners();
		switch (newCategory)
		{
		case "Packs":
			_currentShopCategory = ShopCategory.Packs;
			if (_categoryDataCache.ContainsKey(CurrentShopCategoryInt))
			{
				DisplayCurrentCategory();
			}
			else
			{
				SetRetryAction(RequestAllOffers);
				RequestAllOffers();
			}
			break;
		case "AmCoins":
			_currentShopCategory = ShopCategory.AmCoins;
			if (_categoryDataCache.ContainsKey(CurrentShopCategoryInt))
			{
				DisplayCurrentCategory();
			}
			else
			{
				SetRetryAction(RequestAllOffers);
				RequestAllOffers();
			}
			break;
		case "TravelCards":
			_currentShopCategory = ShopCategory.TravelCards;
			if (_categoryDataCache.ContainsKey(CurrentShopCategoryInt))
			{
				DisplayCurrentCategory();
			}
			else
			{
				SetRetryAction(RequestAllOffers);
				RequestAllOffers();
			}
			break;
		case "Workshop":
			_currentShopCategory = ShopCategory.Workshop;
			if (_categoryDataCache.ContainsKey(CurrentShopCategoryInt))
			{
				DisplayCurrentCategory();
			}
			else
			{
				SetRetryAction(RequestWorkshopOffers);
				RequestWorkshopOffers();
				// Key 0 (Packs) holds the offers response that carries the special offer. Without
				// it, the workshop handler requests all offers before displaying.
				if (!_categoryDataCache.ContainsKey(0))
				{
					_specialOffersRequired = true;
				}
			}
			break;
		case "CardsWallet":
			_currentShopCategory = ShopCategory.CardsWallet;
			if (_categoryDataCache.ContainsKey(CurrentShopCategoryInt))
			{
				// Cached data exists but the card holder feature is now off: hide the left-menu
				// button, reposition the menu and close instead of displaying.
				if (LoadingHandler.Instance.loading1.cardHolderStatus.enabled)
				{
					DisplayCurrentCategory();
				}
				else
				{
					_cardsWalletButtonObject.SetActive(LoadingHandler.Instance.loading1.cardHolderStatus.enabled);
					_leftMenuGrid.Reposition();
					Close();
				}
			}
			else
			{
				SetRetryAction(RequestCardWallets);
				RequestCardWallets();
				if (!_categoryDataCache.ContainsKey(0))
				{
					_specialOffersRequired = true;
				}
			}
			break;
		case "AmPlus":
			_currentShopCategory = ShopCategory.AmPlus;
			if (_categoryDataCache.ContainsKey(CurrentShopCategoryInt))
			{
				DisplayCurrentCategory();
			}
			else
			{
				SetRetryAction(RequestAmPlusOffers);
				RequestAmPlusOffers();
			}
			break;
		}
	}

	/// <summary>
	/// Precondition: the current category's key is cached. The entry is cast to the type that
	/// category's handler stored (AMCTC, Workshop, CardHolderList or Subscription). Listeners are
	/// removed first because the awaited response has arrived. Every path ends by recording the
	/// category and stopping the loader, even after an error close.
	/// </summary>
	private void DisplayCurrentCategory()
	{
		RemoveListeners();
		Offer[] anotherList;
		AMPopupCat aMPopupCat = null;
		AMPopupShopCat component;
		int num = 0;
		switch (_currentShopCategory)
		{
		case ShopCategory.Packs:
		{
			anotherList = ((AMCTC)_categoryDataCache[CurrentShopCategoryInt]).list;
			Offer newSpecialOffer = ((AMCTC)_categoryDataCache[CurrentShopCategoryInt]).newSpecialOffer;
			aMPopupCat = GetCat(_currentShopCategory.ToString());
			if (!(aMPopupCat != null) || !(aMPopupCat.GetComponent<AMPopupShopCat>() != null))
			{
				CloseShopWithError();
			}
			else
			{
				component = aMPopupCat.GetComponent<AMPopupShopCat>();
				// A named special offer takes slot 0, ahead of the regular offers.
				bool flag = !string.IsNullOrEmpty(newSpecialOffer.name);
				// Widgets are rebuilt only when the array is missing or its length differs. The
				// length is the whole list plus one for the special offer: 6 offers with a special
				// gives 7 slots. Otherwise the existing widgets are shown unchanged.
				if (component.shopCategoryPurchasableItems == null || component.shopCategoryPurchasableItems.Length != anotherList.Length + (flag ? 1 : 0))
				{
					component.shopCategoryPurchasableItems = new ShopPurchasable[anotherList.Length + (flag ? 1 : 0)];
					if (flag)
					{
						// The home special offer popup is prepared only when it may be shown, but
						// the special offer item is added to the list either way.
						if (SpecialOffer.CanShowSpecialOffer())
						{
							_displaySpecialOffer = true;
							HomePopupManager.SpecialOffer().InitOfferParameters(newSpecialOffer, _categoryDataCache[CurrentShopCategoryInt].irlDateTime.date);
						}
						component.shopCategoryPurchasableItems[num] = NGUITools.AddChild(component.container, _purchasablePackItemPrefab).GetComponent<ShopPurchasableOffer>();
						((ShopPurchasableOffer)component.shopCategoryPurchasableItems[num]).SetParametersAndInitialize(newSpecialOffer, _categoryDataCache[CurrentShopCategoryInt].irlDateTime.date, _confirmationPopup, this, special: true, component.container.GetComponent<UIGrid>());
						num++;
					}
					for (int i = 0; i < anotherList.Length; i++)
					{
						// Only pack and switch offers belong in this tab. The slot check stops the
						// loop if the array runs out.
						if (anotherList[i].offerType.Equals("inapp.shop.pack") || anotherList[i].offerType.Equals("inapp.shop.tc.switch"))
						{
							if (num >= component.shopCategoryPurchasableItems.Length)
							{
								break;
							}
							component.shopCategoryPurchasableItems[num] = NGUITools.AddChild(component.container, _purchasablePackItemPrefab).GetComponent<ShopPurchasableOffer>();
							((ShopPurchasableOffer)component.shopCategoryPurchasableItems[num]).SetParametersAndInitialize(anotherList[i], _categoryDataCache[CurrentShopCategoryInt].irlDateTime.date, _confirmationPopup, this, special: false, component.container.GetComponent<UIGrid>());
							num++;
						}
					}
				}
				aMPopupCat.Display(this);
				component.container.GetComponent<UIGrid>().Reposition();
			}
			break;
		}
		case ShopCategory.AmCoins:
		{
			anotherList = ((AMCTC)_categoryDataCache[CurrentShopCategoryInt]).list;
			aMPopupCat = GetCat(_currentShopCategory.ToString());
			if (!(aMPopupCat != null) || !(aMPopupCat.GetComponent<AMPopupShopCat>() != null))
			{
				CloseShopWithError();
				break;
			}
			component = aMPopupCat.GetComponent<AMPopupShopCat>();
			for (int j = 0; j < anotherList.Length; j++)
			{
				// AmCoins takes every offer that is not a pack, travel card or switch type and
				// whose name lacks "Test". Existing slots are reused. When the matches exceed
				// them, the array grows by one per extra offer with a new widget: 4 slots and 6
				// matches grow it to 5, then 6.
				if (!anotherList[j].offerType.Equals("inapp.shop.pack") && !anotherList[j].name.Contains("Test") && !anotherList[j].offerType.Equals("inapp.shop.tc") && !anotherList[j].offerType.Equals("inapp.shop.tc.switch"))
				{
					if (num >= component.shopCategoryPurchasableItems.Length)
					{
						Array.Resize(ref component.shopCategoryPurchasableItems, component.shopCategoryPurchasableItems.Length + 1);
						component.shopCategoryPurchasableItems[component.shopCategoryPurchasableItems.Length - 1] = NGUITools.AddChild(component.container, _additionalPurchasableOfferItem).GetComponentInChildren<ShopPurchasableOffer>();
					}
					((ShopPurchasableOffer)component.shopCategoryPurchasableItems[num]).SetParametersAndInitialize(anotherList[j], _categoryDataCache[CurrentShopCategoryInt].irlDateTime.date, _confirmationPopup, this, special: false, null, _refreshAmCoinsOffers);
					num++;
				}
			}
			_refreshAmCoinsOffers = false;
			// Leftover slots are disabled rather than destroyed, so a later, shorter list hides
			// them and can reuse them.
			for (int k = num; k < component.shopCategoryPurchasableItems.Length; k++)
			{
				component.shopCategoryPurchasableItems[k].EnablePurchasable(enable: false);
			}
			// Scrolling is enabled only above five slots. The count is the array length, so
			// disabled slots count too.
			component.scrollview.enabled = component.shopCategoryPurchasableItems.Length > 5;
			aMPopupCat.Display(this);
			component.container.GetComponent<UITable>().Reposition();
			break;
		}
		case ShopCategory.TravelCards:
		{
			anotherList = ((AMCTC)_categoryDataCache[CurrentShopCategoryInt]).list;
			aMPopupCat = GetCat(_currentShopCategory.ToString());
			if (!(aMPopupCat != null) || !(aMPopupCat.GetComponent<AMPopupShopCat>() != null))
			{
				CloseShopWithError();
				break;
			}
			component = aMPopupCat.GetComponent<AMPopupShopCat>();
			for (int l = 0; l < anotherList.Length; l++)
			{
				// The same reuse-and-grow pattern as AmCoins, but amcoins offers are excluded and
				// travel card offers are kept.
				if (!anotherList[l].offerType.Equals("inapp.shop.pack") && !anotherList[l].name.Contains("Test") && !anotherList[l].offerType.Equals("inapp.shop.amcoins") && !anotherList[l].offerType.Equals("inapp.shop.tc.switch"))
				{
					if (num >= component.shopCategoryPurchasableItems.Length)
					{
						Array.Resize(ref component.shopCategoryPurchasableItems, component.shopCategoryPurchasableItems.Length + 1);
						component.shopCategoryPurchasableItems[component.shopCategoryPurchasableItems.Length - 1] = NGUITools.AddChild(component.container, _additionalPurchasableOfferItem).GetComponentInChildren<ShopPurchasableOffer>();
					}
					((ShopPurchasableOffer)component.shopCategoryPurchasableItems[num]).SetParametersAndInitialize(anotherList[l], _categoryDataCache[CurrentShopCategoryInt].irlDateTime.date, _confirmationPopup, this, special: false, null, _refreshTravelCardsOffers);
					num++;
				}
			}
			_refreshTravelCardsOffers = false;
			for (int m = num; m < component.shopCategoryPurchasableItems.Length; m++)
			{
				component.shopCategoryPurchasableItems[m].EnablePurchasable(enable: false);
			}
			component.scrollview.enabled = component.shopCategoryPurchasableItems.Length > 5;
			component.container.GetComponent<UITable>().Reposition();
			aMPopupCat.Display(this);
			break;
		}
		case ShopCategory.Workshop:
		{
			WorkshopOffers list = ((Workshop)_categoryDataCache[CurrentShopCategoryInt]).list;
			aMPopupCat = GetCat(_currentShopCategory.ToString());
			if (!(aMPopupCat != null) || !(aMPopupCat.GetComponent<AMPopupShopCat>() != null))
			{
				CloseShopWithError();
				break;
			}
			component = aMPopupCat.GetComponent<AMPopupShopCat>();
			// num2 adds up the children of one additional container per child of the main
			// container. This tells whether the built widgets still match the bonus list.
			component.SetAdditionalContainers();
			int num2 = 0;
			for (int n = 0; n < component.container.childCount; n++)
			{
				num2 += component.GetAdditionalContainer(n).childCount;
			}
			// Rebuilds when the array is missing or when its length or the widget count differs
			// from the bonus list. Old widgets are destroyed first. Gifts go to additional
			// container 1 and purchasables to container 0. The array index equals the bonusList
			// index, which SortWorkshopCategoryItems relies on.
			if (component.shopCategoryPurchasableItems == null || component.shopCategoryPurchasableItems.Length != list.bonusList.Length || num2 != list.bonusList.Length)
			{
				component.shopCategoryPurchasableItems = new ShopPurchasable[list.bonusList.Length];
				for (int num3 = 0; num3 < component.container.childCount; num3++)
				{
					while (component.GetAdditionalContainer(num3).childCount > 0)
					{
						NGUITools.Destroy(component.GetAdditionalContainer(num3).GetChild(0));
					}
				}
				for (int num4 = 0; num4 < list.bonusList.Length; num4++)
				{
					if (num >= component.shopCategoryPurchasableItems.Length)
					{
						break;
					}
					if (list.bonusList[num4].isVipOnly || list.bonusList[num4].amount == 0)
					{
						component.shopCategoryPurchasableItems[num] = NGUITools.AddChild(component.GetAdditionalContainer(1), _workshopGiftPrefab).GetComponent<ShopPurchasable>();
						_workshopHasGift = true;
					}
					else
					{
						component.shopCategoryPurchasableItems[num] = NGUITools.AddChild(component.GetAdditionalContainer(0), _workshopPurchasablePrefab).GetComponent<ShopPurchasable>();
					}
					((ShopPurchasableWorkshopOffer)component.shopCategoryPurchasableItems[num]).SetParametersAndInitialize(list.bonusList[num4], _categoryDataCache[CurrentShopCategoryInt].irlDateTime.date, _confirmationPopupWithTexture, this, component.container.GetComponent<UITable>());
					num++;
				}
			}
			// The hub selection popup is refreshed on every display. The stored sort mode is then
			// reapplied, so a filter survives a reload.
			_workshopAircraftHubSelection.UpdatePopupTitleLabel(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/Workshop/AircraftHubSelectionTitle"));
			_workshopAircraftHubSelection.SetParameters(LoadingHandler.Hubs.hubList);
			SortWorkshopCategoryItems((int)_currentWorkshopCategorySortMode);
			aMPopupCat.Display(this);
			component.container.GetComponent<UITable>().Reposition();
			break;
		}
		case ShopCategory.CardsWallet:
		{
			// The feature can be switched off while the data is cached, so the flag is rechecked
			// before any cast.
			if (!LoadingHandler.Instance.loading1.cardHolderStatus.enabled)
			{
				_cardsWalletButtonObject.SetActive(value: false);
				_leftMenuGrid.Reposition();
				CloseShopWithError();
				return;
			}
			CardHolder[] cardHolderList = ((CardHolderList)_categoryDataCache[CurrentShopCategoryInt]).cardHolderList;
			CurrentBonus[] currentBonuses = ((CardHolderList)_categoryDataCache[CurrentShopCategoryInt]).currentBonuses;
			int currentPointsGift = ((CardHolderList)_categoryDataCache[CurrentShopCategoryInt]).currentPointsGift;
			// Counts bonuses per label, so repeated bonuses show as one entry with a count.
			Dictionary<string, int> dictionary = new Dictionary<string, int>(currentBonuses.Length);
			aMPopupCat = GetCat(_currentShopCategory.ToString());
			if (aMPopupCat != null)
			{
				component = aMPopupCat.GetComponent<AMPopupShopCat>();
				if (component != null)
				{
					// The item array is expected to exist already. Slot i gets cardHolderList[i],
					// so the list needs at least as many entries as there are slots.
					for (int num5 = 0; num5 < component.shopCategoryPurchasableItems.Length; num5++)
					{
						((ShopPurchasableCardPack)component.shopCategoryPurchasableItems[num5]).SetParametersAndInitialize(cardHolderList[num5], currentPointsGift, _categoryDataCache[CurrentShopCategoryInt].irlDateTime.date, this, _cardPackDetails);
					}
					// The container holds the active-bonus entries, and they are rebuilt from
					// scratch on every display.
					while (component.container.childCount > 0)
					{
						NGUITools.Destroy(component.container.GetChild(0).gameObject);
					}
					// Example: labels A, A, B give {A: 2, B: 1}, which becomes two entries, A with
					// count 2.
					for (int num6 = 0; num6 < currentBonuses.Length; num6++)
					{
						if (!dictionary.ContainsKey(currentBonuses[num6].label))
						{
							dictionary.Add(currentBonuses[num6].label, 1);
						}
						else
						{
							dictionary[currentBonuses[num6].label]++;
						}
					}
					if (dictionary.Count > 0)
					{
						// The break fires once num7 reaches 8, so at most eight bonus entries are
						// shown.
						int num7 = 0;
						foreach (KeyValuePair<string, int> bonusInDictionary in dictionary)
						{
							if (num7 > 7)
							{
								break;
							}
							// The first bonus with that label is used to represent all bonuses
							// sharing it.
							CurrentBonus currentBonus = currentBonuses.First((CurrentBonus x) => x.label.Equals(bonusInDictionary.Key));
							if (currentBonus != null)
							{
								NGUITools.AddChild(component.container, _cardWalletActiveBonusPrefab).GetComponent<CardWalletActiveBonus>().Initialize(currentBonus, bonusInDictionary.Value);
								num7++;
							}
						}
					}
					aMPopupCat.Display(this);
					component.container.GetComponent<UIGrid>().Reposition();
				}
				else
				{
					CloseShopWithError();
				}
			}
			else
			{
				CloseShopWithError();
			}
			break;
		}
		case ShopCategory.AmPlus:
			aMPopupCat = GetCat(_currentShopCategory.ToString());
			if (aMPopupCat != null && aMPopupCat.GetComponent<AMPopupShopCat>() != null)
			{
				component = aMPopupCat.GetComponent<AMPopupShopCat>();
				((ShopPurchasableAmPlus)component.shopCategoryPurchasableItems[0]).SetParametersAndInitialize((APIJSON.BUSINESS.Subscription)_categoryDataCache[CurrentShopCategoryInt], _confirmationPopup);
				aMPopupCat.Display(this);
			}
			else
			{
				CloseShopWithError();
			}
			break;
		default:
			CloseShopWithError();
			break;
		}
		_currentCategory = aMPopupCat;
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
	}

	/// <summary>
	/// Rebuilds the sorter entries in enum order, selects the first (All) and writes its text to
	/// the visible label.
	/// </summary>
	public override void SetParameters()
	{
		base.SetParameters();
		_cardsWalletButtonObject.SetActive(LoadingHandler.Instance.loading1.cardHolderStatus.enabled);
		_leftMenuGrid.Reposition();
		_workshopFooterSorter.Clear();
		_workshopFooterSorter.AddItem(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/Workshop/Sorting/All"));
		_workshopFooterSorter.AddItem(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/Workshop/Sorting/AircraftOnly"));
		_workshopFooterSorter.AddItem(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/Workshop/Sorting/BonusesOnly"));
		_workshopFooterSorter.AddItem(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupShop/Workshop/Sorting/ResourcesOnly"));
		_workshopFooterSorter.Set(_workshopFooterSorter.items[0], _action: false);
		_workshopFooterSorter.GetComponentInChildren<UILabel>().text = _workshopFooterSorter.items[0];
	}

	/// <summary>
	/// The special offer prepared during loading is shown after closing only when the shop was on
	/// Workshop or CardsWallet.
	/// </summary>
	public override void Close()
	{
		base.Close();
		if (_displaySpecialOffer && (_currentShopCategory == ShopCategory.Workshop || _currentShopCategory == ShopCategory.CardsWallet))
		{
			HomePopupManager.SpecialOffer().ShowSpecialOffer();
		}
	}

	/// <summary>
	/// The caches are created once and sized to the enum member counts. The hash must hold
	/// "catName". A missing key yields null, and ToString on it throws.
	/// </summary>
	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		if (_categoryDataCache == null)
		{
			_categoryDataCache = new Dictionary<int, BaseMessage>(Enum.GetNames(typeof(ShopCategory)).Length);
		}
		if (_currentBonusEffects == null)
		{
			_currentBonusEffects = new Dictionary<BonusEffectOrigin, CurrentBonus[]>(Enum.GetNames(typeof(BonusEffectOrigin)).Length);
		}
		SelectShopCategory(hash["catName"].ToString());
	}

	/// <summary>
	/// Clearing on exit makes the next opening refetch every category.
	/// </summary>
	protected override void SetExitSystem()
	{
		base.SetExitSystem();
		_categoryDataCache?.Clear();
		_currentBonusEffects?.Clear();
	}

	/// <summary>
	/// Lets other objects register their own retry callback before the bad-connection handling
	/// runs.
	/// </summary>
	public void HandleShopBadConnection(EventDelegate.Callback callback)
	{
		SetRetryAction(callback);
		HandleOnBadConnection();
	}

	/// <summary>
	/// The offer is handed over as the confirmation callback's argument after the popup opens.
	/// </summary>
	public void OpenWorkshopAircraftHubSelectionPopup(WorkshopBonus workshopAircraftOffer)
	{
		_workshopAircraftHubSelection.Open();
		_workshopAircraftHubSelection.SetConfirmationCallback(workshopAircraftOffer);
	}

	/// <summary>
	/// The argument indexes both the sorter entries and WorkshopCategorySortMode. Items are shown
	/// or hidden by effect type. flag becomes true when a visible item is a claimable gift:
	/// VIP-only while IsAMPlus, or free and not VIP-only, and also available. num counts visible
	/// items.
	/// </summary>
	public void SortWorkshopCategoryItems(int sortingMode)
	{
		_workshopFooterSorter.GetComponentInChildren<UILabel>().text = _workshopFooterSorter.items[sortingMode];
		_currentWorkshopCategorySortMode = (WorkshopCategorySortMode)sortingMode;
		WorkshopOffers list = ((Workshop)_categoryDataCache[CurrentShopCategoryInt]).list;
		AMPopupShopCat component = GetCat(_currentShopCategory.ToString()).GetComponent<AMPopupShopCat>();
		if (component != null)
		{
			bool flag = false;
			int num = 0;
			// All mode shows every item and counts each one, whatever its state.
			if (_currentWorkshopCategorySortMode == WorkshopCategorySortMode.All)
			{
				for (int i = 0; i < list.bonusList.Length; i++)
				{
					NGUITools.SetActive(component.shopCategoryPurchasableItems[i].gameObject, on: true);
					if ((list.bonusList[i].isVipOnly && API_AM_Info.IsAMPlus) || (list.bonusList[i].amount == 0 && !list.bonusList[i].isVipOnly))
					{
						if (list.bonusList[i].isAvailable)
						{
							flag = true;
						}
					}
					num++;
				}
			}
			else
			{
				for (int j = 0; j < list.bonusList.Length; j++)
				{
					// "aircraft" is one group, the five dollar, research and ticket bonus types
					// are another, and every other effect type counts as a resource.
					switch (list.bonusList[j].effectType)
					{
					case "aircraft":
						NGUITools.SetActive(component.shopCategoryPurchasableItems[j].gameObject, _currentWorkshopCategorySortMode == WorkshopCategorySortMode.AircraftOnly);
						if (((list.bonusList[j].isVipOnly && API_AM_Info.IsAMPlus) || (list.bonusList[j].amount == 0 && !list.bonusList[j].isVipOnly)) && list.bonusList[j].isAvailable && _currentWorkshopCategorySortMode == WorkshopCategorySortMode.AircraftOnly)
						{
							flag = true;
						}
						break;
					case "dollarBonus":
					case "dailyDollarBonus":
					case "researchDollarBonus":
					case "dailyResearchDollarBonus":
					case "ticketBonus":
						NGUITools.SetActive(component.shopCategoryPurchasableItems[j].gameObject, _currentWorkshopCategorySortMode == WorkshopCategorySortMode.BonusesOnly);
						if (((list.bonusList[j].isVipOnly && API_AM_Info.IsAMPlus) || (list.bonusList[j].amount == 0 && !list.bonusList[j].isVipOnly)) && list.bonusList[j].isAvailable && _currentWorkshopCategorySortMode == WorkshopCategorySortMode.BonusesOnly)
						{
							flag = true;
						}
						break;
					default:
						NGUITools.SetActive(component.shopCategoryPurchasableItems[j].gameObject, _currentWorkshopCategorySortMode == WorkshopCategorySortMode.ResourcesOnly);
						if (list.bonusList[j].isVipOnly && API_AM_Info.IsAMPlus || (list.bonusList[j].amount == 0 && !list.bonusList[j].isVipOnly))
						{
							if (list.bonusList[j].isAvailable && _currentWorkshopCategorySortMode == WorkshopCategorySortMode.ResourcesOnly)
							{
								flag = true;
							}
						}
						break;
					}
					// A visible item is one whose object is active after the SetActive above.
					if (component.shopCategoryPurchasableItems[j].gameObject.activeSelf)
					{
						num++;
					}
				}
			}
			// The gift indicator follows the scrollbar only when a visible gift exists and gifts
			// were built. The onChange list is cleared before adding so the callback is not
			// registered twice.
			if (flag)
			{
				if (_workshopHasGift)
				{
					_workshopGiftHereObject.SetActive(value: true);
					_workshopScrollBar.onChange.Clear();
					EventDelegate.Add(_workshopScrollBar.onChange, UpdateWorkshopGiftHereObject);
				}
			}
			else
			{
				_workshopGiftHereObject.SetActive(value: false);
				_workshopScrollBar.onChange.Clear();
			}
			// Each sub-grid is repositioned before the table, so the table lays out their final
			// sizes.
			for (int k = 0; k < component.container.childCount; k++)
			{
				component.container.GetChild(k).GetComponent<UIGrid>().Reposition();
			}
			component.container.GetComponent<UITable>().Reposition();
			UIScrollView componentInParent = component.container.GetComponentInParent<UIScrollView>();
			if (!(componentInParent != null))
			{
				return;
			}
			// Stops any spring motion and zeroes position and clip offset, so a new filter starts
			// at the top.
			SpringPanel component2 = componentInParent.GetComponent<SpringPanel>();
			if (component2 != null)
			{
				component2.target = Vector3.zero;
				component2.enabled = false;
			}
			componentInParent.transform.localPosition = Vector3.zero;
			componentInParent.GetComponent<UIPanel>().clipOffset = Vector2.zero;
			// With a gift, scrolling needs more than 4 visible items, otherwise more than 6. Five
			// visible items with a gift scroll, and five without one do not.
			componentInParent.enabled = ((!flag) ? (num > 6) : (num > 4));
			// Without a working scroll view the indicator could not follow the scrollbar, so it is
			// hidden.
			if (!componentInParent.isActiveAndEnabled)
			{
				_workshopGiftHereObject.SetActive(value: false);
			}
		}
		else
		{
			CloseShopWithError();
		}
	}

	private void UpdateWorkshopGiftHereObject()
	{
		// The indicator stays visible until the scrollbar passes 0.93, near the end of the list.
		_workshopGiftHereObject.SetActive(_workshopScrollBar.value < 0.93f);
	}

	/// <summary>
	/// The loader stops before closing, so no spinner is left over the error popup.
	/// </summary>
	private void CloseShopWithError()
	{
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		Close();
		ErrorPopup.DisplayStandardError();
	}

	/// <summary>
	/// Unsubscribing here keeps pending responses from reaching a cleaned-up popup.
	/// </summary>
	protected override void Clean()
	{
		RemoveListeners();
		base.Clean();
	}

	/// <summary>
	/// Drops key 3 (Workshop) and destroys the gift and purchase widgets. Selecting Workshop again
	/// then requests fresh data and rebuilds.
	/// </summary>
	public void ReloadWorkshopAfterSuccessfulBuy()
	{
		_categoryDataCache.Remove(3);
		AMPopupCat cat = GetCat(ShopCategory.Workshop.ToString());
		if (cat != null && cat.GetComponent<AMPopupShopCat>() != null)
		{
			AMPopupShopCat component = cat.GetComponent<AMPopupShopCat>();
			if (component != null && component.shopCategoryPurchasableItems != null)
			{
				for (int i = 0; i < component.shopCategoryPurchasableItems.Length; i++)
				{
					component.shopCategoryPurchasableItems[i] = null;
				}
				component.shopCategoryPurchasableItems = null;
				for (int j = 0; j < component.container.childCount; j++)
				{
					while (component.GetAdditionalContainer(j).childCount > 0)
					{
						NGUITools.Destroy(component.GetAdditionalContainer(j).GetChild(0));
					}
				}
			}
			SelectShopCategory(ShopCategory.Workshop.ToString());
		}
		else
		{
			CloseShopWithError();
		}
	}

	/// <summary>
	/// Keys 0 to 2 share one response, so all three are dropped together. Packs widgets are
	/// destroyed. AmCoins and TravelCards widgets are kept and flagged for refresh. Reselecting the
	/// current category requests all offers again when it is one of those three.
	/// </summary>
	public void ReloadOffersAfterSuccessfulBuy()
	{
		_categoryDataCache.Remove(0);
		_categoryDataCache.Remove(1);
		_categoryDataCache.Remove(2);
		AMPopupCat cat = GetCat(ShopCategory.Packs.ToString());
		if (cat != null && cat.GetComponent<AMPopupShopCat>() != null)
		{
			AMPopupShopCat component = cat.GetComponent<AMPopupShopCat>();
			if (component != null && component.shopCategoryPurchasableItems != null)
			{
				for (int i = 0; i < component.shopCategoryPurchasableItems.Length; i++)
				{
					if (component.shopCategoryPurchasableItems[i] != null)
					{
						UnityEngine.Object.Destroy(component.shopCategoryPurchasableItems[i].gameObject);
					}
					component.shopCategoryPurchasableItems[i] = null;
				}
				component.shopCategoryPurchasableItems = null;
			}
			_refreshTravelCardsOffers = true;
			_refreshAmCoinsOffers = true;
			SelectShopCategory(_currentShopCategory.ToString());
		}
		else
		{
			CloseShopWithError();
		}
	}

	/// <summary>
	/// Drops key 4 and marks each card pack widget for a full initialization before CardsWallet is
	/// selected again.
	/// </summary>
	public void ReloadCardsWalletAfterSuccessfulBuy()
	{
		_categoryDataCache.Remove(4);
		AMPopupCat cat = GetCat(ShopCategory.CardsWallet.ToString());
		if (cat != null && cat.GetComponent<AMPopupShopCat>() != null)
		{
			AMPopupShopCat component = cat.GetComponent<AMPopupShopCat>();
			if (component != null && component.shopCategoryPurchasableItems != null)
			{
				for (int i = 0; i < component.shopCategoryPurchasableItems.Length; i++)
				{
					if (component.shopCategoryPurchasableItems[i] != null)
					{
						((ShopPurchasableCardPack)component.shopCategoryPurchasableItems[i]).FullInitializationRequired();
					}
				}
			}
			SelectShopCategory(ShopCategory.CardsWallet.ToString());
		}
		else
		{
			CloseShopWithError();
		}
	}

	/// <summary>
	/// The workshop response is redirected by _bonusEffectsRequired to the bonus effects popup. No
	/// retry action is set here.
	/// </summary>
	public void OpenBonusEffectsPopup()
	{
		AddListeners();
		_bonusEffectsRequired = true;
		AM.API.Shop.RequestWorkshopOffers();
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
	}

	public void OpenAllCardsCollection()
	{
		PopupOpener.OpenShopCardsCollectionPopup();
	}

	/// <summary>
	/// Throws KeyNotFoundException until a bonus-effects workshop response has filled the
	/// dictionary.
	/// </summary>
	public static CurrentBonus[] GetBonusEffects(BonusEffectOrigin origin)
	{
		return _currentBonusEffects[origin];
	}

	/// <summary>
	/// Requires key 4 to be cached with at least four card holders. The fourth one's bonus list is
	/// copied once.
	/// </summary>
	private static List<APIJSON.SHOP.CARDHOLDER.CardHolderBonus> GetCardsCollection()
	{
		if (_currentCardsCollection == null)
		{
			_currentCardsCollection = new List<APIJSON.SHOP.CARDHOLDER.CardHolderBonus>();
			_currentCardsCollection.AddRange(((CardHolderList)_categoryDataCache[4]).cardHolderList[3].bonusList);
		}
		return _currentCardsCollection;
	}

	/// <summary>
	/// Each request starts the full-screen loader. Error paths or DisplayCurrentCategory stop it.
	/// </summary>
	private static void RequestAllOffers()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		AM.API.Shop.RequestShopOffers("all");
	}

	private static void RequestCardWallets()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		AM.API.Shop.SendCardHolderRequest();
	}

	private static void RequestWorkshopOffers()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		AM.API.Shop.RequestWorkshopOffers();
	}

	private static void RequestAmPlusOffers()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		AM.API.Business.RequestOffers();
	}

	/// <summary>
	/// Status 0 is treated as failure: stop, close and show the server error. The response is
	/// cached under the current key and the other two offer keys. Dictionary.Add would throw on a
	/// key already present, which is why all three keys are removed together on reload.
	/// </summary>
	private void HandleOffersRequestFinished(AMCTC offers)
	{
		if (offers.status == 0)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			Close();
			ErrorPopup.DisplayErrorFromServer(offers);
			return;
		}
		if (!_categoryDataCache.ContainsKey(CurrentShopCategoryInt))
		{
			_categoryDataCache.Add(CurrentShopCategoryInt, offers);
			if (_currentShopCategory == ShopCategory.Packs)
			{
				_categoryDataCache.Add(1, offers);
				_categoryDataCache.Add(2, offers);
			}
			else if (_currentShopCategory == ShopCategory.AmCoins)
			{
				_categoryDataCache.Add(0, offers);
				_categoryDataCache.Add(2, offers);
			}
			else
			{
				_categoryDataCache.Add(0, offers);
				_categoryDataCache.Add(1, offers);
			}
		}
		// Chained from Workshop or CardsWallet, whose own key is already cached, so only the
		// missing offer keys are added here. Example: Workshop caches key 3, requests offers, and
		// this block adds keys 0 to 2 and then displays Workshop.
		if (_specialOffersRequired)
		{
			if (!_categoryDataCache.ContainsKey(0))
			{
				_categoryDataCache.Add(0, offers);
			}
			if (!_categoryDataCache.ContainsKey(1))
			{
				_categoryDataCache.Add(1, offers);
			}
			if (!_categoryDataCache.ContainsKey(2))
			{
				_categoryDataCache.Add(2, offers);
			}
			Offer newSpecialOffer = offers.newSpecialOffer;
			if (AMTools.IsNotNullEmpty(newSpecialOffer.name) && SpecialOffer.CanShowSpecialOffer())
			{
				_displaySpecialOffer = true;
				// The date comes from the current category's entry, which is the workshop or card
				// data when this request was chained.
				HomePopupManager.SpecialOffer().InitOfferParameters(newSpecialOffer, _categoryDataCache[CurrentShopCategoryInt].irlDateTime.date);
			}
			_specialOffersRequired = false;
		}
		DisplayCurrentCategory();
	}

	/// <summary>
	/// On success, ended agenda objectives are requested in every branch.
	/// </summary>
	private void HandleWorkshopRequestFinished(Workshop offers)
	{
		if (offers.status == 0)
		{
			Close();
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			ErrorPopup.DisplayErrorFromServer(offers);
			return;
		}
		if (!_categoryDataCache.ContainsKey(CurrentShopCategoryInt))
		{
			_categoryDataCache.Add(CurrentShopCategoryInt, offers);
		}
		if (_specialOffersRequired)
		{
			RequestAllOffers();
		}
		else if (_bonusEffectsRequired)
		{
			RemoveListeners();
			_bonusEffectsRequired = false;
			_currentBonusEffects.Clear();
			// Clearing first keeps repeated bonus-effect openings from throwing on duplicate keys.
			_currentBonusEffects.Add(BonusEffectOrigin.CardsWalletOrigin, offers.list.currentCardHolderBonuses);
			_currentBonusEffects.Add(BonusEffectOrigin.WorkshopOrigin, offers.list.currentBonuses.ToArray());
			Hashtable hashtable = new Hashtable();
			hashtable.Add("currentShopCategory", _currentShopCategory.ToString());
			hashtable.Add("inGameDateTime", offers.GetInGameDateTime());
			PopupOpener.HashOpenShopBonusEffectsPopup(hashtable);
		}
		else
		{
			DisplayCurrentCategory();
		}
		AM.API.Agenda.RequestAgendaEndedObjectives();
	}

	/// <summary>
	/// The cards collection is handed over only when the response is first cached.
	/// GetCardsCollection keeps its first list afterwards.
	/// </summary>
	private void HandleCardsWalletRequestFinished(CardHolderList offers)
	{
		if (offers.status == 0)
		{
			Close();
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			ErrorPopup.DisplayErrorFromServer(offers);
			return;
		}
		if (!_categoryDataCache.ContainsKey(CurrentShopCategoryInt))
		{
			_categoryDataCache.Add(CurrentShopCategoryInt, offers);
			ShopCardsCollectionPopup.SetCardsLists(GetCardsCollection());
		}
		if (_specialOffersRequired)
		{
			RequestAllOffers();
		}
		else
		{
			DisplayCurrentCategory();
		}
	}

	/// <summary>
	/// Follows the same status check and caching as the other handlers.
	/// </summary>
	private void HandleAmPlusRequestFinished(APIJSON.BUSINESS.Subscription subscription)
	{
		if (subscription.status == 0)
		{
			Close();
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			ErrorPopup.DisplayErrorFromServer(subscription);
			return;
		}
		if (!_categoryDataCache.ContainsKey(CurrentShopCategoryInt))
		{
			_categoryDataCache.Add(CurrentShopCategoryInt, subscription);
		}
		DisplayCurrentCategory();
	}

	/// <summary>
	/// Paired with RemoveListeners, which DisplayCurrentCategory, the bonus-effects branch and
	/// Clean call.
	/// </summary>
	private void AddListeners()
	{
		AM.API.Shop.OnShopOffersRequestFinished += HandleOffersRequestFinished;
		AM.API.Shop.OnWorkshopOffersRequestFinished += HandleWorkshopRequestFinished;
		AM.API.Shop.OnCardHolderRequestFinished += HandleCardsWalletRequestFinished;
		AM.API.Business.OnOffersRequested += HandleAmPlusRequestFinished;
	}

	private void RemoveListeners()
	{
		AM.API.Shop.OnShopOffersRequestFinished -= HandleOffersRequestFinished;
		AM.API.Shop.OnWorkshopOffersRequestFinished -= HandleWorkshopRequestFinished;
		AM.API.Shop.OnCardHolderRequestFinished -= HandleCardsWalletRequestFinished;
		AM.API.Business.OnOffersRequested -= HandleAmPlusRequestFinished;
	}
}
