/*
 * Extends the hub cell with a price, an audit lock state and an audit request flow. A negative eco
 * audit percentile marks an unaudited hub, which shows the audit price and the locked container;
 * otherwise the tax, the unlocked container and the gauges are shown. The audit button asks the
 * owning HubPurchaseHubSelection to confirm, and that selection later calls RequestAudit.
 * RequestAudit subscribes OnAuditDone, registers SendAudit as the retry action and sends the
 * request behind a full-screen loader. On success OnAuditDone writes the percentiles, tax and
 * activity into Source and redraws.
 */
using APIJSON.AUDIT;
using APIJSON.COUNTRY;
using APIJSON.HUBS;
using Helper;
using UnityEngine;

public class HubPurchaseHubElement : HubPurchaseElement
{
    [SerializeField] private UILabel _priceLabel;

    [Header("Detailed info")]
    [SerializeField] private GameObject _auditLockedContainer;
    [SerializeField] private GameObject _auditUnlockedContainer;
    [SerializeField] private UIButton _auditButton;
    [SerializeField] private UILabel _auditPrice;
    [SerializeField] private UILabel _categoryNumber2;
    [SerializeField] private GameObject _cargoParent;
    [SerializeField] private GameObject _noAuditCargoParent;
    [SerializeField] private UIGauge _cargoGauge;
    [SerializeField] private UILabel _taxPerFlight;

    private HubPurchaseHubSelection _hubPurchaseHubSelection;

    /// <summary>
    /// The selection is stored before base.Init, which runs the overridden SetCategory and
    /// SetGauges.
    /// </summary>
    public void Init(HubPurchaseHubSelection hubPurchaseHubSelection, Country country, HubToBuyHub hub)
    {
        _hubPurchaseHubSelection = hubPurchaseHubSelection;
        
        base.Init(hub, country.flagPath);
        
        _priceLabel.text = AMTools.AddCurrencyAndFormat(hub.priceToPay, ":dollars:");

        EventDelegate.Add(_auditButton.onClick, ShowAuditConfirmationPopup);
        
        UpdateAuditInfo();
    }

    private void UpdateAuditInfo()
    {
        // The eco percentile decides the state: a negative value such as -1 shows the audit price,
        // and zero or above shows the audit result.
        if (Source.auditPercentiles.eco >= 0)
            DisplayAuditResult();
        else
            DisplayAuditPrice();
    }

    protected override void SetCategory()
    {
        base.SetCategory();
        
        // The second category label is optional, so it is null-checked.
        if(_categoryNumber2 != null)
            _categoryNumber2.text = Source.category.ToString();
    }

    protected override void SetGauges()
    {
        // On an unaudited hub the base call from Init leaves all gauges untouched;
        // DisplayAuditResult calls this again once the percentiles are valid.
        if (!(Source.auditPercentiles.eco >= 0)) return;
        
        base.SetGauges();
        _cargoParent.SetActive(AirlineInfo.HasCargo);
        // The cargo gauge is filled even when its parent is hidden for airlines without cargo.
        _cargoGauge.SetGaugeFill(Source.auditPercentiles.cargo);
    }
    
    private void DisplayAuditResult()
    {
        _taxPerFlight.text = AMTools.AddCurrencyAndFormat(Source.tax, ":dollars:");
        _auditLockedContainer.SetActive(false);
        _auditUnlockedContainer.SetActive(true);
        SetGauges();
    }

    private void DisplayAuditPrice()
    {
        _auditPrice.text = I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Audit") +
                           "\n" + AMTools.AddCurrencyAndFormat(AuditPrice, ":dollars:");
        _auditLockedContainer.SetActive(true);
        _auditUnlockedContainer.SetActive(false);
        _noAuditCargoParent.SetActive(AirlineInfo.HasCargo);
    }
    
    private void ShowAuditConfirmationPopup()
    {
        _hubPurchaseHubSelection.ShowAuditConfirmationPopup(this);
    }
    
    public void RequestAudit()
    {
        // The handler is subscribed before the request goes out so the result cannot arrive
        // unheard, and OnAuditDone removes it again.
        AM.API.Audit.OnSendNewHubExternalAuditRequestFinished += OnAuditDone;
        // The retry action reuses SendAudit, so a retry sends again without adding a second
        // subscription.
        _hubPurchaseHubSelection.SetRetryAction(SendAudit);
        SendAudit();
    }

    private void SendAudit()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Audit.SendNewExternalAudit(Source.id.ToString());
    }

    private void OnAuditDone(ExternalAuditHubResult externalAuditHubResult)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // The handler is removed on success and on failure, so later audit results no longer reach
        // this element.
        AM.API.Audit.OnSendNewHubExternalAuditRequestFinished -= OnAuditDone;

        // Status 0 means failure: the server error is shown and Source keeps its old values.
        if (externalAuditHubResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(externalAuditHubResult);
            return;
        }

        var auditResult = externalAuditHubResult.audit;
        Source.auditPercentiles.eco = auditResult.demandPercentiles.eco;
        Source.auditPercentiles.bus = auditResult.demandPercentiles.bus;
        Source.auditPercentiles.first = auditResult.demandPercentiles.first;
        
        // Cargo demand is copied only when the airline has cargo; otherwise the previous cargo
        // value stays.
        if (AirlineInfo.HasCargo)
            Source.auditPercentiles.cargo = auditResult.demandPercentiles.cargo;

        Source.tax               = (int) auditResult.tax;
        Source.activity          = auditResult.activity;

        // Eco now holds the server value, so a non-negative result switches the cell to the result
        // view.
        UpdateAuditInfo();
        ResourcesUpdater.UpdateResources();
    }
}
