/*
 * Supplies line-specific data and actions to the PurchaseRecap base for buying a route from a hub.
 * GetInfoFromHash stores the hub, line and country, and the overridden getters answer the base's
 * questions about title, price, category and audit from that line. Purchase sends the open-line
 * request; OnPurchaseRequestFinished handles the result by building a Route and offering buy,
 * schedule or rent follow-ups in a reward popup. The audit overrides send an external audit and
 * copy its result back into _line.audit, which the reliability color and the audit button state
 * read.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON.AUDIT;
using APIJSON.BFA_HUBS;
using APIJSON.COUNTRY;
using APIJSON.GLOBAL;
using APIJSON.LINE;
using Helper;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;
using APIJSON.BFA_AIRCRAFT;
using APIJSON.BFA_LINE;
using Country = APIJSON.COUNTRY.Country;

public class LinePurchaseRecap : PurchaseRecap
{
    #region Constants
    /// <summary>
    /// Reliability indexes sent by the API. Only these three values are recognized; both lookups
    /// below throw on anything else.
    /// </summary>
    private const int ReliabilityGood = 0;
    private const int ReliabilityNeutral = 10;
    private const int ReliabilityBad = 100;

    private const string RewardDescriptionKey = "MicroPopup/RewardPopup/LinePurchase/Description";
    private const string RewardTitleKey = "MicroPopup/LinePurchaseRecap/PurchaseConfirmation/Title";

    /// <summary>
    /// Guided tour objective and step at which the audit step is skipped when the audit button ends
    /// up disabled.
    /// </summary>
    private const string AuditGTId = "route_open";
    private const int AuditGTStep = 6;
    #endregion


    #region Fields
    // Data
    private Hub _hub;
    private OpenHubLineLine _line;
    private Country _country;

    // Views
    [Header("Line purchase specials")]
    [SerializeField] private UILabel _distanceLabel;
    [SerializeField] private UILabel _auditEconomy;
    [SerializeField] private UILabel _auditBusiness;
    [SerializeField] private UILabel _auditFirst;
    [SerializeField] private UILabel _auditCargo;
    [SerializeField] private UISprite _auditReliabilityIcon;
    [SerializeField] private UIElementToggler _auditButtonToggler;
    #endregion
    
    #region UI Init
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        _distanceLabel.text = AMTools.FormatNumberWithSeparator(_line.distance, false, false, false) + " Km";
    }
    
    protected override void GetInfoFromHash(Hashtable hash)
    {
        base.GetInfoFromHash(hash);
        _hub = (Hub) hash["hub"];
        _line = (OpenHubLineLine)hash["line"];
        _country = (Country) hash["country"];
        // The tax comes from the line just read, formatted with the dollar currency token.
        _taxLabel.text = AMTools.AddCurrencyAndFormat(_line.tax, ":dollars:");
    }
    
    protected override string GetRecapTitle()
    {
        return _line.iata + " - " + _line.city;
    }

    protected override string GetAirportName()
    {
        return _line.name;
    }

    protected override int GetCategory()
    {
        return _line.category;
    }

    protected override float GetRawPrice()
    {
        return _line.price.raw;
    }

    protected override float GetSubsidies()
    {
        return _line.price.subvention;
    }

    protected override double GetFinalPrice()
    {
        return _line.price.final;
    }

    protected override double GetAuditPrice()
    {
        return _line.audit.price;
    }

    protected override bool AuditIsPaid()
    {
        // An audit whose economy demand is zero counts as unpaid, even though the audit object
        // exists.
        return _line.audit != null && _line.audit.pax.eco != 0;
    }
    
    protected override void InitAuditInfo()
    {
        base.InitAuditInfo();
        // Throws for any reliability index other than 0, 10 or 100.
        _auditReliabilityIcon.color = GetReliabilityColor(_line.audit.reliability.index);
        RefreshAuditButtonState();
    }

    static string GetReliabilityPictoFileName(int apiValue)
    {
        switch (apiValue)
        {
            case ReliabilityGood:
                return "Picto_Smiley3";
            case ReliabilityNeutral:
                return "Picto_Smiley2";
            case ReliabilityBad:
                return "Picto_Smiley1";
            default:
                throw new System.Exception($"API sent an unknown audit reliability value: {apiValue}");
        }
    }

    static Color GetReliabilityColor(int apiValue)
    {
        switch (apiValue)
        {
            case ReliabilityGood:
                return Color.green;
            case ReliabilityNeutral:
                return Color.yellow;
            case ReliabilityBad:
                return Color.red;
            default:
                throw new System.Exception($"API sent an unknown audit reliability value: {apiValue}");
        }
    }

    protected override void SetAuditElements()
    {
        Pax pax = _line.audit.pax;
        _auditEconomy.text = pax.eco.ToString();
        _auditBusiness.text = pax.bus.ToString();
        _auditFirst.text = pax.first.ToString();
        if (AirlineInfo.HasCargo)
        {
            // Cargo gets a "t" suffix. Without cargo, the whole container is hidden instead.
            _auditCargo.text = pax.cargo + "t";
        }
        else
        {
            HideCargoContainer();
        }
    }
    
    protected override string GetDescriptionLabel()
    {
        // With hub AAA and line BBB, #LINE# becomes "AAA - BBB".
        return LocalizationManager.GetTermTranslation("Popup/LinePurchaseRecap/Description").Replace("#LINE#",_hub.airport.iata+" - "+_line.iata);
    }

    protected override string GetPurchaseConfirmationTitleKey()
    {
        return RewardTitleKey;
    }

    protected override string GetPurchaseConfirmationDescriptionKey()
    {
        return "MicroPopup/LinePurchaseRecap/PurchaseConfirmation/Description";
    }
    #endregion


    #region Buying
    protected override void RegisterPurchaseAction()
    {
        // Subscribed before Purchase sends the request; removed in the handler or in Clean.
        AM.API.Lines.OnLineOpened += OnPurchaseRequestFinished;
    }

    protected override void Purchase()
    {
        AM.API.Lines.OpenLine(_hub.id, _line.iata);
    }

    private void OnPurchaseRequestFinished(SimpleJSON.JSONNode node)
    {
        // The node is turned back into a string so JsonUtility can fill the typed result.
        LineProfileResult json = JsonUtility.FromJson<LineProfileResult>(node.ToString());
        AM.API.Lines.OnLineOpened -= OnPurchaseRequestFinished;
        AndroidExit.DoNotClose = false;
        // On failure the confirmation popup is closed, the server error is shown, and the reward
        // flow does not run.
        if (json.status == 0)
        {
            AudioManager.Instance.PlayErrorSound();
            _confirmationPopup.Close();
            ErrorPopup.DisplayErrorFromServer(json);
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            return;
        }

        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // Route built locally for the follow-up popups. Its id comes from the server response,
        // distance and both airports from data already held, and incidents and remaining demand
        // start empty.
        APIJSON.BFA_LINE.Route route = new Route()
        {
            id = json.line.id,
            distance = _line.distance,
            airportOne = new APIJSON.BFA_LINE.Airport(_hub.airport),
            airportTwo = new APIJSON.BFA_LINE.Airport(_line, _country),
            incidents = new Incidents(),
            remainingDemand = new APIJSON.BFA_LINE.Demand()

        };

        // Save info for auto fill when user try to rent aircraft after purchase line
        API_AM_Info._lastLineBuy = _hub.id + "/" + json.line.id;

        ResourcesUpdater.UpdateResources();
        FlightsInit.UpdateFlightsOnce();
        AudioManager.Instance.PlayOneShot("event:/Specials/installation_done");
        // Adds the new line's distance from the response to the hub's total.
        _hub.distance += json.line.distance;
        // All three callbacks receive the same hub and route. The schedule and rent callbacks
        // close this reward popup before opening their next screen.
        RewardPopupManager.ShowRewardPopupWithDelay(
            RewardPopupManager.RewardType.LinePurchase,
            () => GoToBuyPlanePopup(_hub, route),
            () => GoToScheduleFlights(_hub, route),
            () => GoToRentPlanePopup(_hub, route), 
            RewardTitleKey,
            LocalizationManager.GetTermTranslation(RewardDescriptionKey).Replace("#IATA1", _hub.airport.iata).Replace("#IATA2", _line.iata),
            "",
            true,
            "",
            "",
            "");
    }
    #endregion
    
    #region Audit

    protected override void RegisterAuditCallback()
    {
        AM.API.Audit.OnSendNewExternalAuditRequestFinished += OnAuditRequestFinished;
    }

    protected override void SendAudit()
    {
        // Both ids are sent as strings, line id first, then hub id.
        AM.API.Audit.SendNewExternalAudit(_line.id.ToString(), _hub.id.ToString());
    }

    protected override void UnregisterAuditCallback()
    {
        AM.API.Audit.OnSendNewExternalAuditRequestFinished -= OnAuditRequestFinished;
    }

    protected override void UpdateLocalElement(BaseMessage auditResult)
    {
        // The cast expects an ExternalAuditLineResult; any other message type throws
        // InvalidCastException.
        AuditWithInt apiInfo = ((ExternalAuditLineResult) auditResult).audit;
        // Writing into _line.audit is what makes AuditIsPaid, SetAuditElements and the reliability
        // color reflect the new audit.
        _line.audit.pax.eco = apiInfo.demand.eco;
        _line.audit.pax.bus = apiInfo.demand.bus;
        _line.audit.pax.first = apiInfo.demand.first;
        _line.audit.pax.cargo = apiInfo.demand.cargo;
        _line.audit.date = apiInfo.date;
        _line.audit.reliability.index = apiInfo.reliability;
    }
    #endregion

    private static void GoToRentPlanePopup(Hub hub, Route route)
    {
        // Closes the reward popup and refreshes airline info, then opens the aircraft purchase
        // transition in rental mode with the route and hub.
        RewardPopupManager.CloseTwoButtonsReward();
        
        AirlineInfo.RefreshAirlineInfo();
        Hashtable param = new Hashtable();
        param.Add("route", route);
        param.Add("hub", hub);
        param.Add("type", "rental");
        PopupOpener.HashOpenAircraftPurchaseTransitionPopup(param);
    }

    private static void GoToScheduleFlights(Hub hub, Route route)
    {
        RewardPopupManager.CloseTwoButtonsReward();
        AirlineInfo.RefreshAirlineInfo();
        // Set before the planning popup opens, together with the hub and route passed in the
        // hashtable.
        FooterSelectLineButton.referenceHubID = hub.id;
        Hashtable hashtable = new Hashtable();
        hashtable.Add("hub", hub);
        hashtable.Add("route", route);
        PopupOpener.HashOpenPlanningAircraftSelection(hashtable);
    }
    
    protected override void Clean()
    {
        base.Clean();
        AM.API.Audit.OnSendNewExternalAuditRequestFinished -= OnAuditRequestFinished;
        // Removes both handlers so a late audit or purchase response doesn't reach a closed popup.
        AM.API.Lines.OnLineOpened -= OnPurchaseRequestFinished;
    }

    private void RefreshAuditButtonState()
    {
        // The button stays enabled while no audit is paid or reliability is worse than good. A
        // paid audit with index 10 leaves it enabled; index 0 disables it.
        _auditButtonToggler.Enable(!AuditIsPaid() || _line.audit.reliability.index > ReliabilityGood);
        if(GuidedTourManager.Instance.InProgress) { StartCoroutine(SkipGuidedTourStepIfNeeded()); }
    }
    
    /// <summary>
    /// After a frame, jumps to step 8 if the tour is on the route-opening objective at step 6 and
    /// the audit button is disabled.
    /// </summary>
    private IEnumerator SkipGuidedTourStepIfNeeded()
    {
        // wait for the element state to be initialized
        yield return new WaitForEndOfFrame();
        // Skip GT step if audit not available
        if(GuidedTourManager.Instance.CurrentGuidedTour.ObjectiveId.Equals(AuditGTId) && GuidedTourManager.CurrentStep == AuditGTStep && !_auditButtonToggler.IsEnabled)
            GuidedTourManager.JumpToStepOnSameScreen(8);
    }
}
