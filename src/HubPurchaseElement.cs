/*
 * Fills one cell of a hub purchase grid from a HubToBuyHub record. Init hands the record and flag
 * path to the base class, then sets the airport name, the category label and texture, the demand
 * gauges and an IATA–city title, and starts loading the flag. The setters read Source rather than
 * the hub argument, and they run after base.Init. SetCategory and SetGauges are virtual, so
 * subclasses can extend or gate them.
 */
using APIJSON.HUBS;
using UnityEngine;

public class HubPurchaseElement : PurchaseGridElement<HubToBuyHub>
{
    [Header("Base info")]
    [SerializeField] private UILabel _lineName;
    [SerializeField] private UILabel _airportName;
    [SerializeField] private UILabel _categoryNumber;
    [SerializeField] private UITexture _flagTexture;
    [SerializeField] private UILabel _taxPerFlightTuto;

    [Header("Demand")]
    [SerializeField] private UIGauge _ecoGauge;
    [SerializeField] private UIGauge _businessGauge;
    [SerializeField] private UIGauge _firstGauge;

    public int AuditPrice => Source.externalAuditCost;

    public override void Init(HubToBuyHub hub, string flagPath)
    {
        base.Init(hub, flagPath);

        _airportName.text = hub.name;
        title = hub.name;
        SetCategory();
        SetGauges();
        SetTitle(flagPath);

        // Only in tutorial mode does the per-flight tax also go to the tutorial label.
        if (API_AM_Info.IsInTuto)
            _taxPerFlightTuto.text = AMTools.AddCurrencyAndFormat(Source.tax, ":dollars:");
    }

    protected virtual void SetCategory()
    {
        var category = Source.category;
        _categoryNumber.text = category.ToString();
        // The category texture adapter must sit on the same GameObject.
        GetComponent<HubAndLineCategoryTextureAdapter>().SetCategoryTexture(category);
    }

    protected void SetTitle(string flagPath)
    {
        _lineName.text = Source.iata + " - " + Source.city;
        Helper.WebTextureHelper.Instantiate(flagPath, _flagTexture).Load(0.25f, true, this);
    }

    protected virtual void SetGauges()
    {
        _ecoGauge.SetGaugeFill(Source.auditPercentiles.eco);
        _businessGauge.SetGaugeFill(Source.auditPercentiles.bus);
        _firstGauge.SetGaugeFill(Source.auditPercentiles.first);
    }
    
}
