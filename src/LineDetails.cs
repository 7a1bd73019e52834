/*
 * Displays one route flown from a hub and offers actions on it. InitWithParams reads the route and
 * hub from the hashtable, fills the flag, detail and demand labels, and then asks the server for
 * the line profile. The profile and in-game time kept from that reply are needed before the
 * flights popup or the sell confirmation can open, and both buttons resend the request while the
 * profile is missing. Each response handler unsubscribes itself and ends the loader started by its
 * request, and Clean removes any handler still attached.
 */
using System;
using System.Collections;
using APIJSON.BFA_HUBS;
using APIJSON.BFA_LINE;
using APIJSON.IATA;
using APIJSON.LINE;
using Facebook.Unity;
using Helper;
using I2.Loc;
using UnityEngine;

public class LineDetails : AMPopupStandard {
    private const string SellRouteTitleTranslationKey = "Popup/LineDetailsPopup/SellRoute/Title";
    private const string SellRouteDescriptionTranslationKey = "Popup/LineDetailsPopup/SellRoute/Description";
    /// <summary>
    /// Currency token passed to AddCurrencyAndFormat for the benefits label and the selling price.
    /// </summary>
    private const string Dollars = ":dollars:";

    [Header("Line id")]
    public UITexture hubFlag;
    public UITexture destinationFlag;
    public UILabel iataCodes;
    public UILabel airportNames;
    [Header("Details")]
    public UILabel category;
    public UILabel distance;
    public UILabel turnover;
    public UILabel benefits;
    public UISprite PerformanceSprite;
    public UILabel incidents;
    [Header("Demand")]
    public UILabel economy;
    public UILabel business;
    public UILabel first;
    public UILabel cargo;
    public GameObject cargoParent;

    /// <summary>
    /// _route and _hub come from InitWithParams; _lineProfile stays null until a line request
    /// succeeds, and _dtIg is set only by the first-load handler.
    /// </summary>
    private Route _route;
    private Hub _hub;
    private DateTime _dtIg;
    private LineProfile _lineProfile;

    /// <summary>
    /// The hash must hold a Route under "route" and a Hub under "hub", or the casts throw. _hub
    /// must be assigned before InitID, which reads the hub's flag path.
    /// </summary>
    public override void InitWithParams(Hashtable hash) {
        base.InitWithParams(hash);
        _route = (Route) hash["route"];
        _hub = (Hub) hash["hub"];
        InitID(_route);
        InitDetails(_route);
        InitDemand(_route.remainingDemand);
        InitLineRequest();
    }

    /// <summary>
    /// A value of zero or more gets the positive colour, so 0 shows as positive and -120 shows as
    /// negative. The cargo row is switched on only when the airline has cargo, and this method
    /// never switches it off.
    /// </summary>
    private void InitDemand(APIJSON.BFA_LINE.Demand remainingDemand) {
        economy.text = remainingDemand.eco.FormatNumberWithSeparator();
        economy.color = remainingDemand.eco >= 0 ? AMColors.PositiveNumberColor : AMColors.NegativeNumberColor;
        business.text = remainingDemand.bus.FormatNumberWithSeparator();
        business.color = remainingDemand.bus >= 0 ? AMColors.PositiveNumberColor : AMColors.NegativeNumberColor;
        first.text = remainingDemand.first.FormatNumberWithSeparator();
        first.color = remainingDemand.first >= 0 ? AMColors.PositiveNumberColor : AMColors.NegativeNumberColor;
        if (AirlineInfo.HasCargo) {
            cargoParent.SetActive(true);
            cargo.text = remainingDemand.cargo.FormatNumberWithSeparator() + " t";
            cargo.color = remainingDemand.cargo >= 0 ? AMColors.PositiveNumberColor : AMColors.NegativeNumberColor;
        }
    }

    private void InitDetails(Route route) {
        // The shown category is the lower of the two airports' values, so categories 3 and 5
        // display "3".
        category.text = Mathf.Min(route.airportOne.category, route.airportTwo.category).ToString();
        distance.text = route.distance + " km";
        turnover.text = route.ca.AddCurrencyAndFormat(" :dollars:");
        benefits.text = _route.benefits.AddCurrencyAndFormat(Dollars);
        // Only -1, 0 and 1 have a sprite; any other value leaves the sprite as it was.
        switch (route.performance) {
            case -1:
                AMTools.ApplySprite(PerformanceSprite, "Picto_Value1");
                break;
            case 0:
                AMTools.ApplySprite(PerformanceSprite, "Picto_Value2");
                break;
            case 1:
                AMTools.ApplySprite(PerformanceSprite, "Picto_Value3");
                break;
        }

        // The count is appended straight after the translated term, with no separator added here.
        incidents.text =
            LocalizationManager.GetTermTranslation("Popup/LineDetailsPopup/Incidents") + route.incidents.incidentNb;
    }

    /// <summary>
    /// The first flag comes from the hub's own airport, and the names label shows only the
    /// destination airport.
    /// </summary>
    private void InitID(Route route) {
        WebTextureHelper.Instantiate(_hub.airport.country.flagPath, hubFlag).Load();
        WebTextureHelper.Instantiate(route.airportTwo.country.flagPath, destinationFlag).Load();
        iataCodes.text = route.airportOne.iata + " / " + route.airportTwo.iata;
        airportNames.text = route.airportTwo.city + " " + route.airportTwo.name;
    }

    /// <summary>
    /// After a reset, the refresh handler is used so that the demand labels are redrawn from fresh
    /// server data.
    /// </summary>
    public override void StartAfterReset() {
        base.StartAfterReset();
        InitLineRequestForPaxRefresh();
    }

    public void OpenLineTypicalWeek() {
        Hashtable hash = new Hashtable {
            {"hub", _hub},
            {"route", _route}
        };
        PopupOpener.HashOpenLineTypicalWeek(hash, false, false, true, false);
    }

    public void OpenAircraftPurchase() {
        var hash = new Hashtable {
            {"route", _route},
            {"hub", _hub},
            {"type", "buy"}
        };
        PopupOpener.HashOpenAircraftPurchaseTransitionPopup(hash, false, false, true, true);
    }

    public void OpenScheduleFlight() {
        // Stores the hub id in a static field before the aircraft selection popup opens.
        FooterSelectLineButton.referenceHubID = _hub.id;
        Hashtable hash = new Hashtable {
            {"hub", _hub},
            {"route", _route}
        };
        PopupOpener.HashOpenPlanningAircraftSelection(hash, false, false, true);
    }

    public void OpenPricesManagement() {
        Hashtable hash = new Hashtable {
            {"hubFlagPath", _hub.airport.country.flagPath},
            {"hubIata", _hub.airport.iata},
            {"lineId", _route.id}
        };
        PopupOpener.HashOpenPricesManagement(hash);
    }

    public void OpenIncidents() {
        Hashtable hash = new Hashtable {
            {"lineId", _route.id}
        };
        PopupOpener.HashOpenIncidentsHistoryMyLine(hash);
    }

    /// <summary>
    /// Without a profile, the click only resends the request, so the user has to click again once
    /// the reply arrives.
    /// </summary>
    public void OpenRouteFlightPopup() {
        // this means that line request could not be completed. Probably due to network issue.
        // so try to request again.
        if (_lineProfile == null) {
            InitLineRequest();
            return;
        }

        Hashtable hash = new Hashtable {
            {"hubFlagPath", _hub.airport.country.flagPath},
            {"hubIata", _hub.airport.iata},
            {"line", _lineProfile},
            {"lineId", _route.id},
            {"timestamp", _dtIg.TimeStamp()}
        };
        PopupOpener.HashOpenLineFlights(hash);
    }

    /// <summary>
    /// Action 1 starts the sale and action 2 closes the popup. The description's #ROUTE and #AMOUNT
    /// placeholders are filled here. This needs _lineProfile, which OnSellRouteButtonClicked checks
    /// first.
    /// </summary>
    private void OpenSellRouteConfirmationPopup() {
        var popup = HomePopupManager.ConfirmationPopup();
        popup.SetAction1(InitSellLineRequest);
        popup.SetAction2(popup.Close);
        popup.ContentUILabel.text = LocalizationManager
            .GetTermTranslation(SellRouteDescriptionTranslationKey)
            .Replace("#ROUTE",
                $"{_route.airportOne.iata} - {_route.airportOne.city} / {_route.airportTwo.iata} - {_route.airportTwo.city}")
            .Replace("#AMOUNT", _lineProfile.sellingPrice.AddCurrencyAndFormat(Dollars));
        popup.Open(SellRouteTitleTranslationKey);
    }

    private void OpenExcessStaffPopup(IATAIdleWorker idleWorkers) {
        IdleEmployeesPopup.Open(idleWorkers);
    }

    public void OnSellRouteButtonClicked() {
        // this means that line request could not be completed. Probably due to network issue.
        // so try to request again.
        if (_lineProfile == null) {
            InitLineRequest();
            return;
        }

        OpenSellRouteConfirmationPopup();
    }

    /// <summary>
    /// The handler is subscribed before the request is sent so the reply cannot arrive unheard. The
    /// retry action only resends, because the subscription stays in place until a reply removes it.
    /// </summary>
    private void InitLineRequest() {
        AM.API.Lines.OnLineRequestFinished += OnLineRequestFinished;
        SetRetryAction(RequestLine);
        RequestLine();
    }

    private void InitLineRequestForPaxRefresh() {
        AM.API.Lines.OnLineRequestFinished += OnLineRequestFinishedRefreshPax;
        SetRetryAction(RequestLine);
        RequestLine();
    }

    /// <summary>
    /// The loader blocks input; whichever handler receives the reply ends it.
    /// </summary>
    private void RequestLine() {
        // temporarily display to prevent clicking while data was not yet received from the server.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Lines.RequestLine(_route.id.ToString());
    }

    /// <summary>
    /// Closing the app on the back button is disabled while the sale runs, and the completion
    /// handler enables it again. The confirmation popup is closed before the request is sent.
    /// </summary>
    private void InitSellLineRequest() {
        AndroidExit.DoNotClose = true;
        HomePopupManager.ConfirmationPopup().Close();
        AM.API.Lines.OnLineClosed += OnLineClosedFinished;
        SetRetryAction(SellRoute);
        SellRoute();
    }

    private void SellRoute() {
        // temporarily display to prevent clicking while data was not yet received from the server.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Lines.CloseLine(_route.id.ToString());
    }

    /// <summary>
    /// Status 0 means failure: the server error and a failure notice are shown, and this popup
    /// stays open.
    /// </summary>
    private void OnLineClosedFinished(SimpleJSON.JSONNode node) {
        LineClose lineClose = JsonUtility.FromJson<LineClose>(node.ToString());
        AM.API.Lines.OnLineClosed -= OnLineClosedFinished;
        AndroidExit.DoNotClose = false;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        if (lineClose.status == 0) {
            ErrorPopup.DisplayErrorFromServer(lineClose);
            MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.SELLROUTE);
            return;
        }

        MainRouter.InGameNotifHandler.NotifySuccess(InGameNotifHandler.Type.SELLROUTE);
        ResourcesUpdater.UpdateResources();
        AMPopupManager.CloseAllPopup();
        AirlineInfo.RefreshAirlineInfo();
        // The hub's distance total loses this route's length, so a 5000 km hub with a 1200 km
        // route drops to 3800.
        _hub.distance -= _route.distance;
        // The idle staff popup opens after CloseAllPopup, so that call does not close it.
        if (lineClose.iata.idleWorkers > 0) {
            OpenExcessStaffPopup(lineClose.iata);
        }
    }

    /// <summary>
    /// On failure, _lineProfile keeps its previous value, which is null on first load, so the
    /// buttons will retry.
    /// </summary>
    private void OnLineRequestFinished(LineProfileResult lineProfileResult) {
        AM.API.Lines.OnLineRequestFinished -= OnLineRequestFinished;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        if (lineProfileResult.status == 0) {
            ErrorPopup.DisplayErrorFromServer(lineProfileResult);
            return;
        }

        _lineProfile = lineProfileResult.line;
        _dtIg = lineProfileResult.inGameDateTime.GetDateTime();
    }

    /// <summary>
    /// The four demand values are copied into the route's own demand object, so both the redraw and
    /// the _route handed to other popups carry the refreshed numbers. _dtIg is not updated on this
    /// path.
    /// </summary>
    private void OnLineRequestFinishedRefreshPax(LineProfileResult lineProfileResult) {
        AM.API.Lines.OnLineRequestFinished -= OnLineRequestFinishedRefreshPax;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        if (lineProfileResult.status == 0) {
            ErrorPopup.DisplayErrorFromServer(lineProfileResult);
            return;
        }

        _lineProfile = lineProfileResult.line;
        _route.remainingDemand.eco = _lineProfile.remainingDemand.eco;
        _route.remainingDemand.bus = _lineProfile.remainingDemand.bus;
        _route.remainingDemand.first = _lineProfile.remainingDemand.first;
        _route.remainingDemand.cargo = _lineProfile.remainingDemand.cargo;

        InitDemand(_route.remainingDemand);
    }

    /// <summary>
    /// Removing a handler that is not subscribed has no effect, so all three handlers are removed
    /// regardless of which requests ran.
    /// </summary>
    private void CleanRequests() {
        AM.API.Lines.OnLineRequestFinished -= OnLineRequestFinished;
        AM.API.Lines.OnLineRequestFinished -= OnLineRequestFinishedRefreshPax;
        AM.API.Lines.OnLineClosed -= OnLineClosedFinished;
    }

    /// <summary>
    /// Detaches from the API events when the popup is cleaned, so a reply arriving later does not
    /// call into it.
    /// </summary>
    protected override void Clean() {
        base.Clean();
        CleanRequests();
    }
}
