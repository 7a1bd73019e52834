/*
 * Configures an aircraft purchase. It sets up the seat distribution from the model and the hub and
 * name display, then keeps the quantity input in 1..30. Each change recomputes the discounted
 * dollar price, the AM coin price and the discount label. The next button warns when the chosen
 * hub's airport category is below the aircraft's, then opens the livery choice with everything
 * gathered here.
 */
using System;
using System.Collections;
using UnityEngine;

using AircraftModel = APIJSON.AIRCRAFTS.Aircraft;

using I2.Loc;

// "Aircraft Purchase Configuration" (AircraftPurchaseEntry.OpenAircraftConfiguration): the seats, name, hub and number of
// the aircraft to buy, and their price with the quantity discount; then "Aircraft Purchase Livery Choice".
public class AircraftPurchaseConfigurationPopup : AMPopupStandard
{
    private const string PriceTranslation = "Popup/PopupAircraftPurchaseConfiguration/Price";
    private const string ReductionTranslation = "Popup/PopupAchatAvionsSetting/Reduction";
    private const int MaxQuantity = 30;

    // Discount (percent) at each quantity and at each total price; straight lines between the points, 10 beyond the last
    private static readonly double[,] QuantityDiscountSteps = { { 1, 0 }, { 3, 1 }, { 7, 2 }, { 12, 3 }, { 16, 4 }, { 22, 5 }, { 30, 6 } };
    /// <summary>
    /// Points are (total dollar price, discount percent).
    /// </summary>
    private static readonly double[,] PriceDiscountSteps =
    {
        { 1, 0 }, { 225e6, 1 }, { 487e6, 2 }, { 750e6, 3 }, { 1050e6, 4 }, { 1425e6, 5 }, { 2250e6, 6 }, { 3150e6, 7 },
        { 4800e6, 8 }, { 6000e6, 9 }, { 7500e6, 10 }
    };

    [Header("Top Panel")]
    [SerializeField] private AircraftConfigurationSeatDistributionManager _seatDistributionManager = null;

    [Header("Bottom Panel")]
    [SerializeField] private AircraftConfigurationAircraftDetailsDisplay _detailDisplay = null;
    [SerializeField] private BetterUIInput _quantityInput = null;
    [SerializeField] private UILabel _priceLabel = null;
    [SerializeField] private UILabel _reductionLabel = null;

    private AircraftModel _aircraft;
    private int _hubId;
    private float _maxDiscount;
    private int _quantity;
    private double _dollarPrice;

    private APIJSON.BFA_HUBS.Hub Hub => _detailDisplay.SelectedHub;

    /// <summary>
    /// AM coins are not discounted: it is the unit coin price times quantity, or 0 with a licence.
    /// </summary>
    private int AmcPrice => _aircraft.hasLicence ? 0 : _aircraft.price.amcoins * _quantity;

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _aircraft = hash["aircraft"] as AircraftModel;
        _hubId = (int)hash["hubId"];
        // The unboxing cast needs a boxed float exactly; a boxed double or int throws.
        _maxDiscount = (float)hash["maxDiscount"];

        var seats = _aircraft.seats;
        _seatDistributionManager.Init(seats.eco, seats.GetBusiness(), seats.first, 0, _aircraft.payload, _aircraft.seatsNbr);
        _detailDisplay.Init(_hubId);

        // Clearing first keeps reopened popups from stacking SetQuantity handlers.
        _quantityInput.onChange.Clear();
        _quantityInput.value = "1";
        EventDelegate.Add(_quantityInput.onChange, SetQuantity);
        // Runs once by hand so the price shows before any edit.
        SetQuantity();
    }

    private void SetQuantity()
    {
        // Text that fails to parse gives 0, which clamps to 1. A value of 45 clamps to 30, and in
        // both cases the input is rewritten.
        int.TryParse(_quantityInput.value, out int quantity);
        _quantity = Mathf.Clamp(quantity, 1, MaxQuantity);
        if (quantity != _quantity)
            _quantityInput.value = _quantity.ToString();

        double discount = GetDiscount(_aircraft.price.final, _quantity, _maxDiscount);
        // Worked example: unit 100e6, quantity 5, discount 2.8 gives 500e6 × 0.972 = 486e6
        // dollars.
        _dollarPrice = Math.Round(_aircraft.price.final * _quantity * (1 - discount / 100));

        _priceLabel.text = LocalizationManager.GetTermTranslation(PriceTranslation) + " " + AMTools.FormatNumberWithSeparator(_dollarPrice) + ":dollars:"
                           + (AmcPrice > 0 ? " + " + AmcPrice + ":amc:" : "");
        _reductionLabel.text = _quantity > 1 ? LocalizationManager.GetTermTranslation(ReductionTranslation).Replace("#PERCENT", discount.ToString()) : "";
    }

    // The larger of the quantity and price discounts plus half the other, at most the list's maximum
    private static double GetDiscount(double unitPrice, int quantity, double maxDiscount)
    {
        double byQuantity = Interpolate(QuantityDiscountSteps, quantity);
        double byPrice = quantity > 1 ? Interpolate(PriceDiscountSteps, unitPrice * quantity) : 0;
        // Rounded to two decimals. Quantity 5 gives 1.5 and price 500e6 gives 2.05, so 2.05 + 0.75
        // = 2.8, then it is capped by maxDiscount.
        double discount = Math.Round((Math.Max(byQuantity, byPrice) + Math.Min(byQuantity, byPrice) / 2) * 100) / 100;
        return Math.Min(discount, maxDiscount);
    }

    private static double Interpolate(double[,] steps, double value)
    {
        for (int i = 1; i < steps.GetLength(0); i++)
        {
            // Takes the first point at or above the value and interpolates from the point before
            // it. A value below the first point extrapolates along the first segment. Quantity 5
            // falls in 3..7: 1 + 0.25 × 2 = 1.5.
            if (value <= steps[i, 0])
            {
                double slope = (steps[i, 1] - steps[i - 1, 1]) / (steps[i, 0] - steps[i - 1, 0]);
                return Math.Round((steps[i - 1, 1] + slope * (value - steps[i - 1, 0])) * 100) / 100;
            }
        }
        // Only values past the last point get here. Quantity never does, being capped at 30, but a
        // total price above 7500e6 does.
        return 10;
    }

    /// <summary>
    /// DO NOT DELETE: called by the prefab (next button)
    /// </summary>
    public void GoToLiveryChoice()
    {
        // A lower hub category needs confirmation; confirming runs OpenLiveryChoice.
        if (Hub.airport.category < _aircraft.category)
            AircraftConfigurationConstants.Utils.OpenHubIncompatibleWarningPopup(OpenLiveryChoice);
        else
            OpenLiveryChoice();
    }

    private void OpenLiveryChoice()
    {
        // The order is eco, business, first, cargo.
        var seats = new[] { _seatDistributionManager.Eco, _seatDistributionManager.Business, _seatDistributionManager.First, _seatDistributionManager.Cargo };

        var hash = new Hashtable
        {
            { "aircraftID", _aircraft.id },
            { "modelName", _aircraft.name },
            { "quantity", _quantity },
            { "name", _detailDisplay.AircraftName },
            { "seats", seats },
            { "hubID", Hub.id },
            { "emptiness", _seatDistributionManager.GetEmptiness() },
            { "aircraftDollarPrice", _dollarPrice },
            { "aircraftAMCPrice", AmcPrice },
            { "hasLicense", _aircraft.hasLicence }
        };

        PopupOpener.HashOpenAircraftPurchaseLiveryChoice(hash);
    }
}
