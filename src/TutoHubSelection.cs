/*
 * Tutorial step that lists the hubs for sale in the country stored on the manager and lets the
 * player buy one. The list response fills the grid, ordered by activity and then category, or
 * shows the warning. A successful purchase records the hub id and IATA code on the manager, shows
 * a reward whose callback is Advance, and marks the step as purchased, which blocks back
 * navigation. Both API callbacks unsubscribe themselves and are also removed in Clean.
 */
using System.Collections.Generic;
using I2.Loc;
using System.Linq;

public class TutoHubSelection : TutoGrid<HubPurchaseElement, APIJSON.HUBS.HubToBuyHub>
{
    /// <summary>
    /// This is static, so the first back press across all instances jumps back two, and every later
    /// one jumps back one.
    /// </summary>
    private static bool isFirstSkip = true;
    private static int NoTutoHubsInThisCountry = 306;

    /// <summary>
    /// IATA code of the hub being bought, kept so the purchase callback can store it as the hub
    /// name.
    /// </summary>
    private string iata = "";

    public override void Init()
    {
        base.Init();
        StartLoadHubsRequest();
    }

    private void StartLoadHubsRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Hubs.OnHubToBuyRequestFinished -= OnHubsLoaded;
        AM.API.Hubs.OnHubToBuyRequestFinished += OnHubsLoaded;
        AM.API.Hubs.RequestHubToBuy(_myManager._countryCode);
        SetRetryAction(StartLoadHubsRequest);
    }

    private void OnHubsLoaded(APIJSON.HUBS.HubToBuy hubToBuy)
    {
        AM.API.Hubs.OnHubToBuyRequestFinished -= OnHubsLoaded;
        // A status of 0 is a failure, except for errorCode NoTutoHubsInThisCountry, which falls
        // through to the normal path; there, an empty hub list shows the warning.
        if (hubToBuy.status == 0 && hubToBuy.errorCode != NoTutoHubsInThisCountry)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(hubToBuy);
            warning.SetActive(true);
        }
        else
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            bool isEmpty = AMTools.IsNullEmpty(hubToBuy.hubs);
            warning.SetActive(isEmpty);
            if (!isEmpty)
            {
                List<APIJSON.HUBS.HubToBuyHub> hubs = hubToBuy.hubs.ToList();
                // For example, hubs with (activity, category) of (5,2), (3,1) and (5,4) end up
                // ordered (5,4), (5,2), (3,1).
                hubs = hubs.OrderByDescending(hub => hub.activity).ThenByDescending(hub => hub.category).ToList();
                // entries is reset only when there are hubs; an empty answer leaves the previous
                // entries as they were.
                entries = new List<HubPurchaseElement>();
                for (int i = 0; i < hubs.Count; i++)
                {
                    CreateItem(hubs[i], i);
                }
                UpdateGrid();
            }
        }
    }

    protected override void RequestBuyFromEntry(APIJSON.HUBS.HubToBuyHub hub)
    {
        base.RequestBuyFromEntry(hub);
        AM.API.Hubs.OnHubToBuySendFinished -= OnHubBuyFinished;
        AM.API.Hubs.OnHubToBuySendFinished += OnHubBuyFinished;
        iata = hub.iata;
        AM.API.Hubs.SendHubToBuy(iata);
        // DoNotClose stays true while the purchase is pending; OnHubBuyFinished clears it on
        // either outcome.
        AndroidExit.DoNotClose = true;
        // The retry resends the purchase for the same hub.
        SetRetryAction(() => RequestBuyFromEntry(hub));
    }

    private void OnHubBuyFinished(APIJSON.HUBS.HubBuy hubBuy)
    {
        AM.API.Hubs.OnHubToBuySendFinished -= OnHubBuyFinished;
        AndroidExit.DoNotClose = false;
        if (hubBuy.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(hubBuy);
        }
        else
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            HidePopup();
            RewardPopupManager.ShowReward(RewardPopupManager.RewardType.TutoHub, Advance, null);
            SophiaHelp.Instance.Display(SophiaHelp.DialogType.Top);
            AudioManager.Instance.PlayOneShot("event:/Specials/installation_done");
            _myManager._hubId = hubBuy.hub.id;
            _myManager._hubName = iata;
            // Once a hub is bought, ReturnButtonUse ignores back presses unless the buy popup is
            // open.
            hasPurchased = true;
            AMTools.AnalyticsTrackEvent("step12_hub_buy");
        }
    }

    public override void SetSophia ()
    {
        SophiaHelp.Instance.Display (SophiaHelp.DialogType.Top, LocalizationManager.GetTermTranslation("Popup/Tuto/HubSelection/Sophia"), null, 80f);
    }

    protected override void Clean()
    {
        base.Clean();
        AM.API.Hubs.OnHubToBuyRequestFinished -= OnHubsLoaded;
        AM.API.Hubs.OnHubToBuySendFinished -= OnHubBuyFinished;
    }

    public override void ReturnButtonUse()
    {
        // An open buy popup is closed first; otherwise back leaves the step only before a
        // purchase.
        if (_buyPopup.IsOpen())
        {
            _buyPopup.Close();
        }
        else if (!hasPurchased)
        {
            int backJump = 1;
            if (isFirstSkip)
            {
                isFirstSkip = false;
                backJump = 2;
            }

            AMPopupManager.CloseTutoPopup(backJump);
        }
    }
}
