/*
 * A popup that lists the player's hubs and, for a chosen hub, its lines, both fetched from the
 * server. Init subscribes to the hub and line responses and asks for hubs. OnHubsRequestFinished
 * builds one entry per hub, and clicking an entry runs OpenHubDetails, which copies that entry as
 * a header, slides the container sideways and requests page 1 of its lines. OnLinesRequestFinished
 * builds the line rows: it appends them when a pull-up drag set loadingNextPage, and replaces them
 * after a sort, a search or a pull-down refresh. A line's options button offers buy, schedule or
 * rate, and a side panel sells the hub after fetching its price and letting the player pick a hub
 * to receive its aircraft.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using APIJSON.LINE;
using APIJSON.HUBS;
using I2.Loc;
using System;
using SimpleJSON;

public class LignesListUpdater : AMPopup
{
	public GameObject hubsRoot; // panel horizontale contenant les hubs
	public GameObject linesRoot; // panel contenant les lignes
	[SerializeField]
	private GameObject prefabHub, prefabLine;

	/// <summary>
	/// Hub entries and line rows built from the last responses. UnPopulate destroys the objects of
	/// both lists.
	/// </summary>
	public List<GameObject> hubs;
	public List<GameObject> lines;

	/// <summary>
	/// Number of hubs in the last hubs response. The sell panel loops up to this count over hubs,
	/// so the two must match.
	/// </summary>
	private int nbHubs;

	public GameObject hubContainer;
	[SerializeField]
	private GameObject containerHubsLines;
	/// <summary>
	/// True while a hub's lines are shown. The sell button is only revealed while it is true.
	/// </summary>
	private bool hubDetailOpen;
	/// <summary>
	/// Tells HandleOnBadConnection whether the pending request was for hubs or for lines.
	/// </summary>
	private bool loadingHubs;
	/// <summary>
	/// Server id of the hub whose lines are shown. Every lines request and both sell-hub calls use
	/// it.
	/// </summary>
	private int hubId;
	/// <summary>
	/// Saved data of the opened hub, serialized for the agenda popup in GoToSchedule.
	/// </summary>
	public Hubs lastHub;
	/// <summary>
	/// Set in Start. StartAfterReset works through it.
	/// </summary>
	private static LignesListUpdater instance;
	/// <summary>
	/// When true, the hubs response opens the hub whose airport id equals lastHubId, and the lines
	/// response types searchString into the search box.
	/// </summary>
	private bool fromFlight;
	private int lastHubId;
	private string searchString;
	private void Start()
	{
		instance = this;
	}

	[SerializeField]
	private GameObject hubNamePrefab;
	[SerializeField]
	private GameObject popupList;
	[SerializeField]
	private GameObject buyPlaneButton;
	[SerializeField]
	private GameObject scheduleButton;
	[SerializeField]
	private GameObject ratingButton;
	public GameObject lastLineClicked;
	[SerializeField]
	private UnityEngine.GameObject _btnList, _languetteHambMenu;
	[SerializeField]
	private UnityEngine.GameObject sellHubButton, sellHubPanel, hubGrid;
	/// <summary>
	/// Hub that will receive the sold hub's aircraft. It defaults to the first other hub listed in
	/// the sell panel.
	/// </summary>
	private int currentHubIdToMoveAircrafts;
	/// <summary>
	/// Pages are 1-based. A next page is asked only while actualPage is below pageCount, which the
	/// last lines response set.
	/// </summary>
	private int actualPage = 1;
	private int pageCount;
	/// <summary>
	/// Sort key sent with each lines request. Sort_OnOrderClicked replaces it.
	/// </summary>
	private string orderby = "iataAsc";
	/// <summary>
	/// Copy of the clicked hub entry shown above the lines. Its collider stays off until lines
	/// arrive.
	/// </summary>
	private GameObject hub;
	/// <summary>
	/// Set when a pull-up asks for another page, so that OnLinesRequestFinished appends rows
	/// instead of replacing them.
	/// </summary>
	private bool loadingNextPage;
	/// <summary>
	/// Line names keyed by row index, the same number that names each row object.
	/// </summary>
	Dictionary<int, string> _lineNames;




	/// <summary>
	/// Wires the search box, the sell panel buttons and the close button, and subscribes to sort
	/// clicks. Loaders spawned on _loadingContainer are parented to this popup.
	/// </summary>
	public override void SetParameters()
	{
		base.SetParameters();
		_loadingContainer = this.gameObject;

		EventDelegate.Add(_btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().onChange, OnResearchChange);
		EventDelegate.Add(sellHubButton.GetComponent<UIEventTrigger>().onClick, OpenSellHubPanel);
		EventDelegate.Add(sellHubPanel.transform.Find("Error/CancelButton").GetComponent<UIEventTrigger>().onClick, CloseSellHubPanel);
		EventDelegate.Add(sellHubPanel.transform.Find("ReadyToSell/CancelButton").GetComponent<UIEventTrigger>().onClick, CloseSellHubPanel);
		EventDelegate.Add(sellHubPanel.transform.Find("ReadyToSell/ValidationButton").GetComponent<UIEventTrigger>().onClick, SellHubConfirm);
		EventDelegate.Add(this.transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate { AMPopupManager.ClosePopup(); });
		// Close removes this subscription again.
		Sort.OnOrderClicked += Sort_OnOrderClicked;
	}



	/// <summary>
	/// A new order restarts at page 1. Rows are destroyed at once, and the request keeps the
	/// current search text.
	/// </summary>
	void Sort_OnOrderClicked(string sortMode)
	{
		actualPage = 1;
		orderby = sortMode;
		foreach (GameObject g in lines)
		{
			DestroyImmediate(g);
		}
		lines.Clear();

		AM.API.Lines.RequestLines(hubId, actualPage, orderby, _btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().value);
	}


	/// <summary>
	/// Subscribes the hub and line handlers and asks for hubs. The outer container is sprung back
	/// to the hubs view and may only scroll vertically.
	/// </summary>
	public override void Init()
	{
		base.Init();
		_loading = true;
		if (_indicator == null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject, 1.0f, 11000);
		fromFlight = false;
		BugHandler.SetCurrentPosition("Liste des hubs(Liste des Lignes)");
		AM.API.Lines.ClearLinesRequestEvent();
		AM.API.Hubs.OnHubsRequestFinished += OnHubsRequestFinished;
		AM.API.Lines.OnLinesRequestFinished += OnLinesRequestFinished;
		API_AM_Info.readyToOpenPopup = false;
		SpringPanel.Begin(containerHubsLines, new Vector3(0, 0, 0), 100);
		containerHubsLines.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
		AM.API.Hubs.RequestHubs();
		loadingHubs = true;

		// Removing before adding keeps a single subscription to each drag event when Init runs
		// again.
		linesRoot.GetComponent<UIScrollView>().onDragFinished -= OnDragFinished;
		linesRoot.GetComponent<UIScrollView>().onDragFinished += OnDragFinished;

		linesRoot.GetComponent<UIScrollView>().onDragStarted -= OnDragStarted;
		linesRoot.GetComponent<UIScrollView>().onDragStarted += OnDragStarted;

		AM.API.User.OnBadConnection += HandleOnBadConnection;
	}

	/// <summary>
	/// Runs after a hub sale. It destroys the entries, resubscribes (removing first keeps one
	/// subscription each) and asks for hubs again behind a loader.
	/// </summary>
	private void Reload()
	{
		UnPopulate();
		// Assignation for ErrorHandler event
		fromFlight = false;
		BugHandler.SetCurrentPosition("Liste des hubs(Liste des Lignes)");
		AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
		AM.API.Lines.OnLinesRequestFinished -= OnLinesRequestFinished;
		AM.API.Hubs.OnHubsRequestFinished += OnHubsRequestFinished;
		AM.API.Lines.OnLinesRequestFinished += OnLinesRequestFinished;
		API_AM_Info.readyToOpenPopup = false;
		_loading = true;
		SpringPanel.Begin(containerHubsLines, new Vector3(0, 0, 0), 100);
		containerHubsLines.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
		if (_indicator != null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this._loadingContainer, 1.0f, 11000);
		if (_indicator == null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this._loadingContainer, 1.0f, 11000);
		AM.API.Hubs.RequestHubs();
		loadingHubs = true;
	}


	/// <summary>
	/// Starting a drag hides the line options menu and releases its button, so the menu does not
	/// stay over rows that move.
	/// </summary>
	private void OnDragStarted()
	{
		popupList.SetActive(false);
		if (lastLineClicked != null)
		{
			lastLineClicked.GetComponent<LineInfo>().moreOptionsButton.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
		}
		lastLineClicked = null;
	}



	/// <summary>
	/// Acts only while a SpringPanel is pulling the list back, that is after the list was dragged
	/// beyond one of its ends.
	/// </summary>
	private void OnDragFinished()
	{
		if (linesRoot.GetComponent<SpringPanel>().enabled)
		{
			// A target above the current position means the list was dragged down past its top. A
			// pull of more than 50 units (100 in HD) reloads page 1.
			if (linesRoot.GetComponent<SpringPanel>().target.y > linesRoot.transform.localPosition.y)
			{
				if (linesRoot.GetComponent<SpringPanel>().target.y - linesRoot.transform.localPosition.y > (AMTools.isHD ? 100 : 50))
				{
					foreach (GameObject g in lines)
					{
						DestroyImmediate(g);
					}
					lines.Clear();
					actualPage = 1;
					SpringPanel.Begin(linesRoot, Vector3.zero, 100);
					if (_indicator == null)
						_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this._loadingContainer, 1.0f, 11000);

					// With pullToRefresh, the header and hubId are kept, so only the lines of the
					// same hub are asked for again.
					OpenHubDetails(null, true);
				}
			}
			// Dragged up past the bottom, with no loader on screen and pages left: the next page
			// is requested and appended. The loader check stops a second request from starting
			// while one is still showing.
			if (linesRoot.GetComponent<SpringPanel>().target.y < linesRoot.transform.localPosition.y
			    && _indicator == null
				&& actualPage < pageCount)
			{
				Debug.Log("Loading next planes");
				
				actualPage++;
				loadingNextPage = true;
				AM.API.Lines.RequestLines(hubId, actualPage, orderby, _btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().value);
				// The spring is stopped so the list stays where it is while the page loads.
				linesRoot.GetComponent<SpringPanel>().enabled = false;
				if (_indicator == null)
					_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this._loadingContainer, 1.0f, 11000);
			}
		}
	}

	/// <summary>
	/// Builds the retry description for the error handler. A hubs failure asks for the hubs again,
	/// and a lines failure carries hub, page and order so the same page can be asked again.
	/// </summary>
	void HandleOnBadConnection()
	{
		ErrorHandler eh = MainRouter.ErrorHandler;
		Hashtable ht = new Hashtable();

		if (loadingHubs)
		{
			ht.Add("Request", "LinesHubs");
		}

		else
		{
			ht.Add("Request", "LinesOnly");
			ht.Add("hubId", hubId);
			ht.Add("page", actualPage);
			ht.Add("orderby", orderby);
		}

		eh.OpenError(ht);
	}

	/// <summary>
	/// The build is passed to CallBackFunction together with the objects it relies on, each under a
	/// readable name.
	/// </summary>
	private void OnHubsRequestFinished(HubsRequest hubsRequest)
	{
		AMTools.CallBackFunction<NullReferenceException>("LignesListUpdater.OnHubsRequestFinished", this.gameObject, new Dictionary<string, object>() {
			{"hubsRoot", hubsRoot},
			{"hubsRoot.transform.GetChild (0)", hubsRoot.transform.GetChild(0)},
			{"hubsRoot.GetComponentInChildren<UIGrid> ()", hubsRoot.GetComponentInChildren<UIGrid>()}
		}, () => {
			// Earlier entries are destroyed first, so a repeated response does not leave old hubs
			// in the list.
			UnPopulate();
			nbHubs = hubsRequest.hubs.Length;
			Debug.Log("Creating " + nbHubs + " Hubs");
			hubs = new List<GameObject>();
			GameObject hubToOpen = null;

			if (nbHubs >= 1)
			{
				for (int i = 0; i < nbHubs; i++)
				{
					GameObject g = NGUITools.AddChild(hubsRoot.transform.GetChild(0).gameObject, prefabHub);
					g.transform.localScale = new Vector3(1, 1, 1);
					g.GetComponent<HubInfo>().PopulateInfos(hubsRequest.hubs[i]);
					Debug.Log("Current Hub readed:" + g.GetComponent<HubInfo>().GetAirportID());
					// When returning from a flight, the entry whose airport matches lastHubId is
					// kept and opened after the loop.
					if (fromFlight && g.GetComponent<HubInfo>().GetAirportID() == lastHubId)
					{
						hubToOpen = g;
					}
					// The delegate is bound by method name with the entry as its first parameter.
					// A click opens that hub, and pullToRefresh keeps its default of false.
					EventDelegate ed = new EventDelegate(this, "OpenHubDetails");
					ed.parameters[0].value = g;
					EventDelegate.Add(g.GetComponent<UIEventTrigger>().onClick, ed);
					hubs.Add(g);
				}
			}
			hubsRoot.GetComponentInChildren<UIGrid>().Reposition();
			_loading = false;
			// When a hub is opened, the loader stays and the lines response removes it. Otherwise
			// the loader ends here.
			if (fromFlight && hubToOpen != null)
			{
				OpenHubDetails(hubToOpen);
			}
			else if (_indicator != null)
			{
				AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
			}
		});
	}

	/// <summary>
	/// With a sender, shows that hub: it clears the header slot, copies the entry there, slides the
	/// container to the lines view and takes hubId from the entry. With pullToRefresh, sender may
	/// be null: the current hub is kept and only page 1 is asked for again, and sender is read only
	/// when pullToRefresh is false.
	/// </summary>
	private void OpenHubDetails(GameObject sender = null, bool pullToRefresh = false)
	{
		hubDetailOpen = true;
		BugHandler.SetCurrentPosition("Liste des lignes");
		if (!pullToRefresh)
		{
			foreach (Transform child in hubContainer.transform)
			{
				Destroy(child.gameObject);
			}
		}

		// Rows are destroyed before the request, so the first page replaces them.
		if (lines != null)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				Destroy(lines[i]);
			}
			lines.Clear();
		}
		_loading = true;
		linesRoot.SetActive(true);
		SpringPanel.Begin(linesRoot, Vector3.zero, 100);
		actualPage = 1;
		
		Debug.Log("Opening Hub detail");




		// These HD components are destroyed on the original list entry itself, before it is
		// copied, so neither the entry nor the copy carries them. In HD, the child positions of
		// the copy are halved by hand further down instead.
		if (!pullToRefresh)
		{
			foreach (PositionHD t in sender.GetComponentsInChildren<PositionHD>())
			{
				DestroyImmediate(t);
			}
			foreach (HDAtlasSwitcher t in sender.GetComponentsInChildren<HDAtlasSwitcher>())
			{
				DestroyImmediate(t);
			}
			foreach (SlicedHD t in sender.GetComponentsInChildren<SlicedHD>())
			{
				DestroyImmediate(t);
			}
			foreach (TextureHD t in sender.GetComponentsInChildren<TextureHD>())
			{
				DestroyImmediate(t);
			}
			foreach (BoxColliderHD t in sender.GetComponentsInChildren<BoxColliderHD>())
			{
				DestroyImmediate(t);
			}
			foreach (HDFont t in sender.GetComponentsInChildren<HDFont>())
			{
				DestroyImmediate(t);
			}
			foreach (AnchorHD t in sender.GetComponentsInChildren<AnchorHD>())
			{
				DestroyImmediate(t);
			}
			foreach (WidgetHD t in sender.GetComponentsInChildren<WidgetHD>())
			{
				DestroyImmediate(t);
			}
			// The copy becomes the header. Its tween and spring are removed, it sits at y 290 (145
			// outside HD), a click on it goes back to the hubs, child 4's sprite is swapped, and
			// its collider stays off until the lines arrive.
			hub = NGUITools.AddChild(hubContainer, sender);
			if (hub.GetComponent<TweenScale>() != null)
				DestroyImmediate(hub.GetComponent<TweenScale>());
			if (hub.GetComponent<SpringPosition>() != null)
				DestroyImmediate(hub.GetComponent<SpringPosition>());
			if (AMTools.isHD)
				hub.transform.localPosition = new Vector3(0, 290, 0);
			else
				hub.transform.localPosition = new Vector3(0, 145, 0);
			hub.GetComponent<UIEventTrigger>().onClick.Clear();
			EventDelegate.Add(hub.GetComponent<UIEventTrigger>().onClick, BackToHubs);
			hub.transform.GetChild(4).GetComponentInChildren<UISprite>().spriteName = "bg_hub_pictoGAUCHE";
			hub.GetComponent<BoxCollider>().enabled = false;
			// Custom movement with a zero vector keeps the outer scroll view still while lines are
			// shown.
			containerHubsLines.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Custom;
			containerHubsLines.GetComponent<UIScrollView>().customMovement = Vector2.zero;
			linesRoot.GetComponent<UIScrollView>().ResetPosition();
			if (AMTools.isHD)
			{
				foreach (Transform child in hub.transform)
				{
					child.localPosition = child.localPosition / 2;
				}
			}

		}

		if (!pullToRefresh)
		{
			if (AMTools.isHD)
			{
				// Slides the container one page to the left: -1780 in HD, -890 otherwise, the HD
				// figure being twice the other.
				SpringPanel.Begin(containerHubsLines, new Vector3(-1780, 0, 0), 10f);
			}
			else
			{
				SpringPanel.Begin(containerHubsLines, new Vector3(-890, 0, 0), 10f);
			}
			
			hubId = int.Parse(sender.GetComponent<HubInfo>().GetID().ToString());
			// Kept so that GoToSchedule can pass this hub to the agenda.
			lastHub = sender.GetComponent<HubInfo>().hubSave;
		
		}
		// From here on, a connection failure is reported as a lines failure.
		loadingHubs = false;
		// Page 1 is asked with an empty search, whatever the search box holds.
		AM.API.Lines.RequestLines(hubId, actualPage, orderby, string.Empty);
		// A loader already on screen, from the hubs load or a pull, is kept, and the lines
		// response removes it.
		if (_indicator == null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, linesRoot, 1.0f, 11000);
	}

	/// <summary>
	/// Drops the hub, line, connection and sort subscriptions and destroys the entries. The drag
	/// handlers stay attached, and Init's remove-then-add keeps them single.
	/// </summary>
	public override void Close()
	{
		fromFlight = false;
		BugHandler.SetCurrentPosition("Liste des hubs(Liste des Lignes)");
		AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
		AM.API.Lines.OnLinesRequestFinished -= OnLinesRequestFinished;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		Sort.OnOrderClicked -= Sort_OnOrderClicked;
		UnPopulate();
	}

	/// <summary>
	/// Answer to GetHubPrices. On success, each other hub becomes a choice for receiving the
	/// aircraft, the first one preselected, and the opened hub supplies the sell price shown on the
	/// validation button. On failure, the server's fullErrorMessage is shown, or message when that
	/// is empty. The handler unsubscribes itself, so each opening of the panel takes one answer.
	/// </summary>
	void AM_API_Hubs_OnGetHubPricesFinished(SimpleJSON.JSONNode json)
	{
		if (json["status"].AsInt == 1)
		{
			sellHubPanel.transform.Find("ReadyToSell").gameObject.SetActive(true);
			bool isFirst = true;
			int x = 0;

			for (int i = 0; i < nbHubs; i++)
			{
				HubInfo hub = hubs[i].GetComponent<HubInfo>();
				if (hubId != hub.GetID())
				{
					// The last two characters of the displayed hub name are cut off before use.
					string hubName = hub.nameHub.text.Remove(hubs[i].GetComponent<HubInfo>().nameHub.text.Length - 2);

					// Set select to first hub available
					if (isFirst)
					{
						sellHubPanel.transform.Find("ReadyToSell/HubSelection/Closed/SELECTION").GetComponent<UILabel>().text = hubName;
						isFirst = false;
						currentHubIdToMoveAircrafts = hub.GetID();
					}

					if (hubs[i].GetComponent<HubInfo>().GetID() != hubId)
					{
						GameObject g = NGUITools.AddChild(hubGrid, hubNamePrefab);
						g.GetComponent<UILabel>().text = hubName;
						// x counts only the listed hubs, so rows 0, 2, 4 … show their background
						// for alternating stripes.
						if (x % 2 == 0)
						{
							g.transform.GetChild(0).gameObject.SetActive(true);
						}
						EventDelegate ed = new EventDelegate(this, "SetCurrentHubToMoveAircrafts");
						// Hub id and name become the two arguments of
						// SetCurrentHubToMoveAircrafts.
						ed.parameters[0].value = hub.GetID();
						ed.parameters[1].value = hubName;
						EventDelegate.Add(g.GetComponent<UIEventTrigger>().onClick, ed);
						x++;
					}
				}
				else
				{
					string text = ScriptLocalization.Get("Popup/PopupListeLignes/SellHubPanel/ValidationButton");
					text = text.Replace("#PRICE", AMTools.FormatNumberWithSpace(json["prices"]["totalSellPrice"].AsDouble, false, false));

					sellHubPanel.transform.Find("ReadyToSell/ValidationButton/Label").GetComponent<UILabel>().text = text;
				}
			}

			hubGrid.GetComponent<UIGrid>().Reposition();
		}
		else
		{
			sellHubPanel.transform.Find("Error").gameObject.SetActive(true);
			sellHubPanel.transform.Find("Error").GetComponent<UILabel>().text = !string.IsNullOrEmpty(json["fullErrorMessage"].Value) ? json["fullErrorMessage"].Value : json["message"].Value;
		}

		if (_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
		AM.API.Hubs.OnGetHubPricesFinished -= AM_API_Hubs_OnGetHubPricesFinished;
	}




	/// <summary>
	/// Subscribes before asking so the answer is not missed. Both panel states stay hidden behind a
	/// loader until it arrives.
	/// </summary>
	private void OpenSellHubPanel()
	{
		AM.API.Hubs.OnGetHubPricesFinished += AM_API_Hubs_OnGetHubPricesFinished;
		AM.API.Hubs.GetHubPrices(hubId.ToString());
		sellHubPanel.SetActive(true);
		sellHubPanel.GetComponent<TweenScale>().PlayForward();
		sellHubPanel.transform.Find("Error").gameObject.SetActive(false);
		sellHubPanel.transform.Find("ReadyToSell").gameObject.SetActive(false);
		_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, sellHubPanel, 1.0f, 11000);
	}

	/// <summary>
	/// Records the receiving hub, writes its name into the selector and closes the dropdown.
	/// </summary>
	private void SetCurrentHubToMoveAircrafts(int hubId, string nameHub)
	{
		currentHubIdToMoveAircrafts = hubId;
		sellHubPanel.transform.Find("ReadyToSell/HubSelection/Closed/SELECTION").GetComponent<UILabel>().text = nameHub;
		sellHubPanel.transform.Find("ReadyToSell/HubSelection/Closed").GetComponent<BtnHamburgerMenu>().CloseAll();
	}

	/// <summary>
	/// Sends the sale of hubId, with its aircraft going to currentHubIdToMoveAircrafts. Both panel
	/// states are hidden during the request.
	/// </summary>
	private void SellHubConfirm()
	{
		sellHubPanel.transform.Find("Error").gameObject.SetActive(false);
		sellHubPanel.transform.Find("ReadyToSell").gameObject.SetActive(false);
		_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, sellHubPanel, 1.0f, 11000);
		AM.API.Hubs.OnSellHubFinished += AM_API_Hubs_OnSellHubFinished;
		AM.API.Hubs.SellHub(hubId.ToString(), currentHubIdToMoveAircrafts.ToString());
	}

	/// <summary>
	/// Three outcomes. Status 0 shows the error text. An aircraftWeShouldWaitProfile key shows the
	/// server message and skips the success path. Otherwise a success notice appears, the panel
	/// closes, the view returns to the hubs, the hubs reload and resources are requested again.
	/// </summary>
	void AM_API_Hubs_OnSellHubFinished(JSONNode json)
	{
		if (_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
		if (json["status"].AsInt == 0)
		{
			sellHubPanel.transform.Find("Error").gameObject.SetActive(true);
			sellHubPanel.transform.Find("Error").GetComponent<UILabel>().text = !string.IsNullOrEmpty(json["fullErrorMessage"].Value) ? json["fullErrorMessage"].Value : json["message"].Value;
		}
		else if (json["aircraftWeShouldWaitProfile"] != null)
		{
			sellHubPanel.transform.Find("Error").gameObject.SetActive(true);
			sellHubPanel.transform.Find("Error").GetComponent<UILabel>().text = json["message"].Value;
		}
		else
		{
			FindObjectOfType<SellHubNotificationHandler>().NotifySuccess();
			CloseSellHubPanel();
			BackToHubs();
			Reload();
			AM.API.Finance.RequestResources();
		}
		AM.API.Hubs.OnSellHubFinished -= AM_API_Hubs_OnSellHubFinished;
	}

	/// <summary>
	/// Plays the panel's scale tween backwards, closes the dropdown and destroys its rows, so the
	/// next opening rebuilds them from the price answer.
	/// </summary>
	private void CloseSellHubPanel()
	{
		sellHubPanel.GetComponent<TweenScale>().PlayReverse();
		sellHubPanel.transform.Find("ReadyToSell/HubSelection/Closed").GetComponent<BtnHamburgerMenu>().CloseAll();
		foreach (Transform child in hubGrid.transform)
		{
			hubGrid.GetComponent<UIGrid>().RemoveChild(child);
			Destroy(child.gameObject);
		}
		hubGrid.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Destroys every built hub and line object and empties both lists. A null list is skipped.
	/// </summary>
	void UnPopulate()
	{
		if (lines != null)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				Destroy(lines[i]);
			}
			lines.Clear();
		}
		if (hubs != null)
		{
			for (int i = 0; i < hubs.Count; i++)
			{
				Destroy(hubs[i]);
			}
			hubs.Clear();
		}
	}

	/// <summary>
	/// Returns to the hubs view: hides the lines and the sell button, springs the container back to
	/// 0 with vertical scrolling, clears the search text and closes the options menu.
	/// </summary>
	void BackToHubs()
	{
		hubDetailOpen = false;
		linesRoot.SetActive(false);
		sellHubButton.SetActive(false);
		fromFlight = false;
		SpringPanel.Begin(containerHubsLines, new Vector3(0, 0, 0), 10f);
		containerHubsLines.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
		_btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().value = string.Empty;
		GetComponent<HamburgerMenu>().Hide();
		popupList.SetActive(false);
		if (lastLineClicked != null)
		{
			lastLineClicked.GetComponent<LineInfo>().moreOptionsButton.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
		}
		lastLineClicked = null;
	}


	/// <summary>
	/// Runs on each change of the search box. The current rows are destroyed at once, and page 1 is
	/// asked with the typed text.
	/// </summary>
	public void OnResearchChange()
	{
		string s;

		s = _btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().value;
		foreach (GameObject g in lines)
		{
			DestroyImmediate(g);
		}
		lines.Clear();
		actualPage = 1;
		SpringPanel.Begin(linesRoot, Vector3.zero, 100);
		if (_indicator == null)
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this._loadingContainer, 1.0f, 11000);


		AM.API.Lines.RequestLines(hubId, actualPage, orderby, s);
	}

	/// <summary>
	/// Waits one frame before switching off UICenterOnChild on the lines.
	/// </summary>
	IEnumerator DisableCenterOnChild()
	{
		yield return null;
		linesRoot.GetComponent<UICenterOnChild>().enabled = false;
	}







	/// <summary>
	/// Replaces or appends rows depending on loadingNextPage, stores pageCount, removes the loader,
	/// and reveals the sell button when a hub is open and more than one hub exists.
	/// </summary>
	void OnLinesRequestFinished(LinesProfileResult linesProfileResult)
	{
		if (lines != null && lines.Count > 0 && !loadingNextPage)
		{
			foreach (GameObject g in lines)
			{
				DestroyImmediate(g);
			}
			lines.Clear();
		}

		pageCount = linesProfileResult.paging.pageCount;

		if (_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}


		if (sellHubButton && hubs.Count > 1 && hubDetailOpen) // si c'est le dernier hub on le vend pas
		{
			sellHubButton.SetActive(true);
		}

		if (!loadingNextPage)
		{
			lines = new List<GameObject>();
			_lineNames = new Dictionary<int, string>();
		}

		// Appended rows continue the numbering. With 20 rows kept and 20 new ones, the new rows
		// are named 20 to 39, and _lineNames uses the same keys.
		int lastIndex = lines.Count;

		for (int i = 0; i < linesProfileResult.lines.Length; i++)
		{
			GameObject line = NGUITools.AddChild(linesRoot, prefabLine);
			line.GetComponent<LineInfo>().PopulateInfos(linesProfileResult.lines[i]);
			line.name = (lastIndex + i).ToString();
			// tmpi holds this pass's index for the click lambdas, which run later, after the
			// shared loop variable has moved on.
			var tmpi = i;
			EventDelegate.Add(line.GetComponent<LineInfo>().moreOptionsButton.GetComponent<UIEventTrigger>().onClick, () => { SetPopupListDelegates(line, linesProfileResult.lines[tmpi]); });
			EventDelegate.Add(line.GetComponent<UIEventTrigger>().onClick, () => { GoToRating(linesProfileResult.lines[tmpi]); });
			lines.Add(line);
			_lineNames.Add(lastIndex + i, linesProfileResult.lines[i].name);
		}
		// Even-indexed rows show their background. Earlier pages are passed over again as well.
		for (int i = 0; i < lines.Count; i++)
		{
			GameObject child = lines[i];
			if (i % 2 == 0)
			{
				child.transform.FindChild("Background").gameObject.SetActive(true);
			}
		}
		if (linesRoot)
		{
			linesRoot.GetComponent<UIGrid>().Reposition();
		}

		if (linesRoot == null || sellHubButton == null)
		{
			AMTools.CallBackFunction<NullReferenceException>("LignesListUpdater.OnLinesRequestFinished", this.gameObject, new Dictionary<string, object>() {
			{"linesRoot", linesRoot},
			{"sellHubButton", sellHubButton}
		}, () => {
			throw new NullReferenceException();
		});
		}

		if (!GetComponent<HamburgerMenu>().isOpenedAtTheBegining)
		{
			GetComponent<HamburgerMenu>().Reveal();
		}

		// Coming from a flight, searchString goes into the search box and the hamburger menu
		// switches state.
		if (fromFlight)
		{
			_btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().value = searchString; // On va chercher la ligne correspondant à la recherche
			GetComponent<HamburgerMenu>().SwitchStateHamburgerMenu();
		}

		// The header's collider has been off since OpenHubDetails, so going back to the hubs only
		// works once lines are shown.
		hub.GetComponent<BoxCollider>().enabled = true;

		_loading = false;
		// Ends append mode, so the next response replaces the rows again.
		loadingNextPage = false;
	}

	/// <summary>
	/// Clicking the same line's options again closes the menu. Otherwise the menu moves to that
	/// button, the previous button is released, and the three actions are rebound to this line
	/// after their old handlers are cleared, so each click fires one action.
	/// </summary>
	private void SetPopupListDelegates(GameObject line, LineProfile lineProfile)
	{
		if (lastLineClicked == line) // close the popup
		{
			popupList.SetActive(false);
			lastLineClicked = null;
		}

		else
		{
			LineInfo li = line.GetComponent<LineInfo>();
			popupList.transform.position = li.moreOptionsButton.transform.position;
			if (lastLineClicked != null)
			{
				lastLineClicked.GetComponent<LineInfo>().moreOptionsButton.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
			}
			li.moreOptionsButton.GetComponent<UIButton>().state = UIButtonColor.State.Pressed;
			lastLineClicked = line;

			Vector3 pos = Vector3.zero;

			// When the row's offset plus the list's scroll exceeds 144 in absolute value, the menu
			// is raised by twice the button height plus its own height. Otherwise it is raised by
			// one button height. Both cases move it right by the button width minus half the menu
			// width.
			if (Mathf.Abs(linesRoot.transform.localPosition.y + line.transform.localPosition.y) > 144)
			{
				pos.x += li.moreOptionsButton.GetComponent<UISprite>().width;
				pos.x -= popupList.transform.Find("Background").GetComponent<UISprite>().width / 2f;
                pos.y += li.moreOptionsButton.GetComponent<UISprite>().height * 2;
				pos.y += popupList.transform.Find("Background").GetComponent<UISprite>().height;
			}
			else
			{
				pos.x += li.moreOptionsButton.GetComponent<UISprite>().width;
				pos.x -= popupList.transform.Find("Background").GetComponent<UISprite>().width / 2f;
				pos.y += li.moreOptionsButton.GetComponent<UISprite>().height;
			}
			// The offset is added to the position just taken from the button.
			popupList.transform.localPosition += pos;

			buyPlaneButton.GetComponent<UIEventTrigger>().onClick.Clear();
			scheduleButton.GetComponent<UIEventTrigger>().onClick.Clear();
			ratingButton.GetComponent<UIEventTrigger>().onClick.Clear();

			EventDelegate.Add(buyPlaneButton.GetComponent<UIEventTrigger>().onClick, () => { GoToBuy(lineProfile); });
			EventDelegate.Add(scheduleButton.GetComponent<UIEventTrigger>().onClick, () => { GoToSchedule(lineProfile); });
			EventDelegate.Add(ratingButton.GetComponent<UIEventTrigger>().onClick, () => { GoToRating(lineProfile); });
			popupList.SetActive(true);
		}
	}

	private void GoToBuy(LineProfile lineProfile)
	{
		popupList.SetActive(false);
		lastLineClicked = null;
		AMPopupManager.instance.OpenPopup("Aircraft Buying", true);
	}

	/// <summary>
	/// Saves the hub as JSON for the agenda and passes as id the part of the line name after the
	/// first '/'. For "A/B" that is "B"; with no '/', IndexOf gives -1, so the whole name is
	/// passed.
	/// </summary>
	private void GoToSchedule(LineProfile lineProfile)
	{
		popupList.SetActive(false);
		lastLineClicked = null;
		API_AM_Info.HubJSONSave = JsonUtility.ToJson(lastHub);
		Hashtable h = new Hashtable();
		h.Add("id", lineProfile.name.Substring(lineProfile.name.IndexOf('/') + 1));
		AMPopupManager.instance.OpenPopupWithParams("Hub Agenda", h, true);
	}

	/// <summary>
	/// The rating popup receives the line's numeric id as a string.
	/// </summary>
	private void GoToRating(LineProfile lineProfile)
	{
		popupList.SetActive(false);
		lastLineClicked = null;
		Hashtable h = new Hashtable();
		h.Add("line", lineProfile.id.ToString());
		AMPopupManager.instance.OpenPopupWithParams("Rating Manager", h, false);
	}

	/// <summary>
	/// Reloads page 1 of the current hub through the static instance. It destroys the rows, puts a
	/// loader on the lines, resets the scroll position and sends no search text.
	/// </summary>
	public override void StartAfterReset()
	{
		_loading = true;

		if (instance.lines != null)
		{
			for (int i = 0; i < instance.lines.Count; i++)
			{
				Destroy(instance.lines[i]);
			}
			instance.lines.Clear();
		}
		if (instance._indicator == null)
			instance._indicator = AMTools.SpawnLoadingPrefab(instance.PrefabLoading, instance.linesRoot, 1.0f, 11000);
		actualPage = 1;
		linesRoot.GetComponent<UIScrollView>().ResetPosition();
		AM.API.Lines.RequestLines(instance.hubId, instance.actualPage, instance.orderby, string.Empty);
	}
}
