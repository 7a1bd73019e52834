/*
 * Runs the livery shop popup for a bought aircraft: InitWithParams reads the BoughtAircraft from
 * the hashtable, and CreateSkins builds one AircraftBuyingSkin tile per available skin, binding
 * its button either to an apply request or to the purchase confirmation. A purchase goes through
 * the confirm panel, ConfirmBuySkin sends the buy request, and on success the same tile is
 * switched to apply and an apply request is sent right away. Each request subscribes its handlers
 * just before calling the API and unsubscribes them in its finish handler, and all of them share
 * currentSkin, the _loading flag and the loading indicator.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using APIJSON.GLOBAL;
using APIJSON.SKINSSHOP;
using APIJSON.AIRCRAFTS;

public class AircraftBuyingSkins : AMPopupStandard {

    public GameObject skinPrefab;
    public UIGrid grid;
    public SkinsShopConfirmPanel confirmPanel;
    public UIEventTrigger laterButton;

    /// <summary>
    /// Created in SetParameters and filled by CreateSkins, so SetParameters has to run before
    /// InitWithParams.
    /// </summary>
    List<GameObject> skins;
    BoughtAircraft aircraftData;
    /// <summary>
    /// Tile that the latest apply or buy action targets; the finish and bad-connection handlers
    /// read it after the request returns.
    /// </summary>
    AircraftBuyingSkin currentSkin;

    // Not enough AM coin message
    public TweenScale NotEnoughAMCoinsTweenScale;

    // Skin preview parameters
    public TweenAlpha skinPreviewAlpha;
    public UITexture skinPreviewTexture;

    #region PAINTERS FREE GIFT MANAGEMENT
    [SerializeField]
    private UILabel freeLiveriesLabel;

    [SerializeField]
    private UISprite freeLiveriesSprite;

    private int giftLiveriesCount;
    private bool isLiveryAvailable;
    private System.TimeSpan timeNextLivery;

    /// <summary>
    /// True when the painter has gift liveries left or a weekly free livery ready; tiles whose skin
    /// comes from the current player are then offered at no cost.
    /// </summary>
    private bool arePainterLiveriesFree;
    #endregion

	public override void SetParameters()
    {
        base.SetParameters();

        skins = new List<GameObject> ();

        // Title
        PopupTitle.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/Title");

        // Buttons
        EventDelegate.Add(confirmPanel.confirmButton.onClick, ConfirmBuySkin);
        EventDelegate.Add(laterButton.onClick, ClosePopup);
    }

    public override void InitWithParams(System.Collections.Hashtable hash)
    {
        base.InitWithParams(hash);

        aircraftData = (BoughtAircraft)hash["aircraftData"];

        // Create skins
        CreateSkins();

    }

    /// <summary>
    /// Gift liveries take precedence over the weekly livery, which takes precedence over the
    /// countdown; the sprite is grey unless the weekly livery is available, when it turns green.
    /// For a wait of 2 days 5 hours 30 minutes, English or Spanish shows 2D 5H 30M, German 2T 5S
    /// 30M, and any other language 2J 5H 30M.
    /// </summary>
    public void SetFreeLiveries()
    {
        freeLiveriesSprite.color = new Color(0.639f, 0.639f, 0.663f);

        System.TimeSpan timeSpanZero = new System.TimeSpan();

        if (giftLiveriesCount > 0)
        {
            // Un cadeau livrée gratuit
            if (giftLiveriesCount == 1)
            {
                freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/OneLivery");
            }
            else  //Plusieurs cadeaux livrée gratuit
            {
                freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/MoreLiveries").Replace("#VALUE#", giftLiveriesCount.ToString());
            }
        }
        else
        {
            // La livrée gratuite hebdomadaire est disponible
            if (isLiveryAvailable)
            {
                freeLiveriesSprite.color = new Color(0.231f, 0.604f, 0.263f);
                freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/NewLiveryAvailable");
            }
            // Prochaine gratuité dans X jours
            else if (System.TimeSpan.Compare(timeNextLivery, timeSpanZero) != 0)
            {
                if(LocalizationManager.CurrentLanguage == "English" || LocalizationManager.CurrentLanguage == "Spanish")
                {
                    freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/TimeNextLiveryNew").Replace("#VALUE#", string.Format("{0:%d}D {0:%h}H {0:%m}M", timeNextLivery));
                }
                else if(LocalizationManager.CurrentLanguage == "German")
                {
                    freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/TimeNextLiveryNew").Replace("#VALUE#", string.Format("{0:%d}T {0:%h}S {0:%m}M", timeNextLivery));
                }
                else
                {
                    freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/FreeLiveries/Label/TimeNextLiveryNew").Replace("#VALUE#", string.Format("{0:%d}J {0:%h}H {0:%m}M", timeNextLivery));
                }
            }
        }
    }

	/// <summary>
	/// When the aircraft has no painter data, the free flags keep their default false values, so no
	/// tile is offered for free and the free-livery label is not touched.
	/// </summary>
	void CreateSkins() {

        // Skins that are free
        if (aircraftData.painter != null)
        {
            giftLiveriesCount = aircraftData.painter.nbFreeSkin;
            isLiveryAvailable = aircraftData.painter.isFreePeriodicSkinAvailable;

            if (!isLiveryAvailable)
            {
                // Only computed while no weekly livery is available: the next free date minus the
                // aircraft's current date.
                timeNextLivery = aircraftData.painter.dateNextFreeSkin.GetDateTime() - aircraftData.irlDateTime.GetDateTime();
            }

            arePainterLiveriesFree = (giftLiveriesCount > 0 || isLiveryAvailable);

            SetFreeLiveries();
        }

		for (int i = 0; i < aircraftData.skinsAvaliable.Length; i++) {
		
			GameObject skinGO = NGUITools.AddChild (grid.gameObject, skinPrefab);
			AircraftBuyingSkin skin = skinGO.GetComponent<AircraftBuyingSkin> ();
			// A tile counts as free only if free liveries are on offer and the skin's from field
			// matches the player id.
			skin.Init (aircraftData.skinsAvaliable [i], arePainterLiveriesFree && aircraftData.skinsAvaliable[i].from == API_AM_Info._id_player.ToString());

			// The handler is chosen once, when the tile is created; RefreshCurrentSkin rebinds it
			// after a purchase.
			if (aircraftData.skinsAvaliable [i].canBeApplied) {
				// skin is declared inside the loop body, so each lambda captures its own tile
				// rather than the last one created.
				EventDelegate.Add (skin.buyButton.onClick, () => {
					OpenApplyPanel (skin);
				});
			} else {
				EventDelegate.Add (skin.buyButton.onClick, () => {
					OpenConfirmPanel (skin);
				});
			}
            EventDelegate.Add(skin.background.onClick, () => {
                OpenSkinPreview(skin);
            });

			skins.Add (skinGO);
		}
        
		StartCoroutine (RefreshSkinsGrid ());
	}

	/// <summary>
	/// Spreads the layout over frames: the grid repositions one frame after the new children were
	/// added, and the parent UIScrollView is reset one frame after that.
	/// </summary>
	IEnumerator RefreshSkinsGrid() {

		yield return null;

		grid.Reposition ();

		yield return null;

		grid.transform.parent.GetComponent<UIScrollView> ().ResetPosition ();

	}
		
	/// <summary>
	/// Despite its name, this sends the apply request directly; a loading indicator is spawned only
	/// if none exists yet.
	/// </summary>
	void OpenApplyPanel(AircraftBuyingSkin skin) {
		
		currentSkin = skin;

		_loading = true;

		if(_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1.0f, 11000);
		}

		AM.API.User.OnBadConnection += HandleOnApplySkinBadConnection;
		AM.API.SkinsShop.OnApplySkinRequestFinished += OnApplySkinRequestFinished;

		// The false argument and the GetIds list are the same values that the bad-connection
		// handler records as selectAll and ids.
		AM.API.SkinsShop.RequestApplySkin (currentSkin.skin.id, false, GetIds());
	}

	/// <summary>
	/// Each event adds its own objectid when it is non-zero, otherwise the objectids of all its
	/// children; events {7} and {0 with children 3, 4} give [7, 3, 4].
	/// </summary>
	List<int> GetIds() {
		
		List<int> ids = new List<int>();

		for (int j = 0; j < aircraftData.events.Length; j++) {
			if (aircraftData.events[j].objectid != 0) {
				ids.Add(aircraftData.events[j].objectid);
			} else {
				for (int k = 0; k < aircraftData.events[j].childrens.Length; k++) {
					ids.Add(aircraftData.events[j].childrens[k].objectid);
				}
			}
		}

		return ids;
	}
		
	/// <summary>
	/// Both handlers are removed first, so a later request does not trigger this callback a second
	/// time.
	/// </summary>
	void OnApplySkinRequestFinished(BaseMessage message) {

		AM.API.User.OnBadConnection -= HandleOnApplySkinBadConnection;
		AM.API.SkinsShop.OnApplySkinRequestFinished -= OnApplySkinRequestFinished;

		// Request error
		if(message.status == 0) {
			// Error : Not enough AMCoins
			if (message.errorCode == 10802) {
				MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.APPLYSKINNOTENOUGHAMCOINS);
			} else {
				MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.APPLYSKIN);
			}

		}
		// Request success
		else {
			MainRouter.InGameNotifHandler.NotifySuccess(InGameNotifHandler.Type.APPLYSKIN);
			// Only success closes the popup; after a failure the shop stays open.
			ClosePopup();
		}

		_loading = false;

		if(_indicator != null)
		{
			AMTools.DestroyIndicator (_indicator.transform.parent.gameObject);
		}

	}

	/// <summary>
	/// The free flag follows the same rule as in CreateSkins, so the panel agrees with the tile.
	/// </summary>
	void OpenConfirmPanel(AircraftBuyingSkin skin) {

		currentSkin = skin;
        confirmPanel.DescriptionLabel.gameObject.SetActive(true);
        confirmPanel.Open (skin.skin, aircraftData.modelName, arePainterLiveriesFree && skin.skin.from == API_AM_Info._id_player.ToString());
	}

	void ConfirmBuySkin() {

		_loading = true;

        // The confirm buttons are hidden while the request runs, and the indicator is placed on
        // the confirm panel instead of on the popup.
        confirmPanel.HideButtons();

        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, confirmPanel.gameObject, 1f, 11000);
        }

		AM.API.User.OnBadConnection += HandleOnBuySkinBadConnection;
		AM.API.SkinsShop.OnBuySkinRequestFinished += OnBuySkinRequestFinished;

		AM.API.SkinsShop.RequestBuySkin (currentSkin.skin.id, false);
	}

	/// <summary>
	/// On failure the panel shows the server's error text; error 10802 also opens the missing-coins
	/// popup and passes false to CloseWithArgs, while any other error passes true. On success,
	/// resources are refreshed and the bought skin is applied at once.
	/// </summary>
	void OnBuySkinRequestFinished(BaseMessage message) {
		
		AM.API.User.OnBadConnection -= HandleOnBuySkinBadConnection;
		AM.API.SkinsShop.OnBuySkinRequestFinished -= OnBuySkinRequestFinished;

		bool error = false;

		if (message.status == 0) {

            confirmPanel.errorLabel.color = API_AM_Info._negativeFigureColor;
			confirmPanel.errorLabel.text = message.fullErrorMessage;

            _loading = false;

			// Error : Not enough AMCoins
			if (message.errorCode == 10802) {

                MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.APPLYSKINNOTENOUGHAMCOINS);

                MissingAMCoinPopup.OpenPopup();

                error = false;
			}
			else {
				MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.APPLYSKIN);
				error = true;
			}

		} else {
            confirmPanel.DescriptionLabel.gameObject.SetActive(false);
			confirmPanel.errorLabel.color = API_AM_Info._positiveFigureColor;
			confirmPanel.errorLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/BuyDone");
			ResourcesUpdater.UpdateResources();

			// OpenApplyPanel must run before RefreshCurrentSkin; both act on currentSkin, which is
			// still the bought tile.
			OpenApplyPanel(currentSkin);
			RefreshCurrentSkin();
		}

		confirmPanel.CloseWithArgs(error);

        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }

    }

	void RefreshCurrentSkin() {

		currentSkin.SwitchToApply ();

		// Clear removes the OpenConfirmPanel binding made in CreateSkins, so the button applies
		// the skin and no longer buys it.
		currentSkin.buyButton.onClick.Clear ();
		EventDelegate.Add (currentSkin.buyButton.onClick, () => {
			OpenApplyPanel (currentSkin);
		});

	}

	/// <summary>
	/// With a single event, this opens the waiting-list drawer if it is closed, refreshes the list
	/// and asks for the detail panel; otherwise it finishes the last delivery from the stored node
	/// and server date. In both cases every popup is then closed without animation.
	/// </summary>
	public void ClosePopup() 
    {

        if (aircraftData.events.Length == 1)
        {
            if (!WaitingListMover.instance.isOpened)
            {
                WaitingListMover.instance.OpenDrawer();
            }
            // Refresh waitinglist
            AM.API.WaitingList.RefreshWaitingList();

            WaitingListMover.instance.showDetailPanel = true;
        }
        else
        {
            WaitingListMover.FinishLastDelivery(API_AM_Info.lastEventNode, API_AM_Info.lastEventServerDate);
        }
        
		if (GameNotificationHandler.instance != null) {
			GameNotificationHandler.instance.Initialize ();
			GameNotificationHandler.instance.RefreshMessages ();
		}

        AMPopupManager.CloseAllPopupWithoutAnimation(true);
    }

	#region SKIN PANEL MANAGEMENT (APPLY / BUY)
	/// <summary>
	/// Collects the request name and skin id under tracking keys.
	/// </summary>
	void HandleOnBuySkinBadConnection () {
		var trackings = new System.Collections.Hashtable ();
		trackings.Add ("Request", "SkinsShopBuySkin");
		trackings.Add ("skinID", currentSkin.skin.id);
	}

	/// <summary>
	/// Mirrors the apply request's arguments: skin id, the false flag as selectAll, and the GetIds
	/// list.
	/// </summary>
	void HandleOnApplySkinBadConnection() {
		var trackings = new System.Collections.Hashtable ();
		trackings.Add ("Request", "SkinsShopApplySkin");
		trackings.Add ("skinID", currentSkin.skin.id);
		trackings.Add ("selectAll", false);
		trackings.Add ("ids", GetIds());
	}

	#endregion

	#region BUTTONS METHODS

	/// <summary>
	/// Closes only this popup through the manager, without the waiting-list and notification work
	/// that ClosePopup does.
	/// </summary>
	public override void ReturnButtonUse()
    {
        AMPopupManager.ClosePopup();
    }

	public void OpenAMCoinShop() {
		
		System.Collections.Hashtable popupTable = new System.Collections.Hashtable ();
		popupTable.Add ("catName", "amcoins");
		
		PopupOpener.HashOpenShop (popupTable, false, false, true, true);
	}

    #region Skin Preview
    /// <summary>
    /// The preview reuses the tile's already loaded texture rather than loading the picture again.
    /// </summary>
    public void OpenSkinPreview(AircraftBuyingSkin skin)
    {
        skinPreviewTexture.mainTexture = skin.texture.mainTexture;
        skinPreviewAlpha.PlayForward();
    }
    #endregion

    #endregion
}
