/*
 * Builds a popup that lists bonus effects from two origins, cards wallet and workshop, in one
 * scrollable grid. Each bonus gets its own item made from a prefab. The footer's category switch
 * then filters the list by showing or hiding whole groups. Filtering needs the item lists that
 * InitWithParams fills, so InitWithParams must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using APIJSON;
using APIJSON.SHOP;
using I2.Loc;

public class ShopBonusEffectsPopup : AMPopupStandard
{
	[Header("Bonus Effect Item Prefab")]
	[SerializeField] private GameObject _bonusEffectPrefab;

	[SerializeField] private UIGrid _uiGrid;
	[SerializeField] private UIScrollView _scrollView;

	private CurrentBonus[] _currentWorkshopBonuses;
	private CurrentBonus[] _currentCardsWalletBonuses;

	private List<GameObject> _cardsWalletObjects;
	private List<GameObject> _workshopObjects;

	private BonusEffectType _currentBonusType;

	/// <summary>
	/// DisplaySortedBonuses casts its int argument to this enum, so 0, 1 and 2 select all, workshop
	/// only and cards wallet only.
	/// </summary>
	private enum BonusEffectType
	{
		All = 0,
		WorkshopOnly = 1,
		CardsWalletOnly = 2
	}
	
	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);

		_currentCardsWalletBonuses = ShopPopup.GetBonusEffects(ShopPopup.BonusEffectOrigin.CardsWalletOrigin);
		_currentWorkshopBonuses = ShopPopup.GetBonusEffects(ShopPopup.BonusEffectOrigin.WorkshopOrigin);

		_cardsWalletObjects = new List<GameObject>();
		_workshopObjects = new List<GameObject>();
		for (var i = 0; i < _currentCardsWalletBonuses.Length; i++)
		{
			_cardsWalletObjects.Add(NGUITools.AddChild(_uiGrid.transform, _bonusEffectPrefab));
			// The hash must hold a DateTime under "inGameDateTime", or the unboxing cast throws.
			// Index i matches the item just added because the list starts empty.
			_cardsWalletObjects[i].GetComponent<BonusEffect>().InitializeParameters(_currentCardsWalletBonuses[i], (System.DateTime) hash["inGameDateTime"], _uiGrid);
		}
		for (var i = 0; i < _currentWorkshopBonuses.Length; i++)
		{
			_workshopObjects.Add(NGUITools.AddChild(_uiGrid.transform, _bonusEffectPrefab));
			_workshopObjects[i].GetComponent<BonusEffect>().InitializeParameters(_currentWorkshopBonuses[i], (System.DateTime) hash["inGameDateTime"], _uiGrid);
		}

		_currentBonusType = BonusEffectType.All;
		DisplaySortedBonuses((int) _currentBonusType);
	}

	public void DisplaySortedBonuses(int selectedBonusEffectType)
	{
		_currentBonusType = (BonusEffectType) selectedBonusEffectType;
		// For example, value 2 (CardsWalletOnly) shows the wallet items and hides the workshop
		// items, and value 0 shows both.
		for(var i = 0; i < _cardsWalletObjects.Count; i++)
		{
			NGUITools.SetActive(_cardsWalletObjects[i], (int) _currentBonusType == (int) BonusEffectType.All || _currentBonusType == BonusEffectType.CardsWalletOnly);
		}
		for(var i = 0; i < _workshopObjects.Count; i++)
		{
			NGUITools.SetActive(_workshopObjects[i], (int) _currentBonusType == (int) BonusEffectType.All || _currentBonusType == BonusEffectType.WorkshopOnly);
		}
		// The header title is set again on every filter change.
		HeaderMenuInfo.HeaderTitleTranslationKey = "Popup/PopupShop/BonusEffectsPopup/Title";
		HeaderMenuInfo.ApplyHeader();
		// The grid lays out its items again after the visibility changes, and the scroll view goes
		// back to its start.
		_uiGrid.Reposition();
		_scrollView.ResetPosition();
	}

	protected override void SetFooter()
	{
		footerStyle = "shop_bonus_effects";
		base.SetFooter();
		
		//Events subscription to switch between workshop and cards wallet
		FooterSwitchCatStaffSalaryBonusButton.OnCategorySwitched += DisplaySortedBonuses;
	}
	/// <summary>
	/// This removes the handler added in SetFooter. The event is static, so without this it would
	/// keep calling this popup after cleanup.
	/// </summary>
	protected override void Clean()
	{
		//Events unsubscription to switch between workshop and cards wallet
		FooterSwitchCatStaffSalaryBonusButton.OnCategorySwitched -= DisplaySortedBonuses;
		base.Clean();
	}
}
