/*
 * Drives an NGUI popup that lists aircraft on one side and liveries for the selected aircraft on
 * the other, and lets the player buy, apply, delete or send a livery to the market. Opening first
 * requests the aircraft list, and its response then starts the first skins request, so the two
 * requests always run in that order. Each server call follows the same pattern: subscribe a
 * one-shot handler, set _loading, show a loading indicator, send the request, then undo all three
 * in the handler. The _loading flag works as a lock, and most user actions do nothing while it is
 * set. Results are drawn into the grids in chunks of 16, with more chunks added as the player
 * drags the scroll bar past 80%.
 */
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;

[Obsolete]
public class SkinsShopUpdater : AMPopupStandard
{
	[Header("Skins Shop Updater")]
	public GameObject aircraftPrefab;

	public GameObject allAircraftPrefab;

	public GameObject skinPrefab;

	public UIGrid aircraftsGrid;

	public UIGrid skinsGrid;

	public UILabel noAircraftsLabel;

	public UILabel noSkinsLabel;

	public UILabel moreSkinsSoon;

	public UISprite possessedAircraftsTick;

	public GameObject menuHamburgerButtonsParent;

	public UIEventTrigger aircraftPossessedButton;

	public SkinsShopConfirmPanel confirmPanel;

	public SkinsShopConfirmMarketPanel confirmMarketPanel;

	public SkinsShopChoseSkinForPlane skinsShopChoseSkinForPlane;

	public SkinsShopAlreadyOwned PopupSkinAlreadyOwned;

	/// <summary>
	/// Selected aircraft id; -1 selects the "all aircraft" entry that LoadNextAircrafts adds first,
	/// so skins are requested without an aircraft filter.
	/// </summary>
	private int aircraftId = -1;

	/// <summary>
	/// When true, the aircraft request is limited by the possessed-aircraft tick and the returned
	/// ids are collected into ownedAircraftIds for the skins request.
	/// </summary>
	private bool playerOnly = true;

	private string filterAircrafts = "name";

	private string typeAircrafts = "all";

	private string filterSkins = "new";

	/// <summary>
	/// Owner mode sent with each skins request; "painter" switches the header, title and buttons to
	/// the painter layout, and any other value uses the market layout.
	/// </summary>
	private string skinOwner = "marketAndZendara";

	/// <summary>
	/// Holds the full aircraft response in savedContent; its ApplyFilter output is what the grid
	/// draws, and savedContent is also used to look up each skin's aircraft.
	/// </summary>
	private AircraftsResultsFilterHandler aircraftsResultsFilterHandler = new AircraftsResultsFilterHandler();

	private SkinsFilterHandler skinsFilterHandler = new SkinsFilterHandler();

	private bool showCommunityLiveries = true;

	private bool showZendaraLiveries = true;

	/// <summary>
	/// Server page of skins currently shown, starting at 1; lastPage comes from the paging block of
	/// each skins response.
	/// </summary>
	private int page = 1;

	private int lastPage = 1;

	private string search = "";

	/// <summary>
	/// Spawned aircraft tiles, kept so ClearGrid can destroy them before a reload.
	/// </summary>
	private System.Collections.Generic.List<GameObject> aircrafts;

	/// <summary>
	/// Spawned skin tiles plus any load-next-page button, destroyed together by ClearGrid.
	/// </summary>
	private System.Collections.Generic.List<GameObject> skins;

	private int sortingValueSkins;

	/// <summary>
	/// Tile highlighted in the aircraft grid; its name is also read when a skin is sent to the
	/// market.
	/// </summary>
	[HideInInspector]
	public SkinsShopAircraft currentAircraft;

	/// <summary>
	/// Aircraft data for the current selection; falls back to the first aircraft of a response, and
	/// the Open*Panel methods look it up from a skin when aircraftId is -1.
	/// </summary>
	public APIJSON.SKINSSHOP.Aircraft currentJSONAircraft;

	/// <summary>
	/// Skin tile that opened the last confirm, apply, market or delete panel; the confirm handlers
	/// send its id.
	/// </summary>
	private SkinsShopSkin currentSkin;

	/// <summary>
	/// True when the painter response reports gift liveries or a periodic free livery; combined
	/// with "skin made by this player" it marks a tile as free.
	/// </summary>
	public bool arePainterSkinsFree { get; private set; }

	/// <summary>
	/// One-shot flags telling the grid refresh coroutines to reset the scroll view position once;
	/// ClearGrid sets both.
	/// </summary>
	private bool resetAircraftsScrollview;

	private bool resetSkinsScrollview;

	public TweenScale NotEnoughtAMCoinTweenScale;

	public GameObject[] PainterButtons;

	public UIScrollView aircraftsScrollView;

	public UIScrollView skinsScrollView;

	/// <summary>
	/// Index of the last 16-item chunk drawn from filteredAircrafts; chunk n covers indices 16n to
	/// 16n+15.
	/// </summary>
	private int aircraftsPageIndex;

	private int skinsPageIndex;

	/// <summary>
	/// Filtered and sorted response data the grids are built from; the two page indexes count
	/// chunks of these arrays.
	/// </summary>
	private SortableAircraft[] filteredAircrafts;

	private SortableSkin[] filteredSkins;

	[SerializeField]
	private UILabel freeLiveriesLabel;

	[SerializeField]
	private UISprite freeLiveriesSprite;

	/// <summary>
	/// Gift liveries left for painter skins; 1 and more than 1 pick different label terms in
	/// SetFreeLiveries.
	/// </summary>
	private int giftLiveriesCount;

	private bool isLiveryAvailable;

	/// <summary>
	/// Time until the next periodic free livery; only set when none is available, and zero means no
	/// countdown is shown.
	/// </summary>
	private TimeSpan timeNextLivery;

	[SerializeField]
	private TweenScale DeletePanel;

	[SerializeField]
	private GameObject TopPanelMarket;

	[SerializeField]
	private GameObject TopPanelPainter;

	[SerializeField]
	private GameObject CommunityLiveriesCheck;

	[SerializeField]
	private GameObject ZendaraLiveriesCheck;

	[SerializeField]
	private UIEventTrigger SearchFailedCategoryButton;

	[SerializeField]
	private UIButton PublicLiveriesButton;

	[SerializeField]
	private UIButton PainterLiveriesButton;

	/// <summary>
	/// Restricts the skins request to free liveries; every sort or type choice and the painter mode
	/// switch clear it again.
	/// </summary>
	private bool onlyFree;

	public GameObject LoadNextPageButtonPrefab;

	private string linkToMarketHelp;

	/// <summary>
	/// Ids of the aircraft returned when playerOnly is set, sent with each skins request; null when
	/// playerOnly is false.
	/// </summary>
	private int[] ownedAircraftIds;

	/// <summary>
	/// Picks the free-livery label text by priority: gift count first, then an available periodic
	/// livery, then a countdown to the next one.
	/// </summary>
	public void SetFreeLiveries()
	{
		// Starts from the grey colour; only the "livery available" branch turns the sprite green.
		this.freeLiveriesSprite.color = AMTools.HexToColor("#6C757B");
		// A zero TimeSpan; comparing timeNextLivery to it skips the countdown when no time is
		// known, and the label then keeps its previous text.
		System.TimeSpan timeSpan = default(System.TimeSpan);
		if (this.giftLiveriesCount > 0)
		{
			if (this.giftLiveriesCount == 1)
			{
				this.freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/OneLivery", true, 0, true, false, null, null);
			}
			else
			{
				this.freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/MoreLiveries", true, 0, true, false, null, null).Replace("#VALUE#", this.giftLiveriesCount.ToString());
			}
		}
		else if (this.isLiveryAvailable)
		{
			// Green marks that a free livery can be claimed now, unlike the grey used for counts
			// and countdowns.
			this.freeLiveriesSprite.color = new Color(0.231f, 0.604f, 0.263f);
			this.freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/NewLiveryAvailable", true, 0, true, false, null, null);
		}
		else if (System.TimeSpan.Compare(this.timeNextLivery, timeSpan) != 0)
		{
			// The countdown is formatted per language with custom TimeSpan specifiers, e.g. 1 day
			// 5 h 30 min gives "1D 5H 30M" in English, "1T 5S 30M" in German and "1J 5H 30M" in
			// French; other languages leave the label text unchanged.
			if (LocalizationManager.CurrentLanguage == "English" || LocalizationManager.CurrentLanguage == "Spanish")
			{
				this.freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/TimeNextLiveryNew", true, 0, true, false, null, null).Replace("#VALUE#", $"{this.timeNextLivery:%d}D {this.timeNextLivery:%h}H {this.timeNextLivery:%m}M");
			}
			else if (LocalizationManager.CurrentLanguage == "German")
			{
				this.freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/TimeNextLiveryNew", true, 0, true, false, null, null).Replace("#VALUE#", $"{this.timeNextLivery:%d}T {this.timeNextLivery:%h}S {this.timeNextLivery:%m}M");
			}
			else if (LocalizationManager.CurrentLanguage == "French")
			{
				this.freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/TimeNextLiveryNew", true, 0, true, false, null, null).Replace("#VALUE#", $"{this.timeNextLivery:%d}J {this.timeNextLivery:%h}H {this.timeNextLivery:%m}M");
			}
		}
	}

	/// <summary>
	/// One-time setup before the popup opens: creates the tile lists, wires the panels' confirm
	/// buttons to this class and sets the header for the starting owner mode.
	/// </summary>
	public override void SetParameters()
	{
		base.SetParameters();
		aircrafts = new System.Collections.Generic.List<GameObject>();
		skins = new System.Collections.Generic.List<GameObject>();
		// The confirm buttons of the three panels call back here, and those callbacks send
		// currentSkin's id, so the Open*Panel methods must run first.
		EventDelegate.Add(aircraftPossessedButton.onClick, ChangeStatePlanePossessed);
		EventDelegate.Add(confirmPanel.confirmButton.onClick, ConfirmBuySkin);
		EventDelegate.Add(confirmMarketPanel.confirmButton.onClick, ConfirmSendSkinToMarket);
		EventDelegate.Add(skinsShopChoseSkinForPlane.confirmButton.onClick, ConfirmApply);
		// The tick mirrors playerOnly, which starts true.
		possessedAircraftsTick.gameObject.SetActive(playerOnly);
		SetPopupTitle();
		// The identifier checked for the external painter app depends on the platform: a package
		// name on Android, a URL scheme elsewhere.
		string packageName = (Application.platform == RuntimePlatform.Android) ? "com.Zendara.AirlinesPainter" : "amPainter://loginInfos";
		// Without the painter app installed, every button that would open it is hidden.
		if (!ExternalAppDeepLinkingManager.IsPackageInstalled(packageName))
		{
			GameObject[] painterButtons = PainterButtons;
			for (int i = 0; i < painterButtons.Length; i++)
			{
				painterButtons[i].SetActive(false);
			}
		}
		// Header and buttons must match skinOwner before the first results arrive.
		ChangeHeader(skinOwner);
		ChangeButtonsState(skinOwner);
		InitLinkToMarketHelp();
		// The closed sort selector shows its localized default term, trimmed by ShrinkStringFilter
		// to fit.
		Transform transform = menuHamburgerButtonsParent.transform.Find("ClassSkin/Closed/SELECTION");
		transform.GetComponent<UILabel>().text = ShrinkStringFilter(LocalizationManager.GetTermTranslation(transform.GetComponent<I2.Loc.Localize>().Term, true, 0, true, false, null, null));
	}

	/// <summary>
	/// Builds the title from the base term plus a painter or market suffix, so it has to be called
	/// again whenever skinOwner changes.
	/// </summary>
	private void SetPopupTitle()
	{
		PopupTitle.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/Title", true, 0, true, false, null, null);
		// Every owner mode other than "painter" gets the market suffix.
		if (skinOwner == "painter")
		{
			UILabel popupTitle = PopupTitle;
			popupTitle.text = popupTitle.text + " - " + LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/Title/Painter", true, 0, true, false, null, null);
		}
		else
		{
			UILabel popupTitle2 = PopupTitle;
			popupTitle2.text = popupTitle2.text + " - " + LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/Title/Market", true, 0, true, false, null, null);
		}
	}

	/// <summary>
	/// Opens the popup without parameters: shows the loading indicator and asks for the aircraft
	/// list, whose handler then requests the skins.
	/// </summary>
	public override void Init()
	{
		// Set before the request so clicks on the grids are ignored until
		// OnAircraftsRequestFinished clears it.
		_loading = true;
		// Handlers are subscribed before the request is sent and removed again in
		// OnAircraftsRequestFinished, making them one-shot.
		AM.API.User.OnBadConnection += HandleOnAircraftsBadConnection;
		AM.API.SkinsShop.OnAircraftsRequestFinished += OnAircraftsRequestFinished;
		resetAircraftsScrollview = true;
		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, base.gameObject, 1f, 11000, 0);
		}
		// Uses the current playerOnly, sort and type filters; for a first open that means the
		// possessed-aircraft list of all types sorted by name.
		AM.API.SkinsShop.RequestAircrafts(playerOnly, filterAircrafts, typeAircrafts);
		InitLinkToMarketHelp();
		base.Init();
	}

	/// <summary>
	/// Chooses the market help page by current language, with the English page for every language
	/// other than French and Spanish.
	/// </summary>
	public void InitLinkToMarketHelp()
	{
		switch (LocalizationManager.CurrentLanguage)
		{
			case "French":
				linkToMarketHelp = "https://help.livery-game.example/knowledge-base/marche-des-livrees/";
				break;
			case "Spanish":
				linkToMarketHelp = "https://help.livery-game.example/knowledge-base/mercado-de-libreas/?lang=es";
				break;
			default:
				linkToMarketHelp = "https://help.livery-game.example/knowledge-base/livery-market/?lang=en";
				break;
		}
	}

	public void OpenLinkToMarketHelp()
	{
		Application.OpenURL(linkToMarketHelp);
	}

	/// <summary>
	/// Same start as Init, but the table can preset the owner mode with "goto" and preselect an
	/// aircraft with "modelID".
	/// </summary>
	public override void InitWithParams(Hashtable hash)
	{
		_loading = true;
		AM.API.User.OnBadConnection += HandleOnAircraftsBadConnection;
		AM.API.SkinsShop.OnAircraftsRequestFinished += OnAircraftsRequestFinished;
		resetAircraftsScrollview = true;
		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, base.gameObject, 1f, 11000, 0);
		}
		// "goto" replaces skinOwner before the header, buttons and request use it.
		if (hash.ContainsKey("goto"))
		{
			skinOwner = hash["goto"].ToString();
		}
		// A preselected aircraft turns the possessed-aircraft filter off so the request is not
		// limited by it, and its id is kept so the response can select it; a non-numeric value
		// makes int.Parse throw.
		if (hash.ContainsKey("modelID"))
		{
			playerOnly = false;
			aircraftId = int.Parse(hash["modelID"].ToString());
		}
		// Header and buttons follow the possibly changed owner mode before the request goes out.
		ChangeHeader(skinOwner);
		ChangeButtonsState(skinOwner);
		AM.API.SkinsShop.RequestAircrafts(playerOnly, filterAircrafts, typeAircrafts);
		base.InitWithParams(hash);
	}

	/// <summary>
	/// Handles the aircraft list: stores it for filtering, draws the first 16 tiles and chains the
	/// first skins request for page 1.
	/// </summary>
	private void OnAircraftsRequestFinished(APIJSON.SKINSSHOP.AircraftsResult aircraftsResult)
	{
		// Unsubscribes first so later aircraft responses from other refreshes are only handled if
		// they resubscribe.
		AM.API.User.OnBadConnection -= HandleOnAircraftsBadConnection;
		AM.API.SkinsShop.OnAircraftsRequestFinished -= OnAircraftsRequestFinished;
		bool flag = false;
		if (aircraftsResult.status == 1)
		{
			// The saved list is rebuilt from scratch on each response, so stale aircraft from an
			// earlier filter never remain.
			aircraftsResultsFilterHandler.savedContent = new System.Collections.Generic.List<SortableAircraft>(aircraftsResult.aircrafts.Length);
			aircraftsPageIndex = 0;
			if (aircraftsResult.aircrafts.Length > 0)
			{
				noAircraftsLabel.gameObject.SetActive(false);
				noSkinsLabel.gameObject.SetActive(false);
				// Defaults to the first aircraft; the loop below replaces it when one matches the
				// preselected aircraftId.
				currentJSONAircraft = aircraftsResult.aircrafts[0];
				// Owned ids are only collected in possessed mode; otherwise null is sent and the
				// skins request is not limited to them.
				if (playerOnly)
				{
					ownedAircraftIds = new int[aircraftsResult.aircrafts.Length];
				}
				else
				{
					ownedAircraftIds = null;
				}
				for (int i = 0; i < aircraftsResult.aircrafts.Length; i++)
				{
					if (ownedAircraftIds != null)
					{
						ownedAircraftIds[i] = aircraftsResult.aircrafts[i].id;
					}
					aircraftsResultsFilterHandler.savedContent.Add(new SortableAircraft(aircraftsResult.aircrafts[i]));
					// With aircraftId -1 no real aircraft matches, so the first-aircraft default
					// stays.
					if (aircraftsResult.aircrafts[i].id == aircraftId)
					{
						currentJSONAircraft = aircraftsResult.aircrafts[i];
					}
				}
			}
			else
			{
				// An empty result clears the skin tiles and shows both "none" labels; the skins
				// request below still goes out.
				ClearGrid(skins);
				noAircraftsLabel.gameObject.SetActive(true);
				noSkinsLabel.gameObject.SetActive(true);
			}
			// The next skins draw scrolls back to the top because the aircraft context changed.
			resetSkinsScrollview = true;
			filteredAircrafts = aircraftsResultsFilterHandler.ApplyFilter();
			// Skins handlers are subscribed before RequestSkins so its response is caught;
			// OnSkinsRequestFinished removes them.
			AM.API.User.OnBadConnection += HandleOnSkinsBadConnection;
			AM.API.SkinsShop.OnSkinsRequestFinished += OnSkinsRequestFinished;
			// Scroll changes on the aircraft list load further 16-tile chunks via
			// AircraftScrollChanged.
			EventDelegate.Add(aircraftsScrollView.verticalScrollBar.onChange, AircraftScrollChanged);
			LoadNextAircrafts();
			// Each new aircraft list restarts skins at server page 1.
			page = 1;
			AM.API.SkinsShop.RequestSkins(page, aircraftId, ownedAircraftIds, skinOwner, typeAircrafts, onlyFree, search, filterSkins);
		}
		// flag is never set in this method, so the indicator and _loading are always released
		// here, even when status is not 1.
		if (!flag)
		{
			_loading = false;
			if (_indicator != null)
			{
				AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
			}
		}
	}

	/// <summary>
	/// Moves to the next server page; the page replaces the shown tiles instead of adding to them,
	/// because the grid is cleared first.
	/// </summary>
	public void LoadNextPage(GameObject button)
	{
		page++;
		ClearGrid(skins);
		AM.API.SkinsShop.OnSkinsRequestFinished += OnSkinsRequestFinished;
		AM.API.SkinsShop.RequestSkins(page, aircraftId, ownedAircraftIds, skinOwner, typeAircrafts, onlyFree, search, filterSkins);
	}

	/// <summary>
	/// Exactly one of the two top panels is active: the painter panel only for "painter".
	/// </summary>
	private void ChangeHeader(string skinOwner)
	{
		TopPanelMarket.SetActive(skinOwner != "painter");
		TopPanelPainter.SetActive(skinOwner == "painter");
	}

	/// <summary>
	/// Handles a page of skins: updates paging and the free-livery state, keeps only skins whose
	/// aircraft is in the saved aircraft list, then draws the first 16 tiles.
	/// </summary>
	private void OnSkinsRequestFinished(APIJSON.SKINSSHOP.SkinsResult skinsResult)
	{
		// One-shot handler, removed before any processing.
		AM.API.User.OnBadConnection -= HandleOnSkinsBadConnection;
		AM.API.SkinsShop.OnSkinsRequestFinished -= OnSkinsRequestFinished;
		if (skinsResult.status == 1)
		{
			skinsFilterHandler.savedContent = new System.Collections.Generic.List<SortableSkin>(skinsResult.skins.Length);
			skinsPageIndex = 0;
			// lastPage decides in LoadNextSkins whether a load-next-page button is added after the
			// last tile.
			lastPage = skinsResult.paging.last;
			// Empty-state labels and painter data are only updated for the first page: 0 skins
			// shows "no skins", 1 or 2 shows "more skins soon", 3 or more hides both.
			if (page == 1)
			{
				if (skinsResult.skins.Length == 0)
				{
					noSkinsLabel.gameObject.SetActive(true);
					moreSkinsSoon.gameObject.SetActive(false);
				}
				else if (skinsResult.skins.Length <= 2)
				{
					noSkinsLabel.gameObject.SetActive(false);
					moreSkinsSoon.gameObject.SetActive(true);
				}
				else
				{
					noSkinsLabel.gameObject.SetActive(false);
					moreSkinsSoon.gameObject.SetActive(false);
				}
				// Free-livery info is only read in painter mode and only when the response carries
				// a painter block.
				if (skinsResult.status == 1 && skinsResult.painter != null && skinOwner == "painter")
				{
					giftLiveriesCount = skinsResult.painter.nbFreeSkin;
					isLiveryAvailable = skinsResult.painter.isFreePeriodicSkinAvailable;
					if (!isLiveryAvailable)
					{
						// The countdown uses the server's own current time from the response, not
						// the device clock, e.g. next free at 12:00 and server time 09:30 gives 2
						// h 30 min.
						timeNextLivery = skinsResult.painter.dateNextFreeSkin.GetDateTime() - skinsResult.irlDateTime.GetDateTime();
					}
					// Painter skins count as free while a gift remains or a periodic livery can be
					// claimed; this flag marks tiles and panels as free.
					arePainterSkinsFree = (this.giftLiveriesCount > 0 || this.isLiveryAvailable);
					SetFreeLiveries();
				}
				// Turns on bigLine for up to the last two tiles still in the list, checking each
				// index so a single tile does not index -1.
				if (skins.Count > 0)
				{
					if (skins.Count - 1 >= 0)
					{
						skins[skins.Count - 1].GetComponent<SkinsShopSkin>().bigLine.SetActive(true);
					}
					if (skins.Count - 2 >= 0)
					{
						skins[skins.Count - 2].GetComponent<SkinsShopSkin>().bigLine.SetActive(true);
					}
				}
			}
			// Skins whose aircraftListId is not among the saved aircraft are dropped, so in
			// possessed mode only skins for listed aircraft appear.
			for (int i = 0; i < skinsResult.skins.Length; i++)
			{
				// The lambda captures the loop variable i, which is safe here because Exists runs
				// at once inside the same iteration.
				if (aircraftsResultsFilterHandler.savedContent.Exists((SortableAircraft x) => x.aircraft.id == skinsResult.skins[i].aircraftListId))
				{
					skinsFilterHandler.savedContent.Add(new SortableSkin(skinsResult.skins[i]));
				}
			}
			// The filter handler decides order and visibility; chunking then runs over this
			// filtered array.
			filteredSkins = skinsFilterHandler.ApplyFilter();
			EventDelegate.Add(skinsScrollView.verticalScrollBar.onChange, SkinsScrollChanged);
			// The indicator and _loading are released below for every status, so a failed request
			// still unlocks the popup.
			LoadNextSkins();
		}
		if (_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
		_loading = false;
	}

	/// <summary>
	/// Opens the owned-livery popup for a skin that can already be applied, first resolving its
	/// aircraft when "all aircraft" is selected.
	/// </summary>
	private void OpenApplyPanel(SkinsShopSkin skin)
	{
		currentSkin = skin;
		// With no aircraft selected, the skin's aircraftListId finds its aircraft in the saved
		// list so later panels know the model.
		if (aircraftId == -1)
		{
			APIJSON.SKINSSHOP.Aircraft aircraft = aircraftsResultsFilterHandler.savedContent.Find((SortableAircraft x) => x.aircraft.id == skin.skin.aircraftListId).aircraft;
			if (aircraft != null)
			{
				currentJSONAircraft = aircraft;
			}
		}
		// The owned-livery popup receives this class so it can call back, e.g. into the apply
		// flow.
		PopupSkinAlreadyOwned.Open(this, skin.skin);
	}

	/// <summary>
	/// Opens the send-to-market panel; the last argument marks the skin free only when painter
	/// skins are free and the skin was made by this player.
	/// </summary>
	private void OpenConfirmMarketPanel(SkinsShopSkin skin)
	{
		currentSkin = skin;
		if (aircraftId == -1)
		{
			APIJSON.SKINSSHOP.Aircraft aircraft = aircraftsResultsFilterHandler.savedContent.Find((SortableAircraft x) => x.aircraft.id == skin.skin.aircraftListId).aircraft;
			if (aircraft != null)
			{
				currentJSONAircraft = aircraft;
			}
		}
		// currentAircraft's name is shown as the model name, so a tile must be selected before
		// this runs.
		confirmMarketPanel.Open(skin.skin, currentAircraft.aircraft.name, arePainterSkinsFree && skin.skin.from == API_AM_Info._id_player.ToString());
	}

	/// <summary>
	/// Opens the buy panel for a skin that cannot be applied yet; ConfirmBuySkin then sends
	/// currentSkin's id.
	/// </summary>
	private void OpenConfirmPanel(SkinsShopSkin skin)
	{
		currentSkin = skin;
		if (aircraftId == -1)
		{
			APIJSON.SKINSSHOP.Aircraft aircraft = aircraftsResultsFilterHandler.savedContent.Find((SortableAircraft x) => x.aircraft.id == skin.skin.aircraftListId).aircraft;
			if (aircraft != null)
			{
				currentJSONAircraft = aircraft;
			}
		}
		confirmPanel.Open(skin.skin, currentAircraft.aircraft.name, arePainterSkinsFree && skin.skin.from == API_AM_Info._id_player.ToString());
	}

	/// <summary>
	/// Fills the delete panel with the skin's name, preview texture and an empty error line, then
	/// plays its show tween.
	/// </summary>
	private void OpenDeletePanel(SkinsShopSkin skin)
	{
		currentSkin = skin;
		if (aircraftId == -1)
		{
			APIJSON.SKINSSHOP.Aircraft aircraft = aircraftsResultsFilterHandler.savedContent.Find((SortableAircraft x) => x.aircraft.id == skin.skin.aircraftListId).aircraft;
			if (aircraft != null)
			{
				currentJSONAircraft = aircraft;
			}
		}
		// Child objects are found by name, so the panel prefab must keep the "LiveryName",
		// "Plane", "Error", "DeleteButton" and "KeepButton" children.
		DeletePanel.transform.Find("LiveryName").GetComponent<UILabel>().text = skin.skin.name;
		DeletePanel.transform.Find("Plane").GetComponent<UITexture>().mainTexture = skin.texture.mainTexture;
		DeletePanel.transform.Find("Error").GetComponent<UILabel>().text = "";
		DeletePanel.PlayForward();
	}

	public void CloseDeletePanel()
	{
		DeletePanel.PlayReverse();
	}

	/// <summary>
	/// Sends the delete request for currentSkin and hides both panel buttons so it cannot be sent
	/// twice before the reply.
	/// </summary>
	public void ConfirmDeleteSkin()
	{
		_loading = true;
		// Both buttons are shown again in OnRemoveSkinFinished, whatever the reply.
		DeletePanel.transform.Find("DeleteButton").gameObject.SetActive(false);
		DeletePanel.transform.Find("KeepButton").gameObject.SetActive(false);
		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, confirmPanel.gameObject, 1f, 11000, 0);
		}
		// The delete request shares the buy request's connection handler; both are removed in
		// OnRemoveSkinFinished.
		AM.API.User.OnBadConnection += HandleOnBuySkinBadConnection;
		AM.API.SkinsShop.OnRemoveSkinRequestFinished += OnRemoveSkinFinished;
		AM.API.SkinsShop.RequestRemoveSkin(currentSkin.skin.id);
	}

	/// <summary>
	/// Unlocks the popup and restores the delete panel buttons, then leaves closing and the list
	/// refresh to a coroutine so an error can stay visible.
	/// </summary>
	private void OnRemoveSkinFinished(APIJSON.SKINSSHOP.RemovedSkin removedSkin)
	{
		AM.API.User.OnBadConnection -= HandleOnBuySkinBadConnection;
		AM.API.SkinsShop.OnRemoveSkinRequestFinished -= OnRemoveSkinFinished;
		_loading = false;
		if (_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
		DeletePanel.transform.Find("DeleteButton").gameObject.SetActive(true);
		DeletePanel.transform.Find("KeepButton").gameObject.SetActive(true);
		// _loading is already false here, so the refresh started in the coroutine does not have to
		// wait.
		StartCoroutine(OnRemoveSkinFinishedCoroutine(removedSkin));
	}

	/// <summary>
	/// For error code 10202 the server message stays on the panel for one second; in every case the
	/// panel then closes and the skin list reloads.
	/// </summary>
	private IEnumerator OnRemoveSkinFinishedCoroutine(APIJSON.SKINSSHOP.RemovedSkin removedSkin)
	{
		if (removedSkin.errorCode == 10202)
		{
			DeletePanel.transform.Find("Error").GetComponent<UILabel>().text = removedSkin.fullErrorMessage;
			yield return new WaitForSeconds(1f);
		}
		DeletePanel.PlayReverse();
		// Reloading shows the list without the removed skin, once no other request holds _loading.
		StartCoroutine(RefreshSkinListWhenAvaliable());
	}

	/// <summary>
	/// Moves the highlight to the clicked aircraft tile and reloads skins for it; clicks while
	/// loading are ignored.
	/// </summary>
	private void UpdatePlaneSelected(SkinsShopAircraft aircraft)
	{
		// Ignoring clicks during a request keeps aircraftId and the shown skins from going out of
		// step.
		if (!_loading)
		{
			if (currentAircraft != null)
			{
				currentAircraft.background.SetActive(false);
			}
			aircraftId = aircraft.aircraft.id;
			aircraft.background.SetActive(true);
			currentAircraft = aircraft;
			currentJSONAircraft = aircraft.aircraft;
			RefreshSkinList();
		}
	}

	/// <summary>
	/// Repositions the aircraft grid after new tiles exist, resets scrolling once if flagged, then
	/// recalculates the scroll bar.
	/// </summary>
	private IEnumerator RefreshAircraftsGrid()
	{
		// New children from NGUITools.AddChild are laid out only after this frame ends, so
		// Reposition has to wait.
		yield return new WaitForEndOfFrame();
		aircraftsGrid.Reposition();
		// The flag is cleared after one reset so later chunk loads keep the player's scroll
		// position.
		if (resetAircraftsScrollview)
		{
			yield return null;
			aircraftsScrollView.ResetPosition();
			resetAircraftsScrollview = false;
		}
		yield return new WaitForEndOfFrame();
		// Bounds and scroll bar are refreshed in a separate coroutine, one more frame later, after
		// the grid has moved.
		StartCoroutine(RefreshScrollBar());
	}

	/// <summary>
	/// Same as the aircraft version, but without the extra scroll bar refresh, and waits one frame
	/// instead of end of frame.
	/// </summary>
	private IEnumerator RefreshSkinsGrid()
	{
		yield return null;
		skinsGrid.Reposition();
		if (resetSkinsScrollview)
		{
			yield return null;
			skinsScrollView.ResetPosition();
			resetSkinsScrollview = false;
		}
	}

	/// <summary>
	/// Destroys every tile in the given list and empties it; both scroll reset flags are set
	/// whichever list is cleared.
	/// </summary>
	private void ClearGrid(System.Collections.Generic.List<GameObject> list)
	{
		// Any rebuilt grid then starts at the top.
		resetSkinsScrollview = true;
		resetAircraftsScrollview = true;
		for (int i = 0; i < list.Count; i++)
		{
			UnityEngine.Object.Destroy(list[i]);
		}
		list.Clear();
	}

	/// <summary>
	/// Waits until no touch or left mouse button is held, then calls ResetDragEvent on the skins
	/// scroll bar, whose drag listeners SkinsScrollChanged removed.
	/// </summary>
	private IEnumerator ReEnableSkinsScrollBar()
	{
		while (Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			yield return null;
		}
		((UISlider)skinsScrollView.verticalScrollBar).ResetDragEvent();
	}

	private IEnumerator ReEnableAircraftScrollBar()
	{
		while (Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			yield return null;
		}
		((UISlider)aircraftsScrollView.verticalScrollBar).ResetDragEvent();
	}

	/// <summary>
	/// Loads the next chunk of 16 skin tiles while the player drags past 80% of the bar, if another
	/// chunk remains.
	/// </summary>
	private void SkinsScrollChanged()
	{
		// The size test equals 16*(index+1) < Length, e.g. with 40 skins it passes for index 0 and
		// 1, adding tiles 16-31 and then 32-39, and fails at index 2.
		if ((Input.touchCount > 0 || Input.GetMouseButton(0)) && skinsScrollView.verticalScrollBar.value > 0.8f && 16 * (skinsPageIndex + 2) < filteredSkins.Length + 16)
		{
			// The child count before loading is kept to rescale the bar once the list has grown.
			int childCount = skinsScrollView.transform.childCount;
			skinsPageIndex++;
			LoadNextSkins();
			// The bar's drag listeners are removed so the ongoing drag stops moving the grown
			// list; ReEnableSkinsScrollBar handles them after release.
			UnityEngine.Object.DestroyImmediate(skinsScrollView.verticalScrollBar.thumb.GetComponent<UIEventListener>());
			UnityEngine.Object.DestroyImmediate(skinsScrollView.verticalScrollBar.backgroundWidget.GetComponent<UIEventListener>());
			StartCoroutine(ReEnableSkinsScrollBar());
			// Scales the bar to the larger list so the view stays on the same tiles, e.g. 16
			// children grown to 32 halves the value, 0.9 to 0.45.
			skinsScrollView.verticalScrollBar.value *= (float)childCount / (float)skinsScrollView.transform.childCount;
		}
	}

	/// <summary>
	/// Aircraft-list version of SkinsScrollChanged, with the same 80% threshold, 16-item chunks and
	/// bar rescaling.
	/// </summary>
	private void AircraftScrollChanged()
	{
		if ((Input.touchCount > 0 || Input.GetMouseButton(0)) && aircraftsScrollView.verticalScrollBar.value > 0.8f && 16 * (aircraftsPageIndex + 2) < filteredAircrafts.Length + 16)
		{
			int childCount = aircraftsScrollView.transform.childCount;
			aircraftsPageIndex++;
			LoadNextAircrafts();
			UnityEngine.Object.DestroyImmediate(aircraftsScrollView.verticalScrollBar.thumb.GetComponent<UIEventListener>());
			UnityEngine.Object.DestroyImmediate(aircraftsScrollView.verticalScrollBar.backgroundWidget.GetComponent<UIEventListener>());
			StartCoroutine(ReEnableAircraftScrollBar());
			aircraftsScrollView.verticalScrollBar.value *= (float)childCount / (float)aircraftsScrollView.transform.childCount;
		}
	}

	/// <summary>
	/// Spawns the tiles of the current 16-skin chunk and wires their buttons, adding a
	/// load-next-page button once the last skin of the page is drawn.
	/// </summary>
	private void LoadNextSkins()
	{
		int i;
		// i is declared outside the loop so its final value can show whether the whole array was
		// drawn, e.g. chunk 2 of 40 skins ends with i = 40.
		for (i = skinsPageIndex * 16; i < filteredSkins.Length && i < 16 * (skinsPageIndex + 1); i++)
		{
			GameObject newSkin = NGUITools.AddChild(skinsGrid.gameObject, skinPrefab);
			// A tile is marked free when painter skins are free and the skin was made by this
			// player.
			bool flag = filteredSkins[i].skin.from == API_AM_Info._id_player.ToString() && arePainterSkinsFree;
			newSkin.GetComponent<SkinsShopSkin>().Init(filteredSkins[i].skin, flag);
			noSkinsLabel.gameObject.SetActive(false);
			// Skins that can be applied open the owned-livery popup from both buttons; the rest
			// open the buy panel.
			if (filteredSkins[i].skin.canBeApplied)
			{
				EventDelegate.Add(newSkin.GetComponent<SkinsShopSkin>().buyButton.onClick, delegate
				{
					OpenApplyPanel(newSkin.GetComponent<SkinsShopSkin>());
				});
				EventDelegate.Add(newSkin.GetComponent<SkinsShopSkin>().containerButton.onClick, delegate
				{
					OpenApplyPanel(newSkin.GetComponent<SkinsShopSkin>());
				});
			}
			else
			{
				EventDelegate.Add(newSkin.GetComponent<SkinsShopSkin>().buyButton.onClick, delegate
				{
					OpenConfirmPanel(newSkin.GetComponent<SkinsShopSkin>());
				});
				EventDelegate.Add(newSkin.GetComponent<SkinsShopSkin>().containerButton.onClick, delegate
				{
					OpenConfirmPanel(newSkin.GetComponent<SkinsShopSkin>());
				});
			}
			// Every tile gets the market and market-help buttons whatever its buy state.
			EventDelegate.Add(newSkin.GetComponent<SkinsShopSkin>().marketButton.onClick, delegate
			{
				OpenConfirmMarketPanel(newSkin.GetComponent<SkinsShopSkin>());
			});

			// The delete button is only enabled for skins made by this player that have not been
			// purchased.
			if (filteredSkins[i].skin.from == API_AM_Info._id_player.ToString() && !filteredSkins[i].skin.purchased)
			{
				newSkin.GetComponent<SkinsShopSkin>().deleteButton.gameObject.SetActive(true);
				EventDelegate.Add(newSkin.GetComponent<SkinsShopSkin>().deleteButton.onClick, delegate
				{
					OpenDeletePanel(newSkin.GetComponent<SkinsShopSkin>());
				});
			}
			EventDelegate.Add(newSkin.GetComponent<SkinsShopSkin>().marketHelpButton.onClick, OpenLinkToMarketHelp);
			skins.Add(newSkin);
		}
		// Only after the final chunk of this page, and only while more server pages exist, is the
		// button added; it is kept in skins so ClearGrid removes it too.
		if (i == filteredSkins.Length && page < lastPage)
		{
			GameObject newPageButton = NGUITools.AddChild(skinsGrid.gameObject, LoadNextPageButtonPrefab);
			EventDelegate.Add(newPageButton.GetComponent<UIEventTrigger>().onClick, delegate
			{
				LoadNextPage(newPageButton);
			});
			skins.Add(newPageButton);
		}
		StartCoroutine(RefreshSkinsGrid());
	}

	/// <summary>
	/// Spawns the next 16 aircraft tiles, adding the "all aircraft" entry first on an empty grid,
	/// and keeps loading chunks until the selected aircraft is drawn.
	/// </summary>
	private void LoadNextAircrafts()
	{
		// The "all aircraft" tile is only added before any other tile, and uses id -1 so selecting
		// it sets aircraftId to -1.
		if (aircraftsPageIndex == 0 && aircraftsGrid.transform.childCount == 0)
		{
			GameObject newAircraft = NGUITools.AddChild(aircraftsGrid.gameObject, allAircraftPrefab);
			APIJSON.SKINSSHOP.Aircraft aircraft = new APIJSON.SKINSSHOP.Aircraft
			{
				id = -1
			};
			newAircraft.GetComponent<SkinShopAllAircraft>().Init(aircraft);
			aircrafts.Add(newAircraft);
			EventDelegate.Add(newAircraft.GetComponent<SkinShopAllAircraft>().eventTrigger.onClick, delegate
			{
				UpdatePlaneSelected(newAircraft.GetComponent<SkinsShopAircraft>());
			});
			// With no aircraft preselected, the "all aircraft" tile starts highlighted.
			if (aircraftId == -1)
			{
				newAircraft.GetComponent<SkinsShopAircraft>().background.SetActive(true);
				currentAircraft = newAircraft.GetComponent<SkinsShopAircraft>();
			}
		}
		// Chunk n covers indices 16n to 16n+15 of filteredAircrafts, clamped to its length.
		for (int i = aircraftsPageIndex * 16; i < filteredAircrafts.Length && i < 16 * (aircraftsPageIndex + 1); i++)
		{
			GameObject newAircraft = NGUITools.AddChild(aircraftsGrid.gameObject, aircraftPrefab);
			newAircraft.GetComponent<SkinsShopAircraft>().Init(filteredAircrafts[i].aircraft);
			aircrafts.Add(newAircraft);
			// The tile matching aircraftId becomes highlighted and current.
			if (aircraftId == newAircraft.GetComponent<SkinsShopAircraft>().aircraft.id)
			{
				newAircraft.GetComponent<SkinsShopAircraft>().background.SetActive(true);
				currentAircraft = newAircraft.GetComponent<SkinsShopAircraft>();
			}
			EventDelegate.Add(newAircraft.GetComponent<SkinsShopAircraft>().eventTrigger.onClick, delegate
			{
				UpdatePlaneSelected(newAircraft.GetComponent<SkinsShopAircraft>());
			});
		}
		// Keeps loading while no tile is current and more chunks remain, e.g. a preselected
		// aircraft at index 40 loads chunks 0, 1 and 2 before the recursion stops.
		if (currentAircraft == null && 16 * (aircraftsPageIndex + 1) < filteredAircrafts.Length)
		{
			aircraftsPageIndex++;
			LoadNextAircrafts();
		}
		StartCoroutine(RefreshAircraftsGrid());
	}

	/// <summary>
	/// Recomputes the aircraft scroll view bounds, clamps the content at once and refreshes the bar
	/// one frame later, after the grid has moved.
	/// </summary>
	private IEnumerator RefreshScrollBar()
	{
		yield return null;
		aircraftsScrollView.InvalidateBounds();
		aircraftsScrollView.RestrictWithinBounds(instant: true);
		aircraftsScrollView.UpdatePosition();
		yield return null;
		aircraftsScrollView.verticalScrollBar.ForceUpdate();
	}

	/// <summary>
	/// When the skins panel is springing back to a lower y than its current position and nothing is
	/// loading, re-requests the current skins page.
	/// </summary>
	private void OnSkinsDragFinished()
	{
		// Checking _indicator as well avoids a second request while any indicator is still shown.
		if (!_loading && skinsGrid.transform.parent.GetComponent<SpringPanel>().enabled && skinsGrid.transform.parent.GetComponent<SpringPanel>().target.y < skinsGrid.transform.parent.localPosition.y && _indicator == null)
		{
			// Disabling the spring stops the check from passing again while the request runs.
			skinsGrid.transform.parent.GetComponent<SpringPanel>().enabled = false;
			AM.API.User.OnBadConnection += HandleOnSkinsBadConnection;
			AM.API.SkinsShop.OnSkinsRequestFinished += OnSkinsRequestFinished;
			AM.API.SkinsShop.RequestSkins(page, aircraftId, ownedAircraftIds, skinOwner, typeAircrafts, onlyFree, search, filterSkins);
			_loading = true;
			if (_indicator == null)
			{
				_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, base.gameObject, 1f, 11000, 0);
			}
		}
	}

	/// <summary>
	/// Flips the possessed-aircraft filter and reloads aircraft from scratch, which then reloads
	/// skins from page 1.
	/// </summary>
	private void ChangeStatePlanePossessed()
	{
		if (!_loading)
		{
			// The old selection may not exist in the new list, so "all aircraft" is selected.
			aircraftId = -1;
			playerOnly = !playerOnly;
			possessedAircraftsTick.gameObject.SetActive(playerOnly);
			ClearGrid(skins);
			page = 1;
			RefreshAircraftsList();
		}
	}

	/// <summary>
	/// Sets the skin sort from the clicked menu item, whose object name is its number: 0 is newest,
	/// 1 is sales; other numbers keep the current sort.
	/// </summary>
	public void SortByTypeSkins(GameObject obj)
	{
		// Items whose name is not a number are ignored.
		if (int.TryParse(obj.name, out var result))
		{
			sortingValueSkins = result;
			Transform transform = menuHamburgerButtonsParent.transform.Find("ClassSkin/Closed/SELECTION");
			transform.GetComponent<UILabel>().text = ShrinkStringFilter(obj.GetComponent<UILabel>().text);
			menuHamburgerButtonsParent.transform.Find("ClassSkin/Opened").gameObject.SetActive(value: false);
			// sortingValueSkins keeps the raw number; only the string filterSkins is sent with the
			// request.
			switch (result)
			{
				case 0:
					filterSkins = "new";
					break;
				case 1:
					filterSkins = "sales";
					break;
			}
			// Choosing a sort leaves the free-only view.
			onlyFree = false;
			RefreshSkinList();
		}
	}

	/// <summary>
	/// Sets the aircraft type from menu items numbered 2 to 6 (all, cc, mc, lc, cargo), resets the
	/// skin sort to sales and reloads the aircraft list.
	/// </summary>
	public void SortByChoiceAircrafts(GameObject obj)
	{
		if (int.TryParse(obj.name, out var result))
		{
			Transform transform = menuHamburgerButtonsParent.transform.Find("ClassSkin/Closed/SELECTION");
			transform.GetComponent<UILabel>().text = ShrinkStringFilter(obj.GetComponent<UILabel>().text);
			menuHamburgerButtonsParent.transform.Find("ClassSkin/Opened").gameObject.SetActive(value: false);
			switch (result)
			{
				case 2:
					typeAircrafts = "all";
					break;
				case 3:
					typeAircrafts = "cc";
					break;
				case 4:
					typeAircrafts = "mc";
					break;
				case 5:
					typeAircrafts = "lc";
					break;
				case 6:
					typeAircrafts = "cargo";
					break;
			}
			// Type changes also reset the skin sort to sales, which the next skins request uses.
			filterSkins = "sales";
			onlyFree = false;
			RefreshAircraftsList();
		}
	}

	/// <summary>
	/// Shows only free liveries and puts the clicked item's label into the closed selector.
	/// </summary>
	public void ShowFreeLiveriesOnly(GameObject obj)
	{
		onlyFree = true;
		Transform transform = menuHamburgerButtonsParent.transform.Find("ClassSkin/Closed/SELECTION");
		transform.GetComponent<UILabel>().text = ShrinkStringFilter(obj.GetComponent<UILabel>().text);
		menuHamburgerButtonsParent.transform.Find("ClassSkin/Opened").gameObject.SetActive(value: false);
		RefreshSkinList();
	}

	/// <summary>
	/// Cuts labels longer than 11 characters to 11 plus "...", e.g. "Cargo aircraft only" becomes
	/// "Cargo aircr..."; shorter labels pass through.
	/// </summary>
	private string ShrinkStringFilter(string text)
	{
		if (text.Length > 11)
		{
			return text.Substring(0, 11) + "...";
		}
		return text;
	}

	/// <summary>
	/// Sends the purchase of currentSkin, hiding the panel buttons and showing the indicator on the
	/// confirm panel until OnBuySkinRequestFinished runs.
	/// </summary>
	private void ConfirmBuySkin()
	{
		_loading = true;
		confirmPanel.HideButtons();
		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, confirmPanel.gameObject, 1f, 11000, 0);
		}
		// Both handlers are removed in OnBuySkinRequestFinished or in Close.
		AM.API.User.OnBadConnection += HandleOnBuySkinBadConnection;
		AM.API.SkinsShop.OnBuySkinRequestFinished += OnBuySkinRequestFinished;
		AM.API.SkinsShop.RequestBuySkin(currentSkin.skin.id, false);
	}

	/// <summary>
	/// Sends currentSkin to the market; only the result handler is subscribed, and it removes
	/// itself.
	/// </summary>
	private void ConfirmSendSkinToMarket()
	{
		_loading = true;
		confirmMarketPanel.HideButtons();
		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, confirmPanel.gameObject, 1f, 11000, 0);
		}
		AM.API.SkinsShop.OnMarketSubmitRequestFinished += OnMarketSubmitRequestFinished;
		AM.API.SkinsShop.RequestMarketSubmit(currentSkin.skin.id);
	}

	/// <summary>
	/// On failure shows the error in the market panel, or opens the missing-coins popup for error
	/// 10802; on success refreshes resources, closes this popup and opens the sent-to-market popup.
	/// </summary>
	private void OnMarketSubmitRequestFinished(APIJSON.GLOBAL.BaseMessage message)
	{
		AM.API.SkinsShop.OnMarketSubmitRequestFinished -= OnMarketSubmitRequestFinished;
		bool closeNGUIPanel = false;
		// Status 0 means failure; any other status is handled as success.
		if (message.status == 0)
		{
			// This error code opens MissingAMCoinPopup instead of writing the message, and the
			// panel is closed without the flag that the other errors set.
			if (message.errorCode == 10802)
			{
				MissingAMCoinPopup.OpenPopup();
				closeNGUIPanel = false;
			}
			else
			{
				confirmMarketPanel.errorLabel.color = API_AM_Info._negativeFigureColor;
				confirmMarketPanel.errorLabel.text = message.fullErrorMessage;
				confirmMarketPanel.unlock.gameObject.SetActive(false);
				closeNGUIPanel = true;
			}
			_loading = false;
		}
		else
		{
			confirmMarketPanel.unlock.gameObject.SetActive(false);
			confirmMarketPanel.errorLabel.color = API_AM_Info._positiveFigureColor;
			confirmMarketPanel.errorLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/BuyDone", true, 0, true, false, null, null);
			ResourcesUpdater.UpdateResources();
			// On success this popup is closed before the sent-to-market popup opens with the
			// skin's name, picture and aircraft name.
			AMPopupManager.ClosePopup();
			SentSkinToMarketPopup.instance.Open(currentSkin.skin.name, currentSkin.skin.picture, (currentAircraft.name == null) ? string.Empty : currentAircraft.name.text);
		}
		confirmMarketPanel.CloseWithArgs(closeNGUIPanel);
		if (_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
	}

	/// <summary>
	/// Handles the purchase reply: errors are shown like in the market handler; success updates the
	/// bought tile in place and then reloads the skin list.
	/// </summary>
	private void OnBuySkinRequestFinished(APIJSON.GLOBAL.BaseMessage message)
	{
		AM.API.User.OnBadConnection -= HandleOnBuySkinBadConnection;
		AM.API.SkinsShop.OnBuySkinRequestFinished -= OnBuySkinRequestFinished;
		bool closeNGUIPanel = false;
		if (message.status == 0)
		{
			if (message.errorCode == 10802)
			{
				MissingAMCoinPopup.OpenPopup();
				closeNGUIPanel = false;
			}
			else
			{
				confirmPanel.errorLabel.color = API_AM_Info._negativeFigureColor;
				confirmPanel.errorLabel.text = message.fullErrorMessage;
				confirmPanel.DescriptionLabel.gameObject.SetActive(false);
				closeNGUIPanel = true;
			}
			_loading = false;
		}
		else
		{
			// Success text appears in the panel's error label, coloured as positive.
			confirmPanel.DescriptionLabel.gameObject.SetActive(false);
			confirmPanel.errorLabel.color = API_AM_Info._positiveFigureColor;
			confirmPanel.errorLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/BuyDone", true, 0, true, false, null, null);
			ResourcesUpdater.UpdateResources();
			// Rewires the bought tile to the apply flow at once, before the full list reload
			// replaces it.
			RefreshCurrentSkin();
			_loading = false;
			// _loading is cleared first so the reload coroutine can start on its next check.
			StartCoroutine(RefreshSkinListWhenAvaliable());
		}
		// The panel closes in both cases; the argument is only true for errors other than the
		// missing-coins one.
		confirmPanel.CloseWithArgs(closeNGUIPanel);
		if (_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
	}

	/// <summary>
	/// Waits until no request holds _loading, then one more frame, before reloading the skin list,
	/// so the reload is never dropped by RefreshSkinList's _loading check.
	/// </summary>
	private IEnumerator RefreshSkinListWhenAvaliable()
	{
		while (_loading)
		{
			yield return null;
		}
		yield return null;
		RefreshSkinList();
	}

	/// <summary>
	/// Re-initialises a just-bought tile in place: its buy and container buttons now open the
	/// owned-livery popup, and by default the aircraft selector is shown.
	/// </summary>
	private void RefreshCurrentSkin(bool displayPopupAfterBuy = true)
	{
		SkinsShopSkin tmpSkin = currentSkin;
		bool isPainterGift = tmpSkin.skin.from == API_AM_Info._id_player.ToString() && arePainterSkinsFree;
		// Init is called again so the tile redraws with its current free state before Buy updates
		// it.
		tmpSkin.Init(tmpSkin.skin, isPainterGift);
		tmpSkin.Buy();
		// Clearing the click lists removes the buy-panel delegates that LoadNextSkins added.
		tmpSkin.buyButton.onClick.Clear();
		tmpSkin.containerButton.onClick.Clear();
		EventDelegate.Add(tmpSkin.buyButton.onClick, delegate
		{
			OpenApplyPanel(tmpSkin);
		});
		EventDelegate.Add(tmpSkin.containerButton.onClick, delegate
		{
			OpenApplyPanel(tmpSkin);
		});

		// Same delete-button rule as in LoadNextSkins: only for this player's own skins that have
		// not been purchased.
		if (tmpSkin.skin.from == API_AM_Info._id_player.ToString() && !tmpSkin.skin.purchased)
		{
			tmpSkin.GetComponent<SkinsShopSkin>().deleteButton.gameObject.SetActive(true);
			EventDelegate.Add(tmpSkin.GetComponent<SkinsShopSkin>().deleteButton.onClick, delegate
			{
				OpenDeletePanel(tmpSkin.GetComponent<SkinsShopSkin>());
			});
		}
		// The owned-livery popup is filled silently and jumps straight to choosing aircraft for
		// the livery.
		if (displayPopupAfterBuy)
		{
			PopupSkinAlreadyOwned.SetSilently(this, tmpSkin.skin);
			PopupSkinAlreadyOwned.DisplayAircraftSelector(true);
		}
		// Both grids are repositioned because the tile may have changed size.
		StartCoroutine(RefreshAircraftsGrid());
		StartCoroutine(RefreshSkinsGrid());
	}

	/// <summary>
	/// Clears the aircraft grid and requests the list again with the current filters; ignored while
	/// a request is running.
	/// </summary>
	private void RefreshAircraftsList()
	{
		if (!_loading)
		{
			aircraftsScrollView.ResetPosition();
			// Resetting aircraftId means the rebuilt grid highlights "all aircraft".
			ClearGrid(aircrafts);
			aircraftId = -1;
			_loading = true;
			AM.API.User.OnBadConnection += HandleOnAircraftsBadConnection;
			AM.API.SkinsShop.OnAircraftsRequestFinished += OnAircraftsRequestFinished;
			resetAircraftsScrollview = true;
			if (_indicator == null)
			{
				_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, base.gameObject, 1f, 11000, 0);
			}
			AM.API.SkinsShop.RequestAircrafts(playerOnly, filterAircrafts, typeAircrafts);
		}
	}

	/// <summary>
	/// Clears the skin tiles and requests page 1 again; ignored while loading, which is why callers
	/// that may collide use RefreshSkinListWhenAvaliable.
	/// </summary>
	private void RefreshSkinList()
	{
		if (!_loading)
		{
			ClearGrid(skins);
			page = 1;
			if (_indicator == null)
			{
				_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, base.gameObject, 1f, 11000, 0);
			}
			_loading = true;
			resetSkinsScrollview = true;
			AM.API.User.OnBadConnection += HandleOnSkinsBadConnection;
			AM.API.SkinsShop.OnSkinsRequestFinished += OnSkinsRequestFinished;
			AM.API.SkinsShop.RequestSkins(page, aircraftId, ownedAircraftIds, skinOwner, typeAircrafts, onlyFree, search, filterSkins);
		}
	}

	/// <summary>
	/// Sends the apply request for currentSkin with the select-all toggle and the aircraft ids
	/// chosen in the plane selector.
	/// </summary>
	private void ConfirmApply()
	{
		_loading = true;
		skinsShopChoseSkinForPlane.HideButtons();
		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, skinsShopChoseSkinForPlane.gameObject, 1f, 11000, 0);
		}
		AM.API.User.OnBadConnection += HandleOnApplySkinBadConnection;
		AM.API.SkinsShop.OnApplySkinRequestFinished += OnApplySkinRequestFinished;
		// With the select-all toggle on, the selected ids are still sent along with it.
		AM.API.SkinsShop.RequestApplySkin(currentSkin.skin.id, skinsShopChoseSkinForPlane.selectAllToggle.value, skinsShopChoseSkinForPlane.idsSelected);
	}

	/// <summary>
	/// Shows the server error or a success message, then closes the plane selector and unlocks the
	/// popup in both cases.
	/// </summary>
	private void OnApplySkinRequestFinished(APIJSON.GLOBAL.BaseMessage message)
	{
		AM.API.User.OnBadConnection -= HandleOnApplySkinBadConnection;
		AM.API.SkinsShop.OnApplySkinRequestFinished -= OnApplySkinRequestFinished;
		if (message.status == 0)
		{
			skinsShopChoseSkinForPlane.errorLabel.color = API_AM_Info._negativeFigureColor;
			skinsShopChoseSkinForPlane.errorLabel.text = message.fullErrorMessage;
		}
		else
		{
			skinsShopChoseSkinForPlane.errorLabel.color = API_AM_Info._positiveFigureColor;
			confirmPanel.errorLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/SkinApplied", true, 0, true, false, null, null);
		}
		// The selector closes whatever the result, so an error message is only visible until Close
		// hides it.
		skinsShopChoseSkinForPlane.Close();
		_loading = false;
		if (_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
	}

	private void HandleOnAircraftsBadConnection()
	{
		new Hashtable
		{
			{
				"Request",
				"SkinsShopAircrafts"
			},
			{
				"playerOnly",
				playerOnly
			},
			{
				"orderBy",
				filterAircrafts
			}
		};
	}

	private void HandleOnSkinsBadConnection()
	{
		new Hashtable
		{
			{
				"Request",
				"SkinsShopSkins"
			},
			{
				"aircarftId",
				aircraftId
			},
			{
				"orderBy",
				filterSkins
			}
		};
	}

	private void HandleOnBuySkinBadConnection()
	{
		new Hashtable
		{
			{
				"Request",
				"SkinsShopBuySkin"
			},
			{
				"skinID",
				currentSkin.skin.id
			}
		};
	}

	private void HandleOnApplySkinBadConnection()
	{
		new Hashtable
		{
			{
				"Request",
				"SkinsShopApplySkin"
			},
			{
				"skinID",
				currentSkin.skin.id
			},
			{
				"selectAll",
				skinsShopChoseSkinForPlane.selectAllToggle.value
			},
			{
				"ids",
				skinsShopChoseSkinForPlane.idsSelected
			}
		};
	}

	/// <summary>
	/// Removes the connection and request handlers so a reply arriving after closing does not
	/// update this popup.
	/// </summary>
	public override void Close()
	{
		base.Close();
		// Removing a handler that is not subscribed has no effect, so all of them can be removed
		// whatever state the popup is in.
		AM.API.User.OnBadConnection -= HandleOnAircraftsBadConnection;
		AM.API.User.OnBadConnection -= HandleOnSkinsBadConnection;
		AM.API.User.OnBadConnection -= HandleOnBuySkinBadConnection;
		AM.API.User.OnBadConnection -= HandleOnApplySkinBadConnection;
		AM.API.SkinsShop.OnAircraftsRequestFinished -= OnAircraftsRequestFinished;
		AM.API.SkinsShop.OnSkinsRequestFinished -= OnSkinsRequestFinished;
		AM.API.SkinsShop.OnBuySkinRequestFinished -= OnBuySkinRequestFinished;
		AM.API.SkinsShop.OnApplySkinRequestFinished -= OnApplySkinRequestFinished;
		AM.API.SkinsShop.OnRemoveSkinRequestFinished -= OnRemoveSkinFinished;
	}

	/// <summary>
	/// Filter handler listeners are released only when the object is destroyed, not on Close.
	/// </summary>
	private void OnDestroy()
	{
		aircraftsResultsFilterHandler.RemoveListeners();
		skinsFilterHandler.RemoveListeners();
	}

	public override void ReturnButtonUse()
	{
		AMPopupManager.ClosePopup();
	}

	/// <summary>
	/// Opens the shop on its AM coins category.
	/// </summary>
	public void OpenAMCoinShop()
	{
		Hashtable hash = new Hashtable
		{
			{
				"catName",
				"amcoins"
			}
		};
		PopupOpener.HashOpenShop(hash, false, false, true, true);
	}

	/// <summary>
	/// Chooses the non-painter owner mode from the two source toggles, then reloads everything for
	/// it.
	/// </summary>
	public void SetZendaraModeSkinList()
	{
		// With community liveries shown and nothing loading, the owner is the combined value when
		// the second source is on too, otherwise market only; if this test fails and the second
		// source is on, the owner is that source alone.
		if (showCommunityLiveries && !_loading)
		{
			if (showZendaraLiveries)
			{
				skinOwner = "marketAndZendara";
			}
			else
			{
				skinOwner = "market";
			}
		}
		else if (showZendaraLiveries)
		{
			skinOwner = "zendara";
		}
		// The reload runs even if skinOwner did not change.
		LoadNewMode();
	}

	/// <summary>
	/// Switches to painter mode and reloads, leaving the free-only view; ignored while loading.
	/// </summary>
	public void SetPainterModeSkinList()
	{
		if (!_loading)
		{
			skinOwner = "painter";
			onlyFree = false;
			LoadNewMode();
		}
	}

	/// <summary>
	/// Applies a new owner mode: title, header and buttons first, then the aircraft list, then the
	/// skin list once that request has unlocked.
	/// </summary>
	private void LoadNewMode()
	{
		SetPopupTitle();
		ChangeHeader(skinOwner);
		ChangeButtonsState(skinOwner);
		aircraftId = -1;
		RefreshAircraftsList();
		// The skin reload waits for _loading, which RefreshAircraftsList has just set.
		StartCoroutine(RefreshSkinListWhenAvaliable());
	}

	/// <summary>
	/// Shows the active mode by pressing exactly one of the two mode buttons.
	/// </summary>
	private void ChangeButtonsState(string skinOwner)
	{
		if (skinOwner == "painter")
		{
			PainterLiveriesButton.state = UIButtonColor.State.Pressed;
			PublicLiveriesButton.state = UIButtonColor.State.Normal;
		}
		else
		{
			PainterLiveriesButton.state = UIButtonColor.State.Normal;
			PublicLiveriesButton.state = UIButtonColor.State.Pressed;
		}
	}

	/// <summary>
	/// Points the search-failed button at the other mode: from painter to the non-painter list,
	/// from any other mode to painter.
	/// </summary>
	public void ChangeSearchFailedPanel(string skinOwner)
	{
		SearchFailedCategoryButton.onClick.Clear();
		if (skinOwner == "painter")
		{
			EventDelegate.Add(SearchFailedCategoryButton.onClick, delegate
			{
				SetZendaraModeSkinList();
			});
		}
		else
		{
			EventDelegate.Add(SearchFailedCategoryButton.onClick, delegate
			{
				SetPainterModeSkinList();
			});
		}
	}

	public void OpenPainterIfAvailable()
	{
		ExternalAppDeepLinkingManager.Instance.OpenPainter();
	}

	/// <summary>
	/// Toggles community liveries, but only while the second source is shown, so the two toggles
	/// can never both be off.
	/// </summary>
	public void ChangeStateCommunityLiveries()
	{
		if (!_loading && showZendaraLiveries)
		{
			showCommunityLiveries = !showCommunityLiveries;
			CommunityLiveriesCheck.SetActive(showCommunityLiveries);
			SetZendaraModeSkinList();
		}
	}

	/// <summary>
	/// Mirror of ChangeStateCommunityLiveries: the second source can only be switched while
	/// community liveries are shown.
	/// </summary>
	public void ChangeStateZendaraLiveries()
	{
		if (!_loading && showCommunityLiveries)
		{
			showZendaraLiveries = !showZendaraLiveries;
			ZendaraLiveriesCheck.SetActive(showZendaraLiveries);
			SetZendaraModeSkinList();
		}
	}
}
