/*
 * Drives the lease-length slider and cost labels in two modes: a first lease, with weekly steps up
 * to the offer's maximum, and a renewal, with steps over a given list of day counts. With AM Plus
 * an extra final step means auto-renewal, reported as NSelectedDays 0. Each slider change updates
 * the time label and the costs; deposit, total and immediate cost labels are written only for a
 * first lease.
 */
using UnityEngine;
using System;

using I2.Loc;

public class AircraftLeasePeriodManager : MonoBehaviour
{
    private const string AutoRenewTranslation = "Popup/PopupAchatAvionsSetting/AutoRenew";
    private const string NWeekTranslation = "Popup/PopupAircraftPurchaseConfiguration/Week";
    private const string NDaysTranslation = "Popup/PopupAircraftPurchaseConfiguration/Day";
    private const string Dollars = ":dollars:";

    
    [Header("Set Period")]
    [SerializeField] private BetterUISlider _leasePeriodSlider = null;
    [SerializeField] private UISliderButton _plusButton = null;
    [SerializeField] private UISliderButton _minusButton = null;
    [SerializeField] private UILabel _leaseTimeLabel = null;

    [Header("Display cost")]
    [SerializeField] private UILabel _leaseCostLabel = null;

    [Header("First Lease Only")]
    [SerializeField] private UILabel _depositLabel = null;
    [SerializeField] private UILabel _totalCostLabel = null;
    [SerializeField] private UILabel _totalImmediateCost = null;


    private int _nStepSlider;

    private double _rentPerWeek;
    private double _maxDurationWeek;
    private int _depositPrice;
    
    private int[] _rentPossibleDays;

    private bool _isFirstLease;

    private static bool HasAMPlus => API_AM_Info.IsAMPlus;

    /// <summary>
    /// Zero days is the auto-renewal marker in both modes.
    /// </summary>
    public bool IsAutoRenewal => NSelectedDays == 0;

    /// <summary>
    /// Days are divided by 7 as a double, so 10 days gives about 1.43 weeks.
    /// </summary>
    public double NSelectedWeek => NSelectedDays / 7.0;

    public int NSelectedDays
    {
        get
        {
            if (_isFirstLease)
            {
                // With a 4-week maximum and AM Plus (5 steps), 1.0 gives 1+4 = 5, which exceeds
                // the maximum and becomes 0 (auto-renewal), while 0.75 gives 4 weeks = 28 days.
                // Without AM Plus, 1.0 gives 1+round(3) = 4 weeks.
                int selectedWeek = 1 + (int)Math.Round(_leasePeriodSlider.PercentageValue * (HasAMPlus ? _maxDurationWeek : _maxDurationWeek - 1));

                if (selectedWeek > _maxDurationWeek && HasAMPlus)
                    selectedWeek = 0;

                return 7 * selectedWeek;
            }
            else
            {
                // In renewal, the full-right position with AM Plus is auto-renewal. With 3 listed
                // periods plus that step (4 steps), a value of 2/3 maps to index round(2) = 2, the
                // last listed period.
                if (_leasePeriodSlider.PercentageValue >= 1 && HasAMPlus)
                    return 0;
                
                int possibleDaysIndice = Mathf.RoundToInt(_leasePeriodSlider.PercentageValue * (_leasePeriodSlider.numberOfSteps - 1));

                return _rentPossibleDays[possibleDaysIndice];
            }
        }
    }


    public void InitFirstLease(int rentPerWeek, int maxDurationWeek, int depositPrice)
    {
        _isFirstLease = true;
        
        _maxDurationWeek = maxDurationWeek;
        _rentPerWeek = rentPerWeek;
        _depositPrice = depositPrice;

        // One step per week, plus one auto-renewal step with AM Plus.
        _nStepSlider = maxDurationWeek;
        if (HasAMPlus)
            _nStepSlider++;

        InitSlider();

        // With AM Plus the slider starts on the second-to-last step, the longest fixed period, not
        // on auto-renewal; with 5 steps that is 0.2 × 4 = 0.8.
        if (HasAMPlus)
            _leasePeriodSlider.Set((1.0f / _leasePeriodSlider.numberOfSteps) * (_leasePeriodSlider.numberOfSteps - 1));
        else
            _leasePeriodSlider.Set(1);
    }

    public void InitLeaseRenewal(double rentPerWeek, int[] rentPossibleDays)
    {
        _isFirstLease = false;
        
        _rentPossibleDays = rentPossibleDays;
        _rentPerWeek = rentPerWeek;

        _nStepSlider = _rentPossibleDays.Length;
        
        // The renewal maximum comes from the last listed day count and sets the auto-renewal cost.
        _maxDurationWeek = rentPossibleDays[_nStepSlider - 1] / 7.0;

        if (HasAMPlus)
            _nStepSlider++;

        _depositPrice = 0;

        InitSlider();

        // Renewal starts on the first listed period.
        _leasePeriodSlider.Set(0);
    }

    private void InitSlider()
    {
        _leasePeriodSlider.numberOfSteps = _nStepSlider;

        _plusButton.UseSliderMinStep();
        _minusButton.UseSliderMinStep();
        
        EventDelegate.Add(_leasePeriodSlider.onChange, OnLeaseSliderValueChanged);
    }

    private void OnLeaseSliderValueChanged()
    {
        UpdateTimeLabel();
        UpdateCostInformation();
    }

    private void UpdateTimeLabel()
    {
        if (IsAutoRenewal)
            _leaseTimeLabel.text = LocalizationManager.GetTermTranslation(AutoRenewTranslation);
        else if (_isFirstLease)
            _leaseTimeLabel.text = $"{NSelectedWeek} {LocalizationManager.GetTermTranslation(NWeekTranslation)}";
        else
            _leaseTimeLabel.text = $"{NSelectedDays} {LocalizationManager.GetTermTranslation(NDaysTranslation)}";
    }

    private void UpdateCostInformation()
    {
        _leaseCostLabel.text = AMTools.AddCurrencyAndFormat(GetLeaseCost(), Dollars);

        if (_isFirstLease)
        {
            _depositLabel.text = AMTools.AddCurrencyAndFormat(_depositPrice, Dollars);
            _totalCostLabel.text = AMTools.AddCurrencyAndFormat(GetTotalCost(), Dollars);
            _totalImmediateCost.text = AMTools.AddCurrencyAndFormat(GetImmediateRentCost(), Dollars);
        }
    }

    private double GetLeaseCost()
    {
        // Auto-renewal shows max duration times weekly rent, unrounded. A fixed period is rounded;
        // 10 days at 700 per week gives round(1000) = 1000.
        if (IsAutoRenewal)
            return _maxDurationWeek * _rentPerWeek;

        return Math.Round(NSelectedWeek * _rentPerWeek);
    }

    public double GetTotalCost()
    {
        return GetLeaseCost() + _depositPrice;   
    }

    public double GetImmediateRentCost()
    {
        // The amount paid now is one week's rent plus the deposit, whatever length is selected.
        return _rentPerWeek + _depositPrice;   
    }
}
