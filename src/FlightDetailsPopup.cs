/*
 * Fills a flight-details popup from a ComplexFlightDetail passed under the "flightDetails" key of
 * the init hashtable. InitWithParams stores that object in _flightDetails, then UpdatePanels fills
 * the top, middle and bottom panels in that order, each reading from the shared field. The top
 * panel also looks up a FlightHandler for the aircraft, which enables the follow-flight toggler
 * and is later handed to the detail view by GoToFollowFlightPopup. Images load through
 * WebTextureHelper instances, and texts come from localization terms whose #VALUE, #PRICE and
 * #NUMBER placeholders are replaced with formatted numbers.
 */
using Helper;
using I2.Loc;
using System.Collections;
using UnityEngine;

public class FlightDetailsPopup : AMPopupStandard
{
    /// <summary>
    /// Currency marker that GetCurrencyString passes to AMTools.AddCurrencyAndFormat, so every
    /// amount in the popup is formatted with it.
    /// </summary>
    const string Dollars = ":dollars:";

    /// <summary>
    /// Translated terms are expected to contain placeholders: #VALUE for the flight number and
    /// aircraft-use terms, #PRICE and #NUMBER for the two price terms.
    /// </summary>
    const string FlightNumberTranslationKey = "Popup/FlightDetails/FlightNumber";
    const string AircraftUseTranslationKey = "Popup/FlightDetails/AircraftUse";
    const string PriceAndPassagersTranslationKey = "Popup/FlightDetails/PriceAndPassagers";
    const string PriceAndWeightTranslationKey = "Popup/FlightDetails/PriceAndWeight";

    //Top Panel
    [Header("Top Panel")]
    [SerializeField]
    UILabel _flightNumberLabel = null;
    [SerializeField]
    UILabel _routeAirportLabel = null;
    [SerializeField]
    UIElementToggler _followFlightToggler = null;

    //Middle Panel
    [Header("Middle Panel")]
    [SerializeField]
    UILabel _aircraftNameModelLabel = null;
    [SerializeField]
    UITexture _aircraftTexture = null;
    [SerializeField]
    UILabel _aircraftCategoryLabel = null;
    [SerializeField]
    UILabel _hubLabel = null;
    [SerializeField]
    UITexture _hubFlagTexture = null;
    [SerializeField]
    UILabel _aircraftRangeLabel = null;
    [SerializeField]
    UISprite _wearSprite = null;
    [SerializeField]
    UILabel _wearLabel = null;
    [SerializeField]
    UILabel _paxLabel = null;
    [SerializeField]
    UILabel _cargoLabel = null;
    [SerializeField]
    UIGauge _aircraftUseGauge = null;

    //Bottom Panel Finance Details
    [Header("Bottom Panel - Finance Details")]
    [SerializeField]
    UILabel _turnoverLabel = null;
    [SerializeField]
    UILabel _ticketSalesLabel = null;
    [SerializeField]
    UILabel _ancillaryIncomeLabel = null;
    [SerializeField]
    UILabel _flightCostLabel = null;
    [SerializeField]
    UILabel _fuelCostLabel = null;
    [SerializeField]
    UILabel _airportCostLabel = null;
    [SerializeField]
    UILabel _otherCostLabel = null;
    [SerializeField]
    UILabel _flightResultLabel = null;

    //Bottom Panel Ticket Price
    [Header("Bottom Panel - Ticket Price")]
    [SerializeField]
    UILabel _totalTicketSaleLabel = null;
    [SerializeField]
    UILabel _ecoTicketLabel = null;
    [SerializeField]
    UILabel _businessTicketLabel = null;
    [SerializeField]
    UILabel _firstClassTicketLabel = null;
    [SerializeField]
    UILabel _cargoTicketLabel = null;

    //Bottom Panel Round Trip Info
    [Header("Bottom Panel - Outbound Info")]
    [SerializeField]
    UILabel _outboundHubLabel = null;
    [SerializeField]
    UITexture _outboundHubFlagTexture = null;
    [SerializeField]
    UILabel _outboundBoardingTimeLabel = null;
    [SerializeField]
    UILabel _outboundTakeOffTimeLabel = null;
    [SerializeField]
    UILabel _outboundDisembarkTimeLabel = null;
    [SerializeField]
    UILabel _outboundReturnPreparationTimeLabel = null;
    [Header("Bottom Panel - Return Info")]
    [SerializeField]
    UILabel _returnHubLabel = null;
    [SerializeField]
    UITexture _returnHubFlagTexture = null;
    [SerializeField]
    UILabel _returnBoardingTimeLabel = null;
    [SerializeField]
    UILabel _returnTakeOffTimeLabel = null;
    [SerializeField]
    UILabel _returnDisembarkTimeLabel = null;
    [SerializeField]
    UILabel _returnReturnPreparationTimeLabel = null;

    /// <summary>
    /// Set only in InitWithParams; every Update and GoTo method dereferences it, so calling them
    /// earlier throws a NullReferenceException.
    /// </summary>
    APIJSON.FLIGHT.FlightDetail.ComplexFlightDetail _flightDetails = null;
    /// <summary>
    /// Null when FlightsInit has no handler for this aircraft; the follow-flight toggler is
    /// disabled in that case.
    /// </summary>
    FlightHandler _flightHandler = null;

    /// <summary>
    /// Used by the finance panel to colour the flight result, green-or-red style, by sign.
    /// </summary>
    Color PositiveColor { get { return AMColors.PositiveNumberColor; } }
    Color NegativeColor { get { return AMColors.NegativeNumberColor; } }

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        // Hashtable returns null for a missing key, so without "flightDetails" the field stays
        // null and UpdatePanels throws; a value of another type throws InvalidCastException here.
        _flightDetails = (APIJSON.FLIGHT.FlightDetail.ComplexFlightDetail)hash["flightDetails"];

        UpdatePanels();
    }

    void UpdatePanels()
    {
        UpdateTopPanel();
        UpdateMiddlePanel();
        UpdateBottomPanel();
    }

    void UpdateTopPanel()
    {
        // For example, a term "Flight #VALUE" with id 42 becomes "Flight 42".
        _flightNumberLabel.text = LocalizationManager.GetTermTranslation(FlightNumberTranslationKey).Replace("#VALUE", _flightDetails.id.ToString());
        // Gives e.g. "CDG - Paris / JFK - New York", with airportOne first and airportTwo second.
        _routeAirportLabel.text = string.Format("{0} - {1} / {2} - {3}", _flightDetails.line.airportOne.iata, _flightDetails.line.airportOne.city,
                                                                         _flightDetails.line.airportTwo.iata, _flightDetails.line.airportTwo.city);
        // Looks up the handler by aircraft id, not flight id; a null result turns the
        // follow-flight toggler off.
        _flightHandler = FlightsInit.instance.GetFlightHandler(_flightDetails.aircraft.id);
        _followFlightToggler.Enable(_flightHandler != null);
    }

    void UpdateMiddlePanel()
    {
        _aircraftNameModelLabel.text = string.Format("{0} - {1}", _flightDetails.aircraft.model.name, _flightDetails.aircraft.name);

        // Resolves the aircraft's skin by skinId and casts the result's Target to a Skin to read
        // its picture path.
        var skin_name = ((APIJSON.BFA_SKINS.Skin)LoadingHandler.Skins.GetSkinWithID(_flightDetails.aircraft.skinId).Target).picturePath;
        // The texture loads through the helper started by Load; the local variable is reused for
        // the next image.
        var webTextureHelper = WebTextureHelper.Instantiate(skin_name.GetDefaultResolution(), _aircraftTexture);
        webTextureHelper.Load();

        _aircraftCategoryLabel.text = _flightDetails.aircraft.model.category.ToString();
        _hubLabel.text = _flightDetails.line.airportOne.iata;

        // The hub shown here is always airportOne of the line.
        webTextureHelper = WebTextureHelper.Instantiate(_flightDetails.line.airportOne.flagPath, _hubFlagTexture);
        webTextureHelper.Load();

        _aircraftRangeLabel.text = AMTools.FormatNumberWithSeparator(_flightDetails.aircraft.model.range, false, false) + " km";

        int wearValue = _flightDetails.aircraft.wear;
        // wearValue is an int, so the "0.00" format always prints two zero decimals, e.g. 37 gives
        // "37.00%".
        _wearLabel.text = wearValue.ToString("0.00") + "%";
        // Bands are [0,10) Low, [10,40) Medium and [40,80) High. Everything else, including 80 and
        // above and any negative value, falls to Ultra. For example, 37 picks Medium.
        if (wearValue >= 0 && wearValue < 10)
        {
            _wearSprite.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Low);
        }
        else if (wearValue >= 10 && wearValue < 40)
        {
            _wearSprite.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Medium);
        }
        else if (wearValue >= 40 && wearValue < 80)
        {
            _wearSprite.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.High);
        }
        else
        {
            _wearSprite.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Ultra);
        }

        APIJSON.FLIGHT.FlightDetail.Seats seats = _flightDetails.aircraft.seats;
        // Shows the total followed by the per-class counts; eco 150, business 20 and first 8 give
        // "178(150/20/8)".
        _paxLabel.text = string.Format("{0}({1}/{2}/{3})", seats.eco + seats.business + seats.first, seats.eco, seats.business, seats.first);
        _cargoLabel.text = _flightDetails.aircraft.payload + " t";

        // The same utilization value fills the gauge and replaces #VALUE; 75 gives the text "75%"
        // and a fill of 75.
        string gaugeText = LocalizationManager.GetTermTranslation(AircraftUseTranslationKey).Replace("#VALUE", _flightDetails.aircraft.utilization + "%");
        _aircraftUseGauge.SetGaugeFill(_flightDetails.aircraft.utilization, gaugeText, false);
    }

    void UpdateBottomPanel()
    {
        UpdateFinanceDetailPanel();
        UpdateTicketPricePanel();
        UpdateRoundTripInfoPanel();
    }

    void UpdateFinanceDetailPanel()
    {

        APIJSON.FLIGHT.FlightDetail.Turnover turnover = _flightDetails.financialDetails.turnover;
        // Revenue figures are shown with their sign as received.
        _turnoverLabel.text = GetCurrencyString(turnover.ca);
        _ticketSalesLabel.text = GetCurrencyString(turnover.carriedCa.total);
        _ancillaryIncomeLabel.text = GetCurrencyString(turnover.additionalIncome);

        APIJSON.FLIGHT.FlightDetail.FlightCost flightCost = _flightDetails.financialDetails.flightCost;
        // Costs are negated so a cost of 12000 is formatted as -12000; paxCost feeds the "other
        // cost" label.
        _flightCostLabel.text = GetCurrencyString(-flightCost.totalCost);
        _fuelCostLabel.text = GetCurrencyString(-flightCost.kerozeneCost);
        _airportCostLabel.text = GetCurrencyString(-flightCost.taxCost);
        _otherCostLabel.text = GetCurrencyString(-flightCost.paxCost);

        _flightResultLabel.text = GetCurrencyString(_flightDetails.financialDetails.benefits);
        // A result of exactly zero counts as positive and uses PositiveColor.
        _flightResultLabel.color = _flightDetails.financialDetails.benefits >= 0 ? PositiveColor : NegativeColor;
    }

    void UpdateTicketPricePanel()
    {
        APIJSON.FLIGHT.FlightDetail.CarriedCA carriedCA = _flightDetails.financialDetails.turnover.carriedCa;
        // The same carriedCa.total also fills the ticket sales label in the finance panel.
        _totalTicketSaleLabel.text = GetCurrencyString(carriedCA.total);
        // Each class row combines the price per ticket with the number carried, through the
        // PriceAndPassagers term.
        _ecoTicketLabel.text = GetPassengerString(carriedCA.prices.priceEco, carriedCA.carried.eco);
        _businessTicketLabel.text = GetPassengerString(carriedCA.prices.priceBus, carriedCA.carried.bus);
        _firstClassTicketLabel.text = GetPassengerString(carriedCA.prices.priceFirst, carriedCA.carried.first);
        _cargoTicketLabel.text = GetCargoString(carriedCA.prices.pricePayload, carriedCA.carried.payload);
    }

    void UpdateRoundTripInfoPanel()
    {
        APIJSON.FLIGHT.FlightDetail.StepsDateTime stepsDateTime = _flightDetails.stepsDateTime;
        // Outbound rows use airportOne and the timestamps ending in 1; return rows use airportTwo
        // and those ending in 2.
        var webTextureHelper = WebTextureHelper.Instantiate(_flightDetails.line.airportOne.flagPath, _outboundHubFlagTexture);
        webTextureHelper.Load();

        _outboundHubLabel.text = string.Format("{0} - {1}", _flightDetails.line.airportOne.iata,  _flightDetails.line.airportOne.city);
        _outboundBoardingTimeLabel.text = GetDateString(stepsDateTime.boarding1);
        _outboundTakeOffTimeLabel.text = GetDateString(stepsDateTime.takeOff1);
        _outboundDisembarkTimeLabel.text = GetDateString(stepsDateTime.landing1);
        _outboundReturnPreparationTimeLabel.text = GetDateString(stepsDateTime.endOfLanding1);

        webTextureHelper = WebTextureHelper.Instantiate(_flightDetails.line.airportTwo.flagPath, _returnHubFlagTexture);
        webTextureHelper.Load();

        _returnHubLabel.text = string.Format("{0} - {1}", _flightDetails.line.airportTwo.iata, _flightDetails.line.airportTwo.city);
        _returnBoardingTimeLabel.text = GetDateString(stepsDateTime.boarding2);
        _returnTakeOffTimeLabel.text = GetDateString(stepsDateTime.takeOff2);
        _returnDisembarkTimeLabel.text = GetDateString(stepsDateTime.landing2);
        _returnReturnPreparationTimeLabel.text = GetDateString(stepsDateTime.endOfLanding2);
    }
    public void GoToPriceManagementPopup()
    {
        // The prices-management popup receives the hub flag path, hub IATA code and line id, with
        // the hub taken from airportOne.
        Hashtable item = new Hashtable();
        item.Add("hubFlagPath", _flightDetails.line.airportOne.flagPath);
        item.Add("hubIata", _flightDetails.line.airportOne.iata);
        item.Add("lineId", _flightDetails.line.id);
        PopupOpener.HashOpenPricesManagement(item);
    }

    public void GoToFollowFlightPopup()
    {
        // Closes every popup first, then opens the detail view with the handler found in
        // UpdateTopPanel, which is null if none was found.
        AMPopupManager.CloseAllPopup();
        FlightsInit.instance.OpenDetailFlight(_flightHandler);
    }

    /// <summary>
    /// All amounts here go through this helper, so they share the Dollars marker and the same two
    /// false flags.
    /// </summary>
    string GetCurrencyString(int value)
    {
        return AMTools.AddCurrencyAndFormat(value, Dollars, false, false);
    }

    string GetPassengerString(int ticketPrice, int nPassengers)
    {
        // Replaces #PRICE with the formatted price and #NUMBER with the separated count; for
        // example, "#NUMBER at #PRICE" with 120 and 85 becomes the count 120 and the price 85 in
        // the term's layout.
        return LocalizationManager.GetTermTranslation(PriceAndPassagersTranslationKey)
                                    .Replace("#PRICE", GetCurrencyString(ticketPrice))
                                    .Replace("#NUMBER", AMTools.FormatNumberWithSeparator(nPassengers, false, false));
    }

    string GetCargoString(int cargoTicket, int nTonnes)
    {
        // Same substitution as GetPassengerString, but with the cargo term and a weight in tonnes.
        return LocalizationManager.GetTermTranslation(PriceAndWeightTranslationKey)
                                    .Replace("#PRICE", GetCurrencyString(cargoTicket))
                                    .Replace("#NUMBER", AMTools.FormatNumberWithSeparator(nTonnes, false, false));
    }

    string GetDateString(APIJSON.GLOBAL.DateTime dateTime)
    {
        // Converts the API date to a System.DateTime, then formats it with the shared AMTools date
        // format.
        return AMTools.GetStringFormatedFromDate(dateTime.GetDateTime());
    }
}
