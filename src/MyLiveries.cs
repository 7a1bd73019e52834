/*
 * Shows the painter's own liveries by overriding LiveryManager hooks. CreateSkins first sets the
 * free-livery banner and the empty-state panel, then hands row building to the base coroutine. The
 * base calls InitSkin for each skin, which wires buy, apply, send-to-market and delete callbacks
 * into a MyLiveriesSkin row. Deleting goes through a confirmation popup, then an API request whose
 * result event ends the loader and refreshes the list. The list is also reloaded from page 1 when
 * the app regains focus after losing it.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON.GLOBAL;
using APIJSON.SKINSSHOP;
using Helper;
using UnityEngine;
using APIJSON;
using I2.Loc;

public class MyLiveries : LiveryManager
{

    private const string LiveryDeletedSucessKey = "Popup/MyLiveriesPopup/DeleteLiveryConfirmation/NotificationSuccess";

    /// <summary>
    /// The popup is fetched from LiveryPopupManager on every access.
    /// </summary>
    private DeleteLiveryConfirmationPopup DeleteLiveryConfirmation
    {
        get
        {
            return LiveryPopupManager.DeleteLiveryConfirmation();
        }
    }

    [SerializeField]
    GameObject _noLiveriesParent;

    [Header("Free liveries")]
    [SerializeField]
    GameObject _freeLiveries;

    [SerializeField]
    GameObject _noFreeLiveries;

    [SerializeField]
    UILabel _freeLiveriesLabel;

    [SerializeField]
    UIGauge _nextFreeLivery;

    /// <summary>
    /// Set when the app loses focus, so OnApplicationFocus refreshes only when the player actually
    /// returns.
    /// </summary>
    bool _leftScreen = false;

    protected override IEnumerator CreateSkins(SkinsResult skinsResult, GridWithScrollView grid, GameObject skinsPrefab, List<SortableAircraft> content, List<LiverySkin> skins)
    {
        // The inherited freeLiveries count comes from the server. When it is 0 but a periodic free
        // skin is available it is raised to 1, so the banner says one free livery and rows price
        // it as free.
        freeLiveries = skinsResult.painter.nbFreeSkin;

        if(freeLiveries == 0 && skinsResult.painter.isFreePeriodicSkinAvailable)
        {
            freeLiveries = 1;
        }

        SetFreeLiveries(freeLiveries, skinsResult.painter.dateNextFreeSkin,skinsResult.irlDateTime);

        // The empty-state panel appears only when there is at most one page and this page holds no
        // skins.
        _noLiveriesParent.SetActive(skinsResult.paging.pageCount <= 1 && skinsResult.skins.Length == 0);
        // Waits one frame, then starts the base row-building coroutine on its own, so this
        // coroutine finishes without waiting for the rows.
        yield return null;
        // Filling skins
        StartCoroutine(base.CreateSkins(skinsResult, grid, skinsPrefab, content, skins));
    }

    protected override void InitSkin(GameObject skinsPrefab, GridWithScrollView grid, Skin skin, int i, int freeLiveries, List<LiverySkin> skins)
    {
        // Key is the row component and Value is its GameObject, which is renamed to the index i.
        KeyValuePair<MyLiveriesSkin, GameObject> skinAndObject = grid.AddGameObject<MyLiveriesSkin>(skinsPrefab);

        skinAndObject.Key.Init(skin, freeLiveries, delegate ()
        {
            // The buy popup gets the skin's market eligibility as its send-to-market flag.
            OpenBuyConfirmation(skin, skin.canBeSubmittedToMarket);
        }, delegate ()
        {
            GoToApplyLivery(skin);
        }, delegate ()
        {
            OpenSendToMarketConfirmation(skin);
        }, delegate ()
        {
            DeleteLivery(skin); 
        });

        skinAndObject.Value.name = i.ToString();
        skins.Add(skinAndObject.Key);
    }

    protected override void SetFooter()
    {
        footerStyle = "my_liveries";
        base.SetFooter();
    }

    protected override void SetSkinOwner()
    {
        skinOwner = "painter";
    }

    /// <summary>
    /// Only counts 2, 1 and 0 change the widgets. Any other value matches no case and leaves the
    /// banner as it was.
    /// </summary>
    void SetFreeLiveries(int freeLiveries, DateTime dateNextFreeSkin, DateTime irlDateTime)
    {
        switch (freeLiveries)
        {
            case 2:
                _freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/MyLiveriesPopup/TwoFreeLiveries");
                _noFreeLiveries.SetActive(false);
                _freeLiveries.SetActive(true);
                break;
            case 1:
                _freeLiveriesLabel.text = LocalizationManager.GetTermTranslation("Popup/MyLiveriesPopup/OneFreeLivery");
                _noFreeLiveries.SetActive(false);
                _freeLiveries.SetActive(true);
                break;
            case 0:
                _noFreeLiveries.SetActive(true);
                // The gauge is emptied, and its text is the time left from the server's current
                // time (irlDateTime) to the next free skin.
                _nextFreeLivery.SetGaugeFill(0, AMTools.FormatTime(dateNextFreeSkin.GetDateTime() - irlDateTime.GetDateTime()));
                _freeLiveries.SetActive(false);
                break;
        }
    }

    protected override void OpenBuyConfirmation(Skin skin, bool sendToMarket = false)
    {
        var buyLiveryConfirmation = BuyLiveryConfirmation();
        buyLiveryConfirmation.Open("Popup/BuyLiveryConfirmation/Title");
        // The last argument tells the popup whether a free livery remains. For example,
        // freeLiveries 1 passes true.
        buyLiveryConfirmation.InitBuy(skin, sendToMarket, delegate {
            RequestPurchase(skin);
        }, delegate
        {
            RequestSendToMarket(skin);
        }, freeLiveries > 0);
    }

    /// <summary>
    /// Reuses the buy confirmation popup with a send-only title and a single callback.
    /// </summary>
    private void OpenSendToMarketConfirmation(Skin skin)
    {
        var buyLiveryConfirmation = BuyLiveryConfirmation();
        buyLiveryConfirmation.Open("Popup/SendToMarketConfirmation/Title");
        buyLiveryConfirmation.InitSendToMarket(skin, delegate
        {
            RequestSendToMarket(skin);
        });
    }

    public void GoToPainter()
    {
        ExternalAppDeepLinkingManager.Instance.OpenPainter();
    }

    private void OpenDeleteConfirmationPopup(Skin skin, EventDelegate.Callback deleteCallback)
    {
        DeleteLiveryConfirmationPopup deleteLiveryConfirmationPopup = DeleteLiveryConfirmation;
        deleteLiveryConfirmationPopup.Init(skin, deleteCallback);
        deleteLiveryConfirmationPopup.Open("");
    }

    void OnApplicationFocus(bool focusStatus)
    {
        // A refresh needs a prior focus loss and no "amPainterLogin" origin parameter. If that
        // parameter is present, _leftScreen stays true and a later focus gain without it still
        // refreshes.
        if (focusStatus && !OriginManager.OriginParameter.Contains("amPainterLogin") && _leftScreen)
        {
            _leftScreen = false;
            StartCoroutine(RefreshPainterSkins());
        }
        else if (!focusStatus)
        {
            _leftScreen = true;
        }
    }

    private IEnumerator RefreshPainterSkins()
    {
        // After a 0.2 s delay, page is reset to 1 so the reload starts from the first page.
        yield return new WaitForSeconds(0.2f);
        page = 1;
        RefreshSkins();
    }

    private void DeleteLivery(Skin skin)
    {
        OpenDeleteConfirmationPopup(skin, delegate {
            DeleteSkinRequest(skin); 
        });
    }

    void DeleteSkinRequest(Skin skin)
    {
        // The handler is subscribed once per delete. The retry action reissues only the request,
        // reusing this subscription.
        AM.API.SkinsShop.OnRemoveSkinRequestFinished += OnRemoveSkinFinished;
        SetRetryAction(delegate
        {
            StartDeletePopupRequest(skin);
        });
        StartDeletePopupRequest(skin);
    }

    private void StartDeletePopupRequest(Skin skin)
    {
        // The loader started here is ended by OnRemoveSkinFinished in both the failure and the
        // success branch.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.SkinsShop.RequestRemoveSkin(skin.id);
    }

    private void OnRemoveSkinFinished(RemovedSkin removedSkin)
    {
        // Unsubscribing first makes the handler one-shot per delete. Status 0 means failure and
        // shows the server's error; any other status notifies success and reloads the list.
        AM.API.SkinsShop.OnRemoveSkinRequestFinished -= OnRemoveSkinFinished;
        if (removedSkin.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
            ErrorPopup.DisplayErrorFromServer(removedSkin);
        }
        else
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
            MainRouter.InGameNotifHandler.Notify(LocalizationManager.GetTermTranslation(LiveryDeletedSucessKey), true);
            RefreshSkins();
        }
    }

}
