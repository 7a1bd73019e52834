/*
 * Opens the shop popup on a category named under "catName" in its init hashtable, and lets the
 * menu buttons switch categories afterwards. The "tc" and "amcoins" names both go to one shared
 * "am_tc" category, which gets a hashtable holding just "shopType". SetParameters looks up the hub
 * grid and shows either the workshop button or the card holder button. A hubs request result fills
 * a hub picker and stores the chosen hub's id and short name. Purchase confirmations close once
 * their scale tween has finished. Close removes the listeners of every category and closes each
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.HUBS;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using Facebook.Unity;
using UnityEngine;
using APIJSON.SHOP.CARDHOLDER;

public class BoutiqueUpdater : AMPopup {

    #region Fields
    public UILabel PopupTitle;
    /// <summary>
    /// Static handle set in InitWithParams before the category is displayed; the deep-link path
    /// reads the loading prefab and container through it.
    /// </summary>
    public static BoutiqueUpdater _instance;
    public GameObject _btns;

    private string _from;

    public GameObject _buyPopup;
    public GameObject _errorPopup;
    public GameObject _timeoutPopup;

    public GameObject _SetHubPopup;
    /// <summary>
    /// Hub currently picked in the hub popup: the first hub of the last successful request, or the
    /// row the user last clicked.
    /// </summary>
    public int _hubId;
    /// <summary>
    /// Keeps only the text before the first '-', with trailing spaces trimmed, so "Paris - North"
    /// is stored as "Paris".
    /// </summary>
    public string _hubName;
    public GameObject hubGrid;
    public GameObject hubNamePrefab;
    /// <summary>
    /// Last category passed to SelectMenuBtn, empty until the first call; it lets a currency tab
    /// that is already showing skip a redisplay.
    /// </summary>
    private string currentCat = string.Empty;
    public UIButton WorkshopButton;
    public UIButton CardHolderButton;
    #endregion

    #region Inherited Functions
    public override void SetParameters () {
        base.SetParameters ();
        _loadingContainer = RootPanel;

        // This path must exist under the hub popup, because Transform.Find returns null when it
        // fails and reading gameObject from that null would throw.
        hubGrid = _SetHubPopup.transform.Find ("ReadyToDeliver/HubTitle/HubSelection/Opened/ScrollView/Grid").gameObject;

        // The inventory is logged only when it holds at least one purchase.
        if ( API_AM_Info._inventory != null && API_AM_Info._inventory.GetAllPurchases().Count > 0) {
            Debug.Log (API_AM_Info._inventory.ToString ());
        }

        // A multiplier above 1 swaps the workshop button for the card holder button, so exactly
        // one of the two is visible.
        if ( APIJSON.USER.AuthenticatedUser.Instance.multiplier > 1 ) {
            WorkshopButton.gameObject.SetActive(false);
            CardHolderButton.gameObject.SetActive(true);
        } else {
            WorkshopButton.gameObject.SetActive(true);
            CardHolderButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// _instance is set before base initialisation and the category display, because the deep-link
    /// path uses it.
    /// </summary>
    public override void InitWithParams (Hashtable hash) {
        _instance = this;
        GuidedTourManager.StopAll ();
        base.InitWithParams (hash); 
        OpenBoutiqueUpdaterString ( hash );
    }

    #endregion

    #region Boutique Openning From Deep Links

    private void OpenBoutiqueUpdaterString ( Hashtable passedHash ) {
        // The hashtable must hold a non-null "catName", since ToString is called on it directly.
        BugHandler.SetCurrentPosition ( "Boutique" + passedHash["catName"].ToString () );

        // Both currency names open the "am_tc" category, but only when it is inactive, and with a
        // new hashtable, so other entries in passedHash are not forwarded.
        if ( passedHash["catName"].ToString () == "tc" || passedHash["catName"].ToString () == "amcoins" ) {
            for (int i = 0; i < popupCategories.Length; i++) {
                if (popupCategories[i].categoryName == "am_tc" && !popupCategories[i].isActive) {
                    Hashtable temp = new Hashtable ();
                    temp.Add ("shopType", passedHash["catName"].ToString ());
                    popupCategories[i].Display (this, temp);
                }
            }
        } else if ( passedHash["catName"].ToString () == "cadeau" ) {
            for (int i = 0; i < popupCategories.Length; i++) {
                if (popupCategories[i].categoryName == passedHash["catName"].ToString () && !popupCategories[i].isActive) {
                    popupCategories[i].Display (this, passedHash);
                }
            }
        } else {
            // Only categories other than the currency and gift ones spawn a loading indicator
            // here.
            Debug.Log (_instance);
            Debug.Log (_instance.PrefabLoading);
            _instance._indicator = AMTools.SpawnLoadingPrefab (_instance.PrefabLoading, _instance._loadingContainer, 1f, 11000);

            // Each inactive category whose name matches is displayed; an active match is left
            // alone.
            for (int i = 0; i < popupCategories.Length; i++) {
                if (popupCategories[i].categoryName == passedHash["catName"].ToString () && !popupCategories[i].isActive) {
                    popupCategories[i].Display (this, passedHash);
                }
            }
        }

        _loading = true;
        // The panel is placed off screen to the right (2048, or 4096 in HD) so FromForwardToMidle
        // can slide it to the centre.
        RootPanel.transform.localPosition = new Vector3 ( AMTools.isHD ? 4096f : 2048f, AMTools.isHD ? -75f : -37f, 0f );
        RootPanel.SetActive (true);
        RootPanel.GetComponent<PopupMovement> ().FromForwardToMidle ();

        // The handler is added each time a category is opened from parameters.
        AM.API.User.OnBadConnection += HandleOnBadConnection;
    }

    /// <summary>
    /// Switches the visible category from the menu. The currency tabs redisplay "am_tc" even while
    /// it is active, unless the same tab was the last one chosen, so moving between "tc" and
    /// "amcoins" reuses the open category with a new shopType.
    /// </summary>
    public void SelectMenuBtn ( string catName , Hashtable passedParams = null ) {
        Debug.Log (catName);

        HamburgerMenu.CloseHamburgerMenuIfNecessary ();

        switch (catName) {

        case "amcoins":
            for (int i = 0; i < popupCategories.Length; i++) {
                if (popupCategories[i].categoryName == "am_tc") {
                    // Example: currentCat is "tc" and "am_tc" is active; choosing "amcoins"
                    // displays it with shopType "amcoins", and choosing "amcoins" again is
                    // skipped.
                    if ( popupCategories[i].isActive && currentCat == catName ) {
                        continue;
                    } else {
                        Hashtable temp = new Hashtable ();
                        temp.Add ("shopType", catName);
                        popupCategories[i].Display (this, temp);
                    }
                }
            }
            break;

        case "tc":
            for (int i = 0; i < popupCategories.Length; i++) {
                if (popupCategories[i].categoryName == "am_tc") {
                    if ( popupCategories[i].isActive && currentCat == catName ) {
                        continue;
                    } else {
                        Hashtable temp = new Hashtable ();
                        temp.Add ("shopType", catName);
                        popupCategories[i].Display (this, temp);
                    }
                }
            }
            break;

        case "cadeau":
            for (int i = 0; i < popupCategories.Length; i++) {
                // The gift and other categories are only displayed when inactive; passedParams may
                // be null here.
                if (popupCategories[i].categoryName == "cadeau" && !popupCategories[i].isActive) {
                    popupCategories[i].Display (this, passedParams);
                }
            }
            break;

        default:
            for (int i = 0; i < popupCategories.Length; i++) {
                if (popupCategories[i].categoryName == catName && !popupCategories[i].isActive) {
                    popupCategories[i].Display (this, passedParams);
                }
            }
            break;
        }
        // Recorded even when no category was displayed.
        currentCat = catName;
    }
    #endregion

    #region Set Hub Popup

	static Dictionary<string, int> _onHubLoadedActions;

	/// <summary>
	/// Generates the list of <see cref="UIButton"/> for each new <see cref="Hub"/>
	/// with the given <see cref="HubsRequest"/>.
	/// </summary>
	/// <returns>The hub creation.</returns>
	/// <param name="hubsRequest">The <see cref="Hub"/>s data.</param>
	private IEnumerator AsyncHubCreation(HubsRequest hubsRequest) {
		// Remove all children of the Grid
		foreach (Transform t in hubGrid.transform) {
			Debug.Log ("Destroy:" + t.name);
			// Destroy takes effect at the end of the frame, so the one-frame yield below lets the
			// old rows go before the grid is rebuilt and repositioned.
			Destroy (t.gameObject);
		}

		yield return null;
		// A status of 1 is the only case that builds the list; any other value hides the loading
		// view and reverses the popup's scale tween.
		if ( hubsRequest.status == 1 ) {
			_SetHubPopup.transform.Find ("Loading").gameObject.SetActive ( false );
			_SetHubPopup.transform.Find ("ReadyToDeliver").gameObject.SetActive ( true );

			bool firstHub = true;

			for (int i = 0; i < hubsRequest.hubs.Length; i++)
			{

				// The first hub in the response is preselected: it fills the closed selector label
				// and sets _hubId and _hubName.
				if ( firstHub ) {
					_SetHubPopup.transform.Find ("ReadyToDeliver/HubTitle/HubSelection/Closed/SELECTION").GetComponent <UILabel >().text = hubsRequest.hubs[i].name;
					firstHub = false;
					_hubId	= hubsRequest.hubs[i].id;
					_hubName	= hubsRequest.hubs[i].name.Split ('-')[0].TrimEnd (' ');
				}

				GameObject hubTemp = NGUITools.AddChild(hubGrid, hubNamePrefab);
				hubTemp.GetComponent<UILabel>().text = hubsRequest.hubs[i].name;
				// Rows at even indices activate their first child, so every other row differs.
				if (i % 2 == 0)
				{
					hubTemp.transform.GetChild(0).gameObject.SetActive (true);
				}

				// NGUI binds the handler by method name, with parameters in declaration order
				// (hubId, then nameHub); renaming or reordering that method breaks the click.
				EventDelegate del = new EventDelegate ( this , "SetCurrentHubToMoveAircrafts"); 
				del.parameters[0].value = hubsRequest.hubs[i].id;
				del.parameters[1].value = hubsRequest.hubs[i].name;
				EventDelegate.Add (hubTemp.GetComponent <UIEventTrigger >().onClick, del);
			}
			hubGrid.GetComponent<UIGrid>().Reposition();

		} else {
			_SetHubPopup.transform.Find ("Loading").gameObject.SetActive ( false );
			_SetHubPopup.GetComponent <TweenScale >().PlayReverse ();
		}

		// The handler removes itself after one result, so a later hubs result is not handled
		// unless it is added again.
		AM.API.Hubs.OnHubsRequestFinished -= AM_API_Hubs_OnHubsRequestFinished;
	}

	/// <summary>
	/// The rebuild runs as a coroutine so it can wait a frame after destroying the old rows.
	/// </summary>
	public void AM_API_Hubs_OnHubsRequestFinished (HubsRequest hubsRequest) {
		StartCoroutine ( AsyncHubCreation (hubsRequest) );
	}


    /// <summary>
    /// Click target for each hub row: it stores the hub the same way the first-hub default does,
    /// updates the label and closes the dropdown.
    /// </summary>
    private void SetCurrentHubToMoveAircrafts (int hubId, string nameHub) {
        _hubId = hubId;
        _hubName = nameHub.Split ('-')[0].TrimEnd (' ');
        _SetHubPopup.transform.Find ("ReadyToDeliver/HubTitle/HubSelection/Closed/SELECTION").GetComponent <UILabel >().text = nameHub;
        _SetHubPopup.transform.Find ("ReadyToDeliver/HubTitle/HubSelection/Closed").GetComponent<BtnHamburgerMenu>().CloseAll ();
    }

    #endregion

    #region Buying
    /// <summary>
    /// Plays the scale tween backwards and clears the YES listeners, so a later YES click does not
    /// run this purchase's actions; hiding waits for the tween's duration.
    /// </summary>
    public void CloseBuyingPopup ( bool isClose ) {
        _buyPopup.GetComponent <TweenScale >().PlayReverse ();
        _buyPopup.transform.Find ("Buy/YES").GetComponent<UIEventTrigger>().onClick.Clear (); 
        StartCoroutine ( DisableBuyingPopupBeforeIllus ( _buyPopup.GetComponent<TweenScale>().duration , isClose ) );
    }

    /// <summary>
    /// After the close tween, hides the three message sub-panels and the popup; with isClosed, it
    /// also closes the boutique through ClosePopupWithoutDestroy.
    /// </summary>
    public IEnumerator DisableBuyingPopupBeforeIllus ( float duration , bool isClosed ) {
        yield return new WaitForSeconds ( duration );

        Dictionary<string, object> suspects = new Dictionary<string, object>();
        suspects.Add("_buyPopup", _buyPopup);

        AMTools.CallBackFunction<NullReferenceException>("BoutiqueUpdater.DisableBuyingPopup" , RootPanel , suspects , delegate {
            _buyPopup.transform.Find ("NotEnoughtTC").gameObject.SetActive ( false );
            _buyPopup.transform.Find ("NotEnoughtAMCoins").gameObject.SetActive ( false );
            _buyPopup.transform.Find ("Error").gameObject.SetActive ( false );
             _buyPopup.SetActive ( false );
        });

        if ( isClosed ) {
            AMPopupManager.ClosePopupWithoutDestroy ();
        }
    }

    /// <summary>
    /// Same hiding steps as DisableBuyingPopupBeforeIllus, but with isClosed it closes the boutique
    /// through ClosePopup.
    /// </summary>
    public IEnumerator DisableBuyingPopup ( float duration , bool isClosed ) {
        yield return new WaitForSeconds ( duration );

        Dictionary<string, object> suspects = new Dictionary<string, object>();
        suspects.Add("_buyPopup", _buyPopup);

        AMTools.CallBackFunction<NullReferenceException>("BoutiqueUpdater.DisableBuyingPopup" , RootPanel , suspects , delegate {
            _buyPopup.transform.Find ("NotEnoughtTC").gameObject.SetActive ( false );
            _buyPopup.transform.Find ("NotEnoughtAMCoins").gameObject.SetActive ( false );
            _buyPopup.transform.Find ("Error").gameObject.SetActive ( false );
            _buyPopup.SetActive ( false );
        });

        if ( isClosed ) {
            CloseBoutiqueProg ();
        }
    }

    public void CloseBoutiqueProg ()
    {
        AMPopupManager.ClosePopup ();
    }

    #endregion

    public override void Close () {
        base.Close ();
        for (int i = 0; i < popupCategories.Length; i++) {
            popupCategories[i].RemoveListeners ();
            popupCategories[i].CloseCategory ();
        }
    }
}
