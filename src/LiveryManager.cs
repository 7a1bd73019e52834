/*
 * Abstract popup that shows an aircraft grid and a paged, progressively filled skins grid, fed by
 * AM.API.SkinsShop requests. Each request subscribes its handler just before it is sent, and the
 * handler unsubscribes itself. The aircraft response fills the filter handler's savedContent,
 * whose OnFilterChanged event rebuilds the aircraft grid and selects "all models", which requests
 * the skins. Skins are added in batches of 16 by a coroutine, and OnSkinScroll loads further
 * batches or changes page. Purchase and market submission keep the chosen skin in purchasedSkin
 * for retries and the reward popup. Subclasses supply skinOwner through SetSkinOwner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.BFA_MODEL;
using APIJSON.SKINSSHOP;
// using Gameplay; (no such namespace in this version)
using Helper;
using I2.Loc;
using UnityEngine;

public abstract class LiveryManager : AMPopupStandard
{
	[SerializeField] private BuyLiveryPopupFactory _buyLiveryPopupFactory;

	/// <summary>
	/// -1 stands for the "all models" entry: InitModel gives it id -1, and SelectAircraft(-1) runs
	/// after every rebuild.
	/// </summary>
	[NonSerialized] int aircraftId = -1;
	/// <summary>
	/// When true, the aircraft response also fills ownedAircraftIds, which is sent with each skins
	/// request.
	/// </summary>
	[NonSerialized] bool ownedAircraftOnly = true;
	[SerializeField] private GameObject _ownedAircraftCheck;

	[UnityEngine.Header("Aircraft")]
	[SerializeField] private GridWithScrollView _aircraftGrid;
	[SerializeField] private GameObject _aircraftPrefab;
	[SerializeField] private GameObject _allModelsItem;
	[SerializeField] private GameObject _selectedContour;

	[NonSerialized] string filterAircrafts = "name";
	/// <summary>
	/// API type code taken from the category filter in RefreshTypeAircraft; it is sent with both
	/// aircraft and skins requests.
	/// </summary>
	[NonSerialized] string typeAircrafts = "all";
	[NonSerialized] AircraftsResultsFilterHandler aircraftsResultsFilterHandler = new AircraftsResultsFilterHandler();

	/// <summary>
	/// Filled in step by InitModel, so an index refers to the same model in this list and in
	/// _aircraftList.
	/// </summary>
	List<Selector> _aircraftSelectors = new List<Selector>();
	List<LiveryModel> _aircraftList = new List<LiveryModel>();

	[UnityEngine.Header("Skins")]
	[SerializeField] protected GridWithScrollView _skinsGrid;

	[SerializeField] private GameObject _skinsPrefab;

	protected string skinOwner;
	/// <summary>
	/// "new" or "sales", set by OnFilterTypeChanged.
	/// </summary>
	[NonSerialized] string filterSkins = "new";
	int sortingValueSkins;
	/// <summary>
	/// 1-based page of skins; SelectAircraft resets it to 1 and OnSkinScroll keeps it between 1 and
	/// pageCount.
	/// </summary>
	protected int page;
	int pageCount;
	int[] ownedAircraftIds;
	bool onlyFree;
	string search;
	/// <summary>
	/// Number of skins in the current response; CreateSkins stops at this index.
	/// </summary>
	protected int _pageSkinCount;
	SkinsResult _skinsResult;
	/// <summary>
	/// Counts every index CreateSkins has passed, skipped skins included, so it reaches
	/// _pageSkinCount once the whole page is done.
	/// </summary>
	protected int _currentSkinCount;
	/// <summary>
	/// Index of the 16-skin batch that CreateSkins builds next.
	/// </summary>
	protected int _progressiveLoadsCount;
	List<LiverySkin> _skins = new List<LiverySkin>();
	protected int freeLiveries;
	/// <summary>
	/// Set while a CreateSkins coroutine runs, so OnSkinScroll can't start a second one.
	/// </summary>
	bool isCreatingSkins;

	Skin purchasedSkin;
	/// <summary>
	/// A page is only advanced on the second scroll-end event in a row, so one touch of the end
	/// doesn't skip a page.
	/// </summary>
	bool hasTriedBumping;

	protected abstract void SetSkinOwner();

	public override void SetParameters()
	{
		base.SetParameters();
		InitFilterCallbacks();
		// After each grid reposition every skin cell has its loading state ended.
		_skinsGrid.G_Grid.onReposition += ShowItemsAfterLoading;
		_skinsGrid.SetSortingMode(UIGrid.Sorting.Custom);
		_skinsGrid.SetCustomSorting(SortModelsRule);
		SetSkinOwner();
		// SetSkinOwner must run before the first skins request, which only follows the aircraft
		// response.
		RequestAircraft();
	}

	public override void StartAfterReset()
	{
		base.StartAfterReset();
		InitFilterCallbacks();
	}

	protected virtual void InitFilterCallbacks()
	{
		aircraftsResultsFilterHandler.OnFilterChanged += OnAircraftsListChanged;
		FooterSelectFilterTypeButton.OnFilterTypeChanged += OnFilterTypeChanged;
	}

	void ShowItemsAfterLoading()
	{
		foreach (LiverySkin skin in _skins)
			skin.EndLoading();
	}

	protected override void Clean()
	{
		base.Clean();
		aircraftsResultsFilterHandler.OnFilterChanged -= OnAircraftsListChanged;
		FooterSelectFilterTypeButton.OnFilterTypeChanged -= OnFilterTypeChanged;
		AM.API.SkinsShop.OnAircraftsRequestFinished -= OnAircraftsRequestFinished;
		AM.API.SkinsShop.OnSkinsRequestFinished -= OnSkinsRequestFinished;
	}

	private void OnDestroy()
	{
		aircraftsResultsFilterHandler.RemoveListeners();
	}

	void OnFilterTypeChanged(int filterType)
	{
		// 0 = new, 1 = sales, 2 = only free; case 2 keeps the previous filterSkins. Any other
		// value changes nothing but still refreshes.
		switch (filterType)
		{
			//new
			case 0:
				onlyFree = false;
				filterSkins = "new";
				break;
			//sales
			case 1:
				onlyFree = false;
				filterSkins = "sales";
				break;
			//onlyfree
			case 2:
				onlyFree = true;
				break;
		}

		RefreshSkins();
	}

	public void ChangeOwnedAircraftOnly()
	{
		// Toggling reloads the aircraft list and, through it, the skins.
		ownedAircraftOnly = !ownedAircraftOnly;
		_ownedAircraftCheck.SetActive(ownedAircraftOnly);

		RequestAircraft();
	}

	void RequestAircraft()
	{
		// The handler removes itself, and the retry action only resends the request, so a retry
		// doesn't subscribe again.
		AM.API.SkinsShop.OnAircraftsRequestFinished += OnAircraftsRequestFinished;
		StartRequestAircraft();
		SetRetryAction(StartRequestAircraft);
	}

	void StartRequestAircraft()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		AM.API.SkinsShop.RequestAircrafts(ownedAircraftOnly, filterAircrafts, typeAircrafts);
	}

	void OnAircraftsRequestFinished(AircraftsResult aircraftsResult)
	{
		_selectedContour.SetActive(false);
		AM.API.SkinsShop.OnAircraftsRequestFinished -= OnAircraftsRequestFinished;
		// A status of 0 or an empty list shows an error that closes this popup when dismissed. The
		// success path leaves the full-screen loader running.
		if (aircraftsResult.status == 0)
		{
			ErrorPopup.DisplayErrorFromServer(aircraftsResult);
			ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			return;
		}
		if (aircraftsResult.aircrafts.Length == 0)
		{
			ErrorPopup.DisplayErrorWithContent(LocalizationManager.GetTermTranslation("Popup/PopupLiveryMarket/NoPlanes"));
			ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			return;
		}
		aircraftsResultsFilterHandler.savedContent = new List<SortableAircraft>();
		// ownedAircraftIds is null when ownership filtering is off, and the array is passed to
		// RequestSkins as it is.
		ownedAircraftIds = ownedAircraftOnly ? new int[aircraftsResult.aircrafts.Length] : null;
		for (int i = 0; i < aircraftsResult.aircrafts.Length; i++)
		{
			if (ownedAircraftIds != null)
			{
				ownedAircraftIds[i] = aircraftsResult.aircrafts[i].id;
			}
			aircraftsResultsFilterHandler.savedContent.Add(new SortableAircraft(aircraftsResult.aircrafts[i]));
		}
		aircraftsResultsFilterHandler.ApplyFilter();
	}

	void RefreshTypeAircraft()
	{
		// A category with no case here keeps the previous typeAircrafts.
		switch (aircraftsResultsFilterHandler.categoryFilter)
		{
			case (int) AircraftsResultsFilterHandler.CategoryFilter.All:
				typeAircrafts = "all";
				break;
			case (int) AircraftsResultsFilterHandler.CategoryFilter.SmallSingleEngine:
				typeAircrafts = "cc";
				break;
			case (int) AircraftsResultsFilterHandler.CategoryFilter.LargeSingleEngine:
				typeAircrafts = "mc";
				break;
			case (int) AircraftsResultsFilterHandler.CategoryFilter.TwinEngine:
				typeAircrafts = "lc";
				break;
			case (int) AircraftsResultsFilterHandler.CategoryFilter.Cargo:
				typeAircrafts = "cargo";
				break;
		}
	}

	void OnAircraftsListChanged(SortableAircraft[] content)
	{
		RefreshTypeAircraft();
		_aircraftGrid.Clear();
		_aircraftList.Clear();
		_aircraftSelectors.Clear();
		// The "all models" item is named "0" (index -1 + 1) and aircraft are named "1", "2" and so
		// on. With three aircraft the names are 0, 1, 2, 3, so the numeric sort keeps the "all
		// models" item first and the rest in filter order.
		InitModel(_allModelsItem, null, -1);
		for (int i = 0; i < content.Length; i++)
			InitModel(_aircraftPrefab, content[i].aircraft, i);
		_aircraftGrid.SetSortingMode(UIGrid.Sorting.Custom);
		_aircraftGrid.SetCustomSorting(SortModelsRule);
		_aircraftGrid.ResetPosition();
		_aircraftGrid.Sort();
		// Each model's selector receives every other model's selector.
		for (int i = 0; i < _aircraftList.Count; i++)
			_aircraftList[i].SetSelectors(_aircraftSelectors.FindAll(x => x != _aircraftList[i].Selector));
		// Resets the selection to all models, which sets page 1 and requests skins.
		SelectAircraft(-1);
	}

	LiveryModel InitModel(GameObject prefab, Aircraft aircraft, int i)
	{
		var model = _aircraftGrid.AddGameObject<LiveryModel>(prefab);
		// The id is captured in the click callback, so a click selects that aircraft, or -1 for
		// the "all models" item.
		int id = aircraft == null ? -1 : aircraft.id;
		model.Key.Init(aircraft, () => SelectAircraft(id));
		model.Value.name = (i + 1).ToString();
		_aircraftSelectors.Add(model.Key.Selector);
		_aircraftList.Add(model.Key);
		// Re-highlights the aircraft that was selected before the rebuild.
		if (aircraftId == id)
		{
			model.Key.Selector.Select();
		}
		return model.Key;
	}

	protected int SortModelsRule(Transform x, Transform y)
	{
		// Compares names as integers and never returns 0, so equal names sort as -1.
		return int.Parse(x.name) > int.Parse(y.name) ? 1 : -1;
	}
	void SelectAircraft(int id)
	{
		_selectedContour.SetActive(true);
		aircraftId = id;
		page = 1;
		RefreshSkins();
	}

	protected void RefreshSkins()
	{
		SetRetryAction(StartRequestSkins);
		// Removing before adding keeps at most one subscription when refreshes come faster than
		// responses.
		AM.API.SkinsShop.OnSkinsRequestFinished -= OnSkinsRequestFinished;
		AM.API.SkinsShop.OnSkinsRequestFinished += OnSkinsRequestFinished;
		StartRequestSkins();
	}

	void StartRequestSkins()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		AM.API.SkinsShop.RequestSkins(page, aircraftId, ownedAircraftIds, skinOwner, typeAircrafts, onlyFree, search, filterSkins);
	}

	/// <summary>
	/// Adds batch k, the indices from 16k up to min(_pageSkinCount, 16(k+1)) - 1. With 40 skins,
	/// batch 0 covers 0–15, batch 1 covers 16–31 and batch 2 covers 32–39. Skins whose aircraft
	/// isn't in content are counted but not created, and the coroutine waits one frame after each
	/// skin it adds.
	/// </summary>
	protected virtual IEnumerator CreateSkins(SkinsResult skinsResult, GridWithScrollView grid, GameObject skinsPrefab, List<SortableAircraft> content, List<LiverySkin> skins)
	{
		isCreatingSkins = true;
		for (int i = _progressiveLoadsCount * 16; i < _pageSkinCount && i < 16 * (_progressiveLoadsCount + 1); i++)
		{
			_currentSkinCount++;
			if (content.Exists(x => x.aircraft.id == skinsResult.skins[i].aircraftListId))
			{
				InitSkin(skinsPrefab, grid, skinsResult.skins[i], i, freeLiveries, skins);
				yield return null;
			}
		}
		_skinsGrid.Sort();
		_skinsGrid.RefreshScrollBar();
		isCreatingSkins = false;
	}

	void OnSkinsRequestFinished(SkinsResult skinsResult)
	{
		// The grid is cleared before the status check, so an error leaves it empty.
		_skins.Clear();
		_skinsGrid.Clear();
		AM.API.SkinsShop.OnSkinsRequestFinished -= OnSkinsRequestFinished;
		if (skinsResult.status == 0)
		{
			ErrorPopup.DisplayErrorFromServer(skinsResult);
			ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			return;
		}
		pageCount = skinsResult.paging.pageCount;
		_pageSkinCount = skinsResult.skins.Length;
		_skinsResult = skinsResult;
		_currentSkinCount = 0;
		_progressiveLoadsCount = 0;
		// Only the first batch starts here; the position reset and the end of the loader happen at
		// once, not after the coroutine.
		StartCoroutine(CreateSkins(_skinsResult, _skinsGrid, _skinsPrefab, aircraftsResultsFilterHandler.savedContent, _skins));
		_skinsGrid.ResetPosition();
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
	}

	protected void RequestPurchase(Skin skin)
	{
		// The confirmation closes before the request, and the skin is kept for retries and for the
		// reward text.
		BuyLiveryConfirmation().Close();
		purchasedSkin = skin;

		SetRetryAction(RequestBuySkin);
		RequestBuySkin();
	}

	void RequestBuySkin()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		// Subscribed on every send, retries included, and removed again by the handler.
		AM.API.SkinsShop.OnBuySkinRequestFinished += OnBuySkinRequestFinished;
		AM.API.SkinsShop.RequestBuySkin(purchasedSkin.id, false);
	}

	protected void RequestSendToMarket(Skin skin)
	{
		BuyLiveryConfirmation().Close();
		purchasedSkin = skin;

		SetRetryAction(RequestSubmitSkin);
		RequestSubmitSkin();
	}


	void RequestSubmitSkin()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		AM.API.SkinsShop.OnMarketSubmitRequestFinished += OnMarketSubmitRequestFinished;
		AM.API.SkinsShop.RequestMarketSubmit(purchasedSkin.id);
	}

	/// <summary>
	/// On success the skins list is refreshed, the submitted skin is added to LoadingHandler's
	/// skins, resources are updated, and a reward is shown with the submitted skin's picture.
	/// </summary>
	void OnMarketSubmitRequestFinished(SkinMarketResult message)
	{
		AM.API.SkinsShop.OnMarketSubmitRequestFinished -= OnMarketSubmitRequestFinished;
		if (message.status == 0)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			ErrorPopup.DisplayErrorFromServer(message);
			return;
		}
		RefreshSkins();
		LoadingHandler.Skins.AddSkin(message.submitedSkin.id, message.submitedSkin.skinPicture);

		ResourcesUpdater.UpdateResources();

		RewardPopupManager.ShowLiveryReward(purchasedSkin.picture.GetDefaultResolution(),
			I2.Loc.LocalizationManager.GetTermTranslation("Popup/SendToMarketConfirmation/Title"),
			I2.Loc.LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/SendToMarket/Description"));
	}

	/// <summary>
	/// On success the bought skin is registered and the list refreshed. The reward text has #NAME
	/// and #MODEL replaced, and its action opens the apply screen for that skin.
	/// </summary>
	void OnBuySkinRequestFinished(APIJSON.BFA_SKINS.SkinBuyResult message)
	{
		AM.API.SkinsShop.OnBuySkinRequestFinished -= OnBuySkinRequestFinished;
		if (message.status == 0)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			ErrorPopup.DisplayErrorFromServer(message);
			return;
		}
		LoadingHandler.Skins.AddSkin(message.skin.id, message.skin.picturePath.GetDefaultResolution());
		RefreshSkins();

		ResourcesUpdater.UpdateResources();

		RewardPopupManager.ShowLiveryReward(purchasedSkin.picture.GetDefaultResolution(), "",
			LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/LiveryBuy/Description")
				.Replace("#NAME", purchasedSkin.name)
				.Replace("#MODEL", LoadingHandler.Models.modelList.FirstOrDefault(x => x.id == purchasedSkin.aircraftListId).name),
			() => GoToApplyLivery(purchasedSkin));
	}

	protected void GoToApplyLivery(APIJSON.SKINSSHOP.Skin skin)
	{
		// The apply-liveries popup gets the skin under the key "skin".
		Hashtable table = new Hashtable();
		table.Add("skin", skin);

		PopupOpener.HashOpenApplyLiveries(table);
	}

	protected virtual void InitSkin(GameObject skinsPrefab, GridWithScrollView grid, Skin skin, int i, int freeLiveries, List<LiverySkin> skins)
	{
		var liverySkin = grid.AddGameObject<LiverySkin>(skinsPrefab);
		// The purchase callback opens the confirmation with sendToMarket set from the skin's
		// canBeSubmittedToMarket.
		liverySkin.Key.Init(skin, freeLiveries, () => OpenBuyConfirmation(skin, skin.canBeSubmittedToMarket), () => GoToApplyLivery(skin));
		// The index becomes the object name, which SortModelsRule parses for the custom grid sort.
		liverySkin.Value.name = i.ToString();
		skins.Add(liverySkin.Key);
	}

	protected BuyLiveryConfirmation BuyLiveryConfirmation()
	{
		return _buyLiveryPopupFactory.PopupInstance();
	}

	protected virtual void OpenBuyConfirmation(Skin skin, bool sendToMarket = false)
	{
		BuyLiveryConfirmation buyLiveryPopup = BuyLiveryConfirmation();
		buyLiveryPopup.Open("Popup/BuyLiveryConfirmation/Title");
		// Confirming calls RequestPurchase with this skin.
		buyLiveryPopup.InitBuy(skin, sendToMarket, () => RequestPurchase(skin));
	}

	public void OnSkinScroll()
	{
		// Ignored while the loader runs or while a batch is being built.
		if (FullScreenLoader.BasicLoader.IsLoading || isCreatingSkins)
			return;
		float scrollValue = _skinsGrid.G_ScrollView.horizontalScrollBar.value;
		// At the left end (value 0) the previous page is loaded; on page 1 nothing happens.
		if (scrollValue == 0 && page > 1)
		{
			page--;
			RefreshSkins();
		}
		// When the whole page has been built, the right end (value 1) advances the page on its
		// second hit if more pages exist. Before that, scrolling past 0.8 builds the next batch.
		if (_currentSkinCount == _pageSkinCount)
		{
			if (scrollValue == 1 && page < pageCount)
			{
				if (hasTriedBumping)
				{
					hasTriedBumping = false;
					page++;
					RefreshSkins();
				}
				else
					hasTriedBumping = true;
			}
		}
		else if (scrollValue > 0.8f)
		{
			_progressiveLoadsCount++;
			StartCoroutine(CreateSkins(_skinsResult, _skinsGrid, _skinsPrefab, aircraftsResultsFilterHandler.savedContent, _skins));
		}
	}
}
