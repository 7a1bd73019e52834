/*
 * Keeps the economy, business, first and cargo counts for one aircraft configuration and mirrors
 * them in four slider widgets and a dynamic display. Any value whose predicted fill would exceed
 * 100 percent is clamped to the largest value that still fits. Init must run first: it stores the
 * counts and capacities, initialises the display, then sets up the sliders, whose listeners send
 * slider moves and input submissions into ValidateSeatValue. To predict a fill, a candidate is
 * written into the shared count field, AircraftConfigurationConstants.Utils computes the best fill
 * percent, and the old value is written back. After each accepted change the display and all max
 * markers refresh, OnConfigurationChanged fires and ConfigHasChanged becomes true.
 */
using System;
using UnityEngine;

using I2.Loc;

using Seats = APIJSON.AIRCRAFTS.Seats;

public class AircraftConfigurationSeatDistributionManager : MonoBehaviour
{
    private enum SeatLevel
    {
        Eco, Business, First, Cargo
    }


    private const string EcoTranslation = "BaseTranslation/Economy";
    private const string BusinessTranslation = "BaseTranslation/Business";
    private const string FirstTranslation = "BaseTranslation/First";
    private const string CargoTranslation = "BaseTranslation/Cargo";

    public UnityEngine.Events.UnityEvent OnConfigurationChanged;

    [SerializeField] private AircraftConfigurationDynamicDisplay _configDynamicDisplay;

    [Header("Sliders")]
    [SerializeField] private AircraftConfigurationSeatSlider _ecoSlider = null;
    [SerializeField] private AircraftConfigurationSeatSlider _businessSlider = null;
    [SerializeField] private AircraftConfigurationSeatSlider _firstSlider = null;
    [SerializeField] private AircraftConfigurationSeatSlider _cargoSlider = null;


    private int _maxSeat;
    private double _maxLoad;
    private int _eco;
    private int _business;
    private int _first;
    private int _cargo;
    private bool _configHasChanged = false;

    public int Eco => _eco;
    public int Business => _business;
    public int First => _first;
    public int Cargo => _cargo;
    public bool ConfigHasChanged => _configHasChanged;

    /// <summary>
    /// AirlineInfo.HasCargo is read on every access, so cargo handling follows the current airline
    /// state, not the state at Init.
    /// </summary>
    private bool ShowCargo => AirlineInfo.HasCargo;


    /// <summary>
    /// ConfigHasChanged is reset here. Call this before SetSeats or any slider event, because
    /// InitSlider derives slider ranges from _maxSeat and _maxLoad.
    /// </summary>
    public void Init(int eco, int business, int first, int cargo, double maxLoad, int maxSeat)
    {
        _eco = eco;
        _business = business;
        _first = first;
        _cargo = cargo;
        _maxSeat = maxSeat;
        _maxLoad = maxLoad;
        _configHasChanged = false;

        _configDynamicDisplay.Init(eco, business, first, cargo, maxLoad, maxSeat);

        InitSliders();
    }

    private void InitSliders()
    {
        // Each class's slider maximum is floor(capacity / units per seat); with maxSeat 300,
        // business gets floor(300/1.8) = 166 and first gets floor(300/4.2) = 71.
        InitSlider(_ecoSlider, _eco, 1f, SeatLevel.Eco, EcoTranslation);
        InitSlider(_businessSlider, _business, 1.8f, SeatLevel.Business, BusinessTranslation);
        InitSlider(_firstSlider, _first, 4.2f, SeatLevel.First, FirstTranslation);

        // When cargo is hidden, the cargo slider gets no Init and no listeners. It is only
        // deactivated if it is assigned.
        if (!ShowCargo)
            _cargoSlider?.gameObject.SetActive(false);
        else
            InitSlider(_cargoSlider, _cargo, 1, SeatLevel.Cargo, CargoTranslation, true);

        RefreshSlidersMaxButton();
    }

    public void SetSeats(Seats seats, int payload)
    {
        // All counts are zeroed first, so the fill check for each incoming value sees only the
        // classes applied before it. If the incoming total does not fit, the later classes in the
        // order eco, business, first, cargo are the ones clamped.
        SetSeat(0, SeatLevel.Eco, true);
        SetSeat(0, SeatLevel.Business, true);
        SetSeat(0, SeatLevel.First, true);

        if (ShowCargo)
            SetSeat(0, SeatLevel.Cargo, true);   

        ValidateSeatValue(seats.eco, SeatLevel.Eco, _ecoSlider);
        ValidateSeatValue(seats.GetBusiness(), SeatLevel.Business, _businessSlider);
        ValidateSeatValue(seats.first, SeatLevel.First, _firstSlider);

        if(ShowCargo)
            ValidateSeatValue(payload, SeatLevel.Cargo, _cargoSlider);   
    }

    private void InitSlider(AircraftConfigurationSeatSlider slider, int seat, float unitPerSeat, SeatLevel seatLevel, string translationKey, bool isCargo = false)
    {
        // Cargo is scaled by max load at one unit per step; seat classes are scaled by the max
        // seat count.
        double baseWeightCapacity = isCargo ? _maxLoad : _maxSeat;
        slider.Init(seat, (int)Math.Floor(baseWeightCapacity / unitPerSeat), LocalizationManager.GetTermTranslation(translationKey));
        AddListenersOnSlider(slider, seatLevel);
    }


    private void AddListenersOnSlider(AircraftConfigurationSeatSlider slider, SeatLevel seatLevel)
    {
        // Only slider moves pass fromSliderChange true, so only the moved slider plays the max
        // animation; submitted input values never animate.
        slider.AddOnSliderChangeDelegate(new EventDelegate(() => ValidateSeatValue(slider.SliderSeatValue, seatLevel, slider, true)));
        slider.AddOnInputSubmitDelegate(new EventDelegate(() => ValidateSeatValue(slider.InputSeatValue, seatLevel, slider)) );
    }

    private void ValidateSeatValue(int value, SeatLevel seatLevel,  AircraftConfigurationSeatSlider slider, bool fromSliderChange = false)
    {
        // A value equal to the current count returns here, so nothing refreshes, no event fires
        // and ConfigHasChanged keeps its state.
        if (value == GetSeat(seatLevel))
            return;
        
        // An overflowing candidate becomes the largest count that fits alongside the other
        // classes. fromLoad still reflects the rejected candidate and is used below for the
        // payload bar.
        if(PredictFillPercent(value, seatLevel, out bool fromLoad) > 100)
            value = GetMaxPossibleValue(seatLevel);

        // The default refresh pushes the possibly clamped value back into the slider and the input
        // field.
        SetSeat(value, seatLevel);

        _configDynamicDisplay.Refresh(_eco, _business, _first, _cargo);
        RefreshSlidersMaxButton(fromSliderChange ? slider : null);
        // The payload bar appears only when the changed slider sits at its max and the limit came
        // from load rather than seats.
        _configDynamicDisplay.ShowMaxPayLoadBar(slider.IsMax && fromLoad);
        OnConfigurationChanged.Invoke();
        _configHasChanged = true;
    }


    /// <summary>
    /// With null, every slider updates its max state without animation; only sliderToAnimate plays
    /// or stops its tween.
    /// </summary>
    private void RefreshSlidersMaxButton(AircraftConfigurationSeatSlider sliderToAnimate = null)
    {
        _ecoSlider.ShowMax(IsMax(SeatLevel.Eco), sliderToAnimate == _ecoSlider);
        _businessSlider.ShowMax(IsMax(SeatLevel.Business), sliderToAnimate == _businessSlider);
        _firstSlider.ShowMax(IsMax(SeatLevel.First), sliderToAnimate == _firstSlider);

        if(ShowCargo)
            _cargoSlider.ShowMax(IsMax(SeatLevel.Cargo), sliderToAnimate == _cargoSlider);
    }

    public float GetEmptiness()
    {
        return (float)AircraftConfigurationConstants.Utils.GetEmptiness(_eco, _business, _first, _cargo, _maxSeat, _maxLoad, AirlineInfo.HasCargo);
    }

    private double PredictFillPercent(int value, SeatLevel seatLevel)
    {
        return PredictFillPercent(value, seatLevel, out bool _);
    }

    /// <summary>
    /// The candidate is written without a slider refresh and then restored, so the fields hold it
    /// only during the Utils call.
    /// </summary>
    private double PredictFillPercent(int value, SeatLevel seatLevel, out bool fromLoad)
    {
        var temp = GetSeat(seatLevel);
        SetSeat(value, seatLevel, false);

        double res = AircraftConfigurationConstants.Utils.GetBestFillPercent(_eco, _business, _first, _cargo, _maxSeat, _maxLoad, AirlineInfo.HasCargo, out fromLoad);
        
        SetSeat(temp, seatLevel, false);

        return res;
    }

    private bool IsMax(SeatLevel seatLevel)
    {
        return IsMax(seatLevel, GetSeat(seatLevel));
    }

    /// <summary>
    /// A count is at max when one more unit would push the predicted fill above 100.
    /// </summary>
    private bool IsMax(SeatLevel seatLevel, int value)
    {
        return PredictFillPercent(value + 1, seatLevel) > 100;
    }

    /// <summary>
    /// The search steps up one unit at a time, and each step runs a full fill prediction, so cost
    /// grows with the gap to the limit. A count already at max is returned unchanged.
    /// </summary>
    private int GetMaxPossibleValue(SeatLevel seatLevel)
    {
        int res = GetSeat(seatLevel);

        while (!IsMax(seatLevel, res))
        {
            res++;
        }

        return res;
    }

    private int GetSeat(SeatLevel seatLevel)
    {
        switch (seatLevel)
        {
            case SeatLevel.Eco: return _eco;
            case SeatLevel.Business: return _business;
            case SeatLevel.First: return _first;
            case SeatLevel.Cargo: return _cargo;
            default: return 0;
        }
    }

    private void SetSeat(int value, SeatLevel seatLevel, bool refreshSlider = true)
    {
        switch (seatLevel)
        {
            case SeatLevel.Eco: _eco = value; break;
            case SeatLevel.Business: _business = value; break;
            case SeatLevel.First: _first = value; break;
            case SeatLevel.Cargo: _cargo = value; break;
        }

        if(refreshSlider)
            GetSlider(seatLevel).Refresh(value);
    }


    private AircraftConfigurationSeatSlider GetSlider(SeatLevel seatLevel)
    {
        switch (seatLevel)
        {
            case SeatLevel.Eco: return _ecoSlider;
            case SeatLevel.Business: return _businessSlider;
            case SeatLevel.First: return _firstSlider;
            case SeatLevel.Cargo: return _cargoSlider;
            default: return null;
        }
    }

    /// <summary>
    /// The cargo slider may be unassigned, hence the null-conditional; the three seat sliders are
    /// dereferenced directly.
    /// </summary>
    private void OnDestroy()
    {
        _ecoSlider.CleanListeners();
        _businessSlider.CleanListeners();
        _firstSlider.CleanListeners();
        _cargoSlider?.CleanListeners();
    }
}
