/*
 * Fills one row of a route list from a Route and a hub id. SetRouteProfile stores the route and
 * runs the setters in turn; the airport illustration is drawn only in the vertical layout. The
 * vertical layout shows demand as a translated caption with inline colour markup, and the
 * horizontal one as a bare number coloured through the label. A click on the select button opens
 * line details with the route and its hub. RefreshPaxInfo writes new demand into the stored route
 * and redraws only the demand labels. EndLoading shows the row's widgets once the owning list has
 * repositioned them.
 */
using APIJSON.BFA_LINE;
using I2.Loc;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using APIJSON.BFA_HUBS;

public class NetworkRouteListEntry : MonoBehaviour
{
    public UITexture HubFlag;
    public UILabel IataCityLabel;
    public UILabel AirportNameLabel;
    public UISprite IncidentLevelSprite;
    public HubAndLineCategoryTextureAdapter AirportTexture;
    public UILabel DistanceLabel;
    public UILabel TurnoverLabel;
    public UILabel BenefitsLabel;
    public UISprite PerformanceSprite;
    public UITable DemandTable;
    public UILabel EcoDemandLabel;
    public UILabel BusDemandLabel;
    public UILabel FirstDemandLabel;
    public GameObject CargoDemandObject;
    public UILabel CargoDemandLabel;
    public LoadWithoutClippingHelper loadWithoutClippingHelper;
    public Helper.Button SelectButton;
    /// <summary>
    /// Reads the stored route, so SetRouteProfile must have run before this property is used.
    /// </summary>
    public int RouteId { get => _route.id; }

    private Route _route;
    private int _hubID;
    private bool _isVerticalList;

    public void SetRouteProfile(Route route, int hubID, bool isVerticalList)
    {
        _route = route;
        _hubID = hubID;
        _isVerticalList = isVerticalList;
        SetHubTexture();
        SetIataCity();
        SetAirportName();
        SetIncident();

        if (_isVerticalList)
        {
            SetAirportIllustration();
        }
        SetDistance();
        SetPerformances();
        SetSeats();
        SetLineDetails();
    }

    private void SetLineDetails()
    {
        Hashtable data = new Hashtable();
        // Finds the hub in the loaded hub list; if no hub has this id, null is passed on under
        // "hub".
        Hub hub = LoadingHandler.Hubs.hubList.FirstOrDefault(x => x.id == _hubID);
        data.Add("route", _route);
        data.Add("hub", hub);
        // The lambda captures data, so the popup receives this route object and the hub found
        // above.
        SelectButton.uiButton.onClick.Add(new EventDelegate(() => PopupOpener.HashOpenLineDetails(data)));
    }

    private void SetHubTexture()
    {
        // The flag comes from the country of the route's second airport, airportTwo.
        Helper.WebTextureHelper.Instantiate(_route.airportTwo.country.flagPath, HubFlag).Load(0.25f);
    }

    private void SetIataCity()
    {
        IataCityLabel.text = _route.airportTwo.iata + " - " + _route.airportTwo.city;
    }

    private void SetAirportName()
    {
        AirportNameLabel.text = _route.airportTwo.name;
    }

    private void SetIncident()
    {
        // Both counts at zero give None. Only ordinary incidents give Minor. Any no-flight
        // incident gives Heavy, whatever incidentNb is: for example, incidentNb 0 and
        // incidentNoFlightNb 2 give Heavy. Counts that fit none of these, such as negative ones,
        // leave the sprite unchanged.
        if (_route.incidents.incidentNb == 0 && _route.incidents.incidentNoFlightNb == 0)
        {
            Helper.MaintenanceColors.SetIncidentLevelOnSprite(IncidentLevelSprite, Helper.MaintenanceColors.IncidentState.None);
        }
        if (_route.incidents.incidentNb > 0 && _route.incidents.incidentNoFlightNb == 0)
        {
            Helper.MaintenanceColors.SetIncidentLevelOnSprite(IncidentLevelSprite, Helper.MaintenanceColors.IncidentState.Minor);
        }
        else if (_route.incidents.incidentNoFlightNb > 0)
        {
            Helper.MaintenanceColors.SetIncidentLevelOnSprite(IncidentLevelSprite, Helper.MaintenanceColors.IncidentState.Heavy);
        }
    }

    private void SetAirportIllustration()
    {
        AirportTexture.SetCategoryTexture(_route.airportTwo.category);
    }

    private void SetDistance()
    {
        // The unit abbreviation follows the number directly, with no space between them.
        DistanceLabel.text = string.Format("{0}{1}", _route.distance.FormatNumberWithSeparator(), LocalizationManager.GetTermTranslation("BaseTranslation/Distance/Short"));
    }

    private void SetPerformances()
    {
        TurnoverLabel.text = _route.ca.AddCurrencyAndFormat();
        BenefitsLabel.text = _route.benefits.AddCurrencyAndFormat();

        // Only -1, 0 and 1 are mapped; any other performance value leaves the sprite as it was.
        switch (_route.performance)
        {
            case -1:
                PerformanceSprite.ApplySprite("Picto_Value1");
                break;

            case 0:
                PerformanceSprite.ApplySprite("Picto_Value2");
                break;

            case 1:
                PerformanceSprite.ApplySprite("Picto_Value3");
                break;
        }
    }

    private void SetSeats()
    {
        // The horizontal layout is the default; the vertical one is used only when the row was set
        // up as vertical.
        if (!_isVerticalList)
        {
            SetSeatsHorizontal();
            return;
        }
        SetSeatsVertical();
    }

    private void SetSeatsHorizontal()
    {
        SetSeatValueHorizontal(EcoDemandLabel, _route.remainingDemand.eco);
        SetSeatValueHorizontal(BusDemandLabel, _route.remainingDemand.bus);
        SetSeatValueHorizontal(FirstDemandLabel, _route.remainingDemand.first);
        if (AirlineInfo.HasCargo)
        {
            // The cargo row is shown only for airlines with cargo, and the table is repositioned
            // after each toggle so the rows close up or make room.
            CargoDemandObject.SetActive(true);
            DemandTable.Reposition();
            SetSeatValueHorizontal(CargoDemandLabel, _route.remainingDemand.cargo);
            // The tons abbreviation is appended after the formatted number.
            CargoDemandLabel.text += LocalizationManager.GetTermTranslation("BaseTranslation/Tons/Short");
        }
        else
        {
            CargoDemandObject.SetActive(false);
            DemandTable.Reposition();
        }
    }

    private void SetSeatValueHorizontal(UILabel demandLabel, int value)
    {
        demandLabel.text = value.FormatNumberWithSeparator();
        // Zero counts as positive demand.
        demandLabel.color = value >= 0 ? AMColors.PositiveNumberColor : AMColors.NegativeNumberColor;
    }

    private void SetSeatsVertical()
    {
        SetSeatValueVertical(EcoDemandLabel, "BaseTranslation/Economy", _route.remainingDemand.eco);
        SetSeatValueVertical(BusDemandLabel, "BaseTranslation/Business", _route.remainingDemand.bus);
        SetSeatValueVertical(FirstDemandLabel, "BaseTranslation/First", _route.remainingDemand.first);
        if (AirlineInfo.HasCargo)
        {
            CargoDemandObject.SetActive(true);
            DemandTable.Reposition();
            SetSeatValueVertical(CargoDemandLabel, "BaseTranslation/Cargo", _route.remainingDemand.cargo);
            // The vertical text ends with the colour-closing tag [-]; putting the tons
            // abbreviation before it keeps the unit inside the coloured span.
            CargoDemandLabel.text = CargoDemandLabel.text.Replace("[-]", LocalizationManager.GetTermTranslation("BaseTranslation/Tons/Short") + "[-]");
        }
        else
        {
            CargoDemandObject.SetActive(false);
            DemandTable.Reposition();
        }
    }

    private void SetSeatValueVertical(UILabel demandLabel, string translationKey, int value)
    {
        // French adds a space before the colon, which gives " : " instead of ": ".
        var initialSpaceOrPus = ": ";
        if (LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French))
            initialSpaceOrPus = " " + initialSpaceOrPus;

        demandLabel.text = LocalizationManager.GetTermTranslation(translationKey) + initialSpaceOrPus;
        // ColorUtility.ToHtmlStringRGB gives six hex digits without "#", so the result reads like
        // "Economy: [RRGGBB]250[-]". [-] closes the colour opened by the bracketed hex code.
        if (value >= 0)
            demandLabel.text += @"[" + ColorUtility.ToHtmlStringRGB(AMColors.PositiveNumberColor) + "]" + value.FormatNumberWithSeparator() + @"[-]";
        else
            demandLabel.text += @"[" + ColorUtility.ToHtmlStringRGB(AMColors.NegativeNumberColor) + "]" + value.FormatNumberWithSeparator() + @"[-]";
    }

    public void EndLoading()
    {
        loadWithoutClippingHelper.ShowWidgets();
    }

    public void RefreshPaxInfo(int eco, int bus, int first, int cargo)
    {
        // Overwrites the stored route's remaining demand, then redraws only the demand labels, in
        // the layout chosen when the row was set up.
        _route.remainingDemand.eco = eco;
        _route.remainingDemand.first = first;
        _route.remainingDemand.bus = bus;
        _route.remainingDemand.cargo = cargo;
        SetSeats();
    }
}
