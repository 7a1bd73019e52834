/*
 * Runs the laboratory tab that converts research dollars. SetParams subscribes to the mafia
 * response and requests it, and the handler fills the range labels, exchange rate, travel card
 * popup limits, slider and help text. The slider maps to a research-dollar amount snapped to the
 * server step. OpenTC checks the research-dollar balance and opens the travel card popup, whose
 * two actions send the budget with or without travel cards; a successful reply closes all popups
 * and opens the delivery overlay. Each response handler unsubscribes itself when it runs.
 */
using APIJSON.GLOBAL;
using APIJSON.RESEARCH;

using I2.Loc;
using System;
using System.Collections.Generic;

using UnityEngine;

public class ResearchCenterLaboratoryCat : AMPopupCat
{
    #region Panel Fields

    [SerializeField] private BetterUISlider _slider;
    [SerializeField] private UISliderButton _minusButton;
    [SerializeField] private UISliderButton _plusButton;
    [SerializeField] private UILabel _minConvert;
    [SerializeField] private UILabel _maxConvert;
    [SerializeField] private UILabel _currentConvertRD;
    [SerializeField] private UILabel _exchangeRate;
    [SerializeField] private LaboratoryTCPopup _popup;

    #endregion

    #region Private Fields

    // selected value
    private int _valueRD;
    private float _valueDollar;

    // exchange values
    private float _minRate;
    private float _maxRate;

    private MafiaResult _mafiaResult;

    private int _minRD;
    private int _maxRD;
    private int _step;
    private int _requestRD;
    private int _requestTC;

    #endregion

    #region AM Methods

    /// <summary>
    /// The handler is subscribed once here, and the retry action repeats only the request.
    /// </summary>
    public override void SetParams()
    {
        base.SetParams();

        AM.API.Research.OnMafiaRequested += Research_OnMafiaRequested;

        SetRetryAction(RequestLab);
        RequestLab();
    }

    private void RequestLab()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Research.RequestMafia();
    }

    /// <summary>
    /// Called when dlg create mafia service replies
    /// Fill in the form accordingly to this response
    /// </summary>
    private void Research_OnMafiaRequested(MafiaResult mafiaResult) 
    {
        AM.API.Research.OnMafiaRequested -= Research_OnMafiaRequested;

        // A status of 0 is treated as an error: the server message is shown, the popup closes when
        // the error popup does, and loading ends without filling any field.
        if (mafiaResult.status == 0)
        { 
            ErrorPopup.DisplayErrorFromServer(mafiaResult);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            
            FullScreenLoader.InfiniteLoader.StaticEndLoading();

            return;
        }

        _mafiaResult = mafiaResult;
        // fill in 
        _minConvert.text = AMTools.AddCurrencyAndFormat(mafiaResult.mafia.rd.min, ":rdollars:");
        _maxConvert.text = AMTools.AddCurrencyAndFormat(mafiaResult.mafia.rd.max, ":rdollars:");

        // The exchange-rate label shows the server's minimum and maximum rates multiplied by 1000.
        _minRate = mafiaResult.mafia.rate.min * 1000f;
        _maxRate = mafiaResult.mafia.rate.max * 1000f;

        _exchangeRate.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/ResearchCenterPopup/Laboratory/ExchangeRate").Replace("#MIN", AMTools.AddCurrencyAndFormat(_minRate, ":dollars:")).Replace("#MAX", AMTools.AddCurrencyAndFormat(_maxRate, ":dollars:"));

        _minRD = (int)mafiaResult.mafia.rd.min;
        _maxRD = (int)mafiaResult.mafia.rd.max;
        int minTC = (int)mafiaResult.mafia.tc.min;
        int maxTC = (int)mafiaResult.mafia.tc.max;
        _step = mafiaResult.mafia.rd.step;

        _popup.InitValues(minTC, maxTC, mafiaResult.mafia.tc.step);

        _plusButton.SetMinStepNotPercentage(_step, _maxRD);
        _minusButton.SetMinStepNotPercentage(_step, _maxRD);

        // Init UISlider
        _slider.Set(0);
        // _valueRD starts at the minimum, and SliderAmountChanged then recomputes it from slider
        // position 0, rounded to the step.
        _valueRD = _minRD;  // init value
        EventDelegate.Add(_slider.onChange, SliderAmountChanged);
        SliderAmountChanged();

        // Init Help
        List<string> translationKeys = new List<string>();
        translationKeys.Add("Popup/ResearchCenterPopup/Help/Laboratory/Part1");
        translationKeys.Add(I2.Loc.LocalizationManager.GetTermTranslation("Popup/ResearchCenterPopup/Help/Laboratory/Part2").Replace("#MINRD", AMTools.AddCurrencyAndFormat(_minRD, ":rdollars:")).Replace("#MAXRD", AMTools.AddCurrencyAndFormat(_maxRD, ":rdollars:")).Replace("#MINTC", AMTools.AddCurrencyAndFormat(minTC, ":tc:")).Replace("#MAXTC", AMTools.AddCurrencyAndFormat(maxTC, ":tc:")));

        HeaderMenuInfo.SetHelpTranslationKeys(translationKeys);

        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

    /// <summary>
    /// Interpolates between min and max, rounds to the nearest multiple of _step, then moves the
    /// slider back to that value's fraction. With min 1000, max 10000, step 500 and slider 0.33,
    /// this gives 3970, then 7.94, rounded to 8, so the value is 4000 and the slider is set to
    /// 0.333.
    /// </summary>
    private void SliderAmountChanged() {
        // Compute number
        float valueF = Mathf.Lerp(_minRD, _maxRD, _slider.PercentageValue);
        _valueRD = ((int)Mathf.Round(valueF / _step)) * _step;

        // update labels
        _slider.Set(Mathf.InverseLerp(_minRD, _maxRD, _valueRD));
        _currentConvertRD.text = AMTools.AddCurrencyAndFormat(_valueRD, ":rdollars:");
    }

    public void OpenTC()
    {
        // When the research-dollar balance is below the selected amount, the overlay gets the
        // shortfall: 4000 selected with 2500 owned passes 1500.
        if (ResourcesUpdater.researchDollars < _valueRD)
        {
            MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.RDollars, (int)(_valueRD - ResourcesUpdater.researchDollars)); 
        }

        else
        {
            _popup.SetAction1(RequestBudgetWithTC);
            _popup.SetAction2(RequestBudgetNoTC);
            _popup.Open();
        }
    }

    public override void RemoveListeners()
    {
        AM.API.Research.OnMafiaRequested -= Research_OnMafiaRequested;
        AM.API.Research.OnMafiaBudgetSet -= Research_OnMafiaBudgetSet;

        base.RemoveListeners();
    }

    #endregion

    #region Validation Methods

    public void RequestBudgetNoTC()
    {
        RequestBudget(_valueRD, 0);
    }

    /// <summary>
    /// Request sending of research budget
    /// </summary>
    private void RequestBudget(int valueRD, int valueTC)
    {
        // Subscribes before sending, and stores the amounts so the retry action SetBudget resends
        // the same values.
        AM.API.Research.OnMafiaBudgetSet += Research_OnMafiaBudgetSet;

        _requestRD = valueRD;
        _requestTC = valueTC;

        SetRetryAction(SetBudget);
        SetBudget();
    }

    private void SetBudget()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Research.SetMafiaBudget(_requestRD, _requestTC);
    }

    public void RequestBudgetWithTC()
    {
        // The travel card amount comes from the popup and is checked against the balance before
        // sending; any shortfall goes to the overlay.
        if (ResourcesUpdater.travelCards < _popup.ValueTC)
        {
            MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.TravelCards, (int)(_popup.ValueTC - ResourcesUpdater.travelCards));
        }

        else
        {
            RequestBudget(_valueRD, _popup.ValueTC);
        }
    }

    /// <summary>
    /// The popup closes on either outcome. On status 0 the error is shown and loading ends; on
    /// success all popups close, the delivery overlay opens, and resources and the waiting list are
    /// refreshed.
    /// </summary>
    private void Research_OnMafiaBudgetSet(APIJSON.GLOBAL.BaseMessage node)
    {
        AM.API.Research.OnMafiaBudgetSet -= Research_OnMafiaBudgetSet;

        _popup.Close();

        if (node.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(node);
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            return;
        }

        AMPopupManager.CloseAllPopup();
        HomePage.SideOverlay.WaitingList.OpenDeliveryOverlay("Popup/ResearchCenterPopup/Home/Laboratory");
        ResourcesUpdater.UpdateResources();
        AM.API.WaitingList.RefreshWaitingList();
    }

    #endregion
}
