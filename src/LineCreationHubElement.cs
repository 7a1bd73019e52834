/*
 * Row of the line-creation hub list. Init stores the Hub and fills the name, airport, category
 * texture, flag, tax, distance and demand gauges from it. GoToContinentSelection opens the
 * continent popup for that hub. Awake caches the category texture adapter used by InitAirportInfo,
 * so Awake must run before Init.
 */
using APIJSON.BFA_HUBS;
using UnityEngine;

public class LineCreationHubElement : MonoBehaviour
{
    public UILabel hubName;
    public UITexture flag;
    public UILabel airportName;
    public UILabel category;
    public UILabel taxesPerFlight;
    public UILabel linesKM;
    
    [Header("Gauges")]
    [SerializeField] private UIGauge _eco;
    [SerializeField] private UIGauge _bus;
    [SerializeField] private UIGauge _first;
    [SerializeField] private UIGauge _cargo;
    [SerializeField] private GameObject _cargoParent;
    
    private HubAndLineCategoryTextureAdapter _categoryTexture;
    private Hub _hub;

    private void Awake()
    {
        _categoryTexture = GetComponent<HubAndLineCategoryTextureAdapter>();
    }

    public void Init(Hub hub)
    {
        _hub = hub;

        InitHubNameDisplay();
        InitAirportInfo();
        InitCountryFlag();
        InitHubInfo();
        InitDemandGauges();
    }
    
    private void InitHubNameDisplay()
    {
        hubName.text = _hub.airport.iata;
        // The city is appended only when present, so an empty city leaves just the IATA code
        // instead of a trailing "IATA - ".
        if (!string.IsNullOrEmpty(_hub.airport.city))
            hubName.text += " - " + _hub.airport.city;
    }

    private void InitHubInfo()
    {
        taxesPerFlight.text = AMTools.AddCurrencyAndFormat(_hub.airport.tax, ":dollars:");
        linesKM.text = AMTools.FormatNumberWithSeparator(_hub.distance);
    }

    private void InitCountryFlag()
    {
        Helper.WebTextureHelper.Instantiate(_hub.airport.country.flagPath, flag).Load(0.25f, true, null);
    }

    private void InitAirportInfo()
    {
        airportName.text = _hub.airport.name;
        var hubCategory = _hub.airport.category;
        category.text = hubCategory.ToString();
        _categoryTexture.SetCategoryTexture(hubCategory);
    }

    private void InitDemandGauges()
    {
        _eco.SetGaugeFill(_hub.demand.eco);
        _bus.SetGaugeFill(_hub.demand.bus);
        _first.SetGaugeFill(_hub.demand.first);

        // The cargo gauge is shown and filled only for airlines with cargo; otherwise its parent
        // is hidden.
        if (AirlineInfo.HasCargo)
        {
            _cargoParent.SetActive(true);
            _cargo.SetGaugeFill(_hub.demand.cargo);
        }
        else
        {
            _cargoParent.SetActive(false);
        }
    }

    public void GoToContinentSelection()
    {
        // Only the hub is passed, so the continent popup finds no aircraft entry and keeps its
        // aircraft null.
        var hash = new System.Collections.Hashtable {{"hub", _hub}};
        PopupOpener.HashOpenLineCreationContinentSelection(hash, false, false, true, true);
    }
}
