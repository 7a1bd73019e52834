/*
 * Popup that lists the player's hubs on top of AMPopupWithBigList. Init resets the filters and
 * passes LoadingHandler.Hubs.hubList to the base list, which wraps each hub in a
 * SortableNetworkHubItem and fills a NetworkHubListEntry row. Each row's sell button starts two
 * requests in sequence: first the hub's sell prices, which are shown in SellHubPopup, then the
 * sale itself once the popup is confirmed. Each request is registered with SetRetryAction. Its
 * handler unsubscribes when the answer arrives and again in Clean.
 */
using System.Collections.Generic;
using System.Linq;
using static AM; // AM is the API root class
using APIJSON.BFA_HUBS;
using APIJSON.IATA;
using APIJSON.HUBS;
// using GameLib;
using Helper;
using UnityEngine;
using UnityEngine.Events;

public class NetworkHubListMenu : AMPopupWithBigList<NetworkHubListEntry, Hub, SortableNetworkHubItem>
{
    [Header("SellHub Popup")]
    [SerializeField]
    private SellHubPopup SellHubPopup;

    private readonly NetworkHubsListFilterHandler _filter = new NetworkHubsListFilterHandler();

    private IATAIdleWorker _idleWorkers;

    /// <summary>
    /// Id of the hub being sold. OpenSellHub sets it, and both requests, their retries and the
    /// local list update read it.
    /// </summary>
    private int _hubId;

    public override void Init()
    {
        base.Init();
        InitializeFilters();
        LoadHubs();
    }

    private void InitializeFilters()
    {
        _filter.typeFilter = 0; // eTypeOfFilter.ALL: the footer list's first choice
        _filter.nameFilter = string.Empty;
    }

    private void LoadHubs()
    {
        InitializeFilterData(LoadingHandler.Hubs.hubList);
    }

    protected override void SetFooter()
    {
        footerStyle = "network_hub_list";
        base.SetFooter();
    }

    /// <summary>
    /// The id is stored first so that the retry action and both result handlers work on the same
    /// hub.
    /// </summary>
    private void OpenSellHub(int hubId)
    {
        _hubId = hubId;
        SetRetryAction(RequestHubPrices);
        RequestHubPrices();
        API.Hubs.OnGetHubPricesFinished += AM_API_Hubs_OnGetHubPricesFinished;
    }

    private void RequestHubPrices()
    {
        API.Hubs.GetHubPrices(_hubId.ToString());
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
    }

    void AM_API_Hubs_OnGetHubPricesFinished(SimpleJSON.JSONNode node)
    {
        HubSellPrices json = JsonUtility.FromJson<HubSellPrices>(node.ToString());
        API.Hubs.OnGetHubPricesFinished -= AM_API_Hubs_OnGetHubPricesFinished;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        // A status of 0 marks a server error, and the sell popup is not opened.
        if (json.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(json);
            return;
        }

        long sellprice = json.prices.totalSellPrice;

        // The popup is opened, then initialized with the hub id and the total sell price.
        SellHubPopup.Open("");

        SellHubPopup.Init(_hubId, sellprice);
    }

    public void OnSellHubButtonPressed()
    {
        API.Hubs.OnSellHubFinished += HandlerOnSellHubFinished;
        SetRetryAction(RequestSellHub);
        // Set here and cleared in HandlerOnSellHubFinished, so it brackets the sale request.
        AndroidExit.DoNotClose = true;
        RequestSellHub();
    }

    private void RequestSellHub()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        API.Hubs.SellHub(_hubId.ToString(), SellHubPopup.HubToMoveId.ToString());
    }

    private void HandlerOnSellHubFinished(SimpleJSON.JSONNode node)
    {
        HubSell hubSell = JsonUtility.FromJson<HubSell>(node.ToString());
        API.Hubs.OnSellHubFinished -= HandlerOnSellHubFinished;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        AndroidExit.DoNotClose = false;
        if (hubSell.status == 0)
        {
            // Shows the full error message, or the short message when the full one is empty.
            ErrorPopup.DisplayErrorWithContent(!string.IsNullOrEmpty(hubSell.fullErrorMessage) ? hubSell.fullErrorMessage : hubSell.message);
        }
        else if (hubSell.aircraftWeShouldWaitProfile != null && hubSell.aircraftWeShouldWaitProfile.id != 0)
        {
            // When the answer names an aircraft profile with a non-zero id, the sale counts as not
            // done: its message is shown, a failed notification is raised, and the cached hub list
            // is kept.
            ErrorPopup.DisplayErrorWithContent(hubSell.message);
            MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.SELLHUB);
        }
        else
        {
            // On success, the sold hub is removed from the cached list by id before resources,
            // notifications and the hub counter refresh.
            LoadingHandler.Hubs.hubList = LoadingHandler.Hubs.hubList.Where(x => x.id != _hubId).ToArray();
            ResourcesUpdater.UpdateResources();
            MainRouter.InGameNotifHandler.NotifySuccess(InGameNotifHandler.Type.SELLHUB);
            _idleWorkers = hubSell.iata;

            // Update hub counter
            AirlineInfo.UpdateHubCount();

            // If the sale leaves idle employees, the idle-employees popup opens; otherwise the
            // flow ends by closing the popups.
            if (_idleWorkers.idleWorkers > 0)
            {
                OpenTooMuchEmployeePopup();
            }
            else
            {
                FinishSellHubProcess();
            }
        }

        // This runs on every outcome, including errors.
        AirlineInfo.RefreshAirlineInfo();
        SellHubPopup.Close();
        AMPopupManager.CloseAllPopup();
    }

    private void OpenTooMuchEmployeePopup()
    {

        IdleEmployeesPopup.Open(_idleWorkers);
    }

    public void FinishSellHubProcess()
    {
        AMPopupManager.CloseAllPopup();
    }

    /// <summary>
    /// Detaching both handlers here stops a closed popup from receiving an answer to a request that
    /// is still pending.
    /// </summary>
    protected override void Clean()
    {
        base.Clean();
        API.Hubs.OnGetHubPricesFinished -= AM_API_Hubs_OnGetHubPricesFinished;
        API.Hubs.OnSellHubFinished -= HandlerOnSellHubFinished;
    }

    private void OnDestroy()
    {
        _filter.RemoveListeners();
    }

    protected override void InitNewFilteredItem(KeyValuePair<NetworkHubListEntry, GameObject> entry, SortableNetworkHubItem sortableElement)
    {
        entry.Key.SetHubProfile(sortableElement.HubProfile);
        // The id is copied into a local so each button's closure keeps its own row's hub.
        var hubId = sortableElement.HubProfile.id;
        entry.Key.SellButton.AddEvent(() => { OpenSellHub(hubId); });
    }

    protected override FilterHandler<SortableNetworkHubItem> GetFilter()
    {
        return _filter;
    }

    protected override SortableNetworkHubItem NewSortableElement(Hub apiObject)
    {
        return new SortableNetworkHubItem(apiObject);
    }
}
