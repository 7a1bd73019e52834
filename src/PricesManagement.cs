/*
 * Shows one route's current prices, demand and remaining demand for each seat class and cargo, and
 * lets the player edit prices, buy an audit of recommended prices, run a simulation or super
 * simulation, and submit new prices. InitWithParams reads the line id and hub data from the
 * hashtable and requests the line; OnLineRequestFinished then fills every label and enables the
 * bottom buttons only when the lock date is not after the server's current time. Each server
 * action follows the same steps: ChangeValue copies the edited inputs into _values, a handler
 * subscribes to the API event, the retry action is pointed at the resend method, and a full-screen
 * loader starts. The handler then unsubscribes and ends the loader. Submitting prices reuses
 * OnLineRequestFinished, so the whole view is rebuilt from the returned line, and Clean removes
 * all four subscriptions.
 */
using APIJSON.AUDIT;
using APIJSON.LINE;
using DG.Tweening;

using Helper;

using System;
using System.Collections;
using System.Globalization;
using System.Linq;

using UnityEngine;

public class PricesManagement : AMPopupStandard
{
    #region Constants

    /// <summary>
    /// Upper bound applied by OnInputChanged to any typed price, so an entry of 2000000 is
    /// rewritten as 999999.
    /// </summary>
    private const long MaximumValue = 999999;

    /// <summary>The common translation key for the "Validate" string</summary>
    private const string ValidateTranslationKey = "BaseTranslation/Validate";

    /// <summary>The id of the GT objective confirming that we have done the audit</summary>
    private const string AuditConfirmedGTId = "audit_route_internal_makeOne";

    /// <summary>The index of the Guided tour step following the audit in the Line Details process</summary>
    private const int AuditConfirmedGTStep = 6;

    #endregion

    #region Fields

    /// <summary>
    /// Shared by the four Open...ConfirmationPopup methods. Each one resets the icon, content,
    /// title and both actions, so whichever method opened it last decides what Action1 runs.
    /// </summary>
    [SerializeField]
    private ConfirmationPopupWithTable confirmationPopup = null;

    #region LineInfo

    [Header("Line info")]
    [SerializeField] private UILabel _lineLabel = null;
    /// <summary>
    /// Shows the hub flag passed in the init hashtable; the second texture shows the line's own
    /// flagPath.
    /// </summary>
    [SerializeField] private UITexture _country1FlagTexture = null;
    [SerializeField] private UITexture _country2FlagTexture = null;

    #endregion

    #region PaxEco

    [Header("PAX Eco")]
    [SerializeField] private UILabel _ecoPriceLabel = null;
    [SerializeField] private UILabel _ecoDemandLabel = null;
    [SerializeField] private UILabel _ecoRemainingDemandLabel = null;
    [SerializeField] private UILabel _ecoMaxTurnoverLabel = null;

    #endregion

    #region PaxBusiness

    [Header("PAX Business")]
    [SerializeField] private UILabel _businessPriceLabel = null;
    [SerializeField] private UILabel _businessDemandLabel = null;
    [SerializeField] private UILabel _businessRemainingDemandLabel = null;
    [SerializeField] private UILabel _businessMaxTurnoverLabel = null;

    #endregion

    #region PaxFirst

    [Header("PAX First")]
    [SerializeField] private UILabel _firstPriceLabel = null;
    [SerializeField] private UILabel _firstDemandLabel = null;
    [SerializeField] private UILabel _firstRemainingDemandLabel = null;
    [SerializeField] private UILabel _firstMaxTurnoverLabel = null;

    #endregion

    #region Cargo

    [Header("PAX Cargo")]
    [SerializeField] private UILabel _cargoPriceLabel = null;
    [SerializeField] private UILabel _cargoDemandLabel = null;
    [SerializeField] private UILabel _cargoRemainingDemandLabel = null;
    [SerializeField] private UILabel _cargoMaxTurnoverLabel = null;

    #endregion

    #region EditEco

    [Header("Edit - PAX Eco")]
    [SerializeField] private UILabel _ecoSimulatedDemandLabel = null;
    [SerializeField] private UILabel _ecoSimulatedRemainingDemandLabel = null;
    [SerializeField] private UILabel _ecoTurnoverLabel = null;
    /// <summary>
    /// Prefilled with the current price, read back by ChangeValue before every server action, and
    /// overwritten with the returned prices by a super simulation.
    /// </summary>
    [SerializeField] private UIInput _ecoEditedPriceLabel = null;
    [SerializeField] private UILabel _ecoRecommendedPriceLabel = null;

    #endregion

    #region EditBusiness

    [Header("Edit - PAX Business")]
    [SerializeField] private UILabel _businessSimulatedDemandLabel = null;
    [SerializeField] private UILabel _businessSimulatedRemainingDemandLabel = null;
    [SerializeField] private UILabel _businessTurnoverLabel = null;
    [SerializeField] private UIInput _businessEditedPriceLabel = null;
    [SerializeField] private UILabel _businessRecommendedPriceLabel = null;

    #endregion

    #region EditFirst

    [Header("Edit - PAX First")]
    [SerializeField] private UILabel _firstSimulatedDemandLabel = null;
    [SerializeField] private UILabel _firstSimulatedRemainingDemandLabel = null;
    [SerializeField] private UILabel _firstTurnoverLabel = null;
    [SerializeField] private UIInput _firstEditedPriceLabel = null;
    [SerializeField] private UILabel _firstRecommendedPriceLabel = null;

    #endregion

    #region EditCargo

    [Header("Edit - PAX Cargo")]
    [SerializeField] private UILabel _cargoSimulatedDemandLabel = null;
    [SerializeField] private UILabel _cargoSimulatedRemainingDemandLabel = null;
    [SerializeField] private UILabel _cargoTurnoverLabel = null;
    [SerializeField] private UIInput _cargoEditedPriceLabel = null;
    [SerializeField] private UILabel _cargoRecommendedPriceLabel = null;

    #endregion

    #region Buttons

    #region RecommendedPrices

    [Header("Buttons - Recommended prices")]
    [SerializeField] private UIElementToggler _ecoRecommendedPriceButtonToggler = null;
    [SerializeField] private UIElementToggler _businessRecommendedPriceButtonToggler = null;
    [SerializeField] private UIElementToggler _firstRecommendedPriceButtonToggler = null;
    [SerializeField] private UIElementToggler _cargoRecommendedPriceButtonToggler = null;

    #endregion

    #region Misc

    [Header("Buttons - Others")]
    [SerializeField] private UIElementToggler _simulationButtonToggler = null;
    [SerializeField] private UIElementToggler _superSimulationButtonToggler = null;
    [SerializeField] private UIElementToggler _auditButtonToggler = null;
    [SerializeField] private UIElementToggler _validateButtonToggler = null;
    [SerializeField] private UILabel _validateButtonLabel = null;

    #endregion

    #endregion

    #region Table

    [Header("Table")]
    [SerializeField] private UIWidget _bottomPart = null;
    [SerializeField] private UITable _paxTopTable = null;
    [SerializeField] private UITable _paxBottomTable = null;
    /// <summary>
    /// Hidden by InitTable when the airline has no cargo, together with the cargo edit widgets in
    /// OnLineRequestFinished.
    /// </summary>
    [SerializeField] private GameObject _cargoTopParent = null;
    [SerializeField] private GameObject _cargoBottomParent = null;

    #endregion

    /// <summary>
    /// Null until the first line response, and every action method dereferences it, so they assume
    /// the line has loaded.
    /// </summary>
    private APIJSON.LINE.LineProfile _line = null;

    /// <summary>
    /// 4 when the airline has cargo and 3 otherwise; every cargo label update and cargo read of the
    /// inputs is gated on this value being 4.
    /// </summary>
    private int _nbrRow;
    /// <summary>
    /// Price strings sent to the server, in the order eco, business, first, cargo. Without cargo,
    /// index 3 is fixed at "0" so the array always carries four entries.
    /// </summary>
    private string[] _values;
    /// <summary>
    /// Set by either simulation response and never reset; its only use is adding a warning to the
    /// validation popup when it is still false.
    /// </summary>
    private bool _hasDoneSimulation;

    /// <summary>
    /// In-game time from the line response, passed as a timestamp to the flights popup.
    /// </summary>
    private DateTime _dtIg;
    /// <summary>
    /// Real time taken from the line response. It is not advanced afterwards, so it stays fixed
    /// until the next response.
    /// </summary>
    private DateTime _dtNow;
    private DateTime _dtLock;
    /// <summary>
    /// Remaining lock time, computed from the response and counted down by Update for display only.
    /// </summary>
    private TimeSpan _ts;

    private string _timeWarningKey;

    /// <summary>
    /// Time.time of the last countdown step, used to subtract the real elapsed seconds.
    /// </summary>
    private float _lastTimerTick;

    /// <summary>
    /// Compares against the response time rather than the live clock. A lock ending at 10:00 with a
    /// response time of 09:58 keeps this false until another line response arrives.
    /// </summary>
    private bool CanDoPriceManagement => _dtLock <= _dtNow;

    /// <summary>
    /// True once the line's audit profile carries recommended prices.
    /// </summary>
    private bool AuditIsDone => _line.audit.profile.price != null;

    private int _lineId = 0;
    private string _hubFlagPath;
    private string _hubIata;

    #endregion

    #region Init

    /// <summary>
    /// The hashtable must hold "hubFlagPath" and "hubIata" as strings and "lineId" as a boxed int;
    /// unboxing any other numeric type throws InvalidCastException. The retry action is set before
    /// the request, so a failed load retries by subscribing again and resending.
    /// </summary>
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _hubFlagPath = (string)hash["hubFlagPath"];
        _lineId = (int)hash["lineId"];
        _hubIata = (string)hash["hubIata"];

        SetRetryAction(new EventDelegate.Callback(RequestLineInfo));
        RequestLineInfo();
        InitTable();
    }

    /// <summary>
    /// Subscribes before sending so that the response handler is attached when the result arrives.
    /// </summary>
    private void RequestLineInfo()
    {
        AM.API.Lines.OnLineRequestFinished += OnLineRequestFinished;
        RequestLine();
    }

    private void RequestLine()
    {
        // The loader started here is ended in OnLineRequestFinished.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
        AM.API.Lines.RequestLine(_lineId.ToString());
    }

    private void InitTable()
    {
        // With cargo, the pax tables get no padding because the cargo column fills the row;
        // without cargo, 30 units of horizontal padding spread the three pax columns. Reposition
        // is called after each padding change so the layout is recomputed.
        if (AirlineInfo.HasCargo)
        {
            _cargoTopParent.SetActive(true);
            _cargoBottomParent.SetActive(true);

            _paxTopTable.padding = Vector2.zero;
            _paxBottomTable.padding = Vector2.zero;
            _paxTopTable.Reposition();
            _paxBottomTable.Reposition();

        }
        else
        {
            _cargoTopParent.SetActive(false);
            _cargoBottomParent.SetActive(false);

            _paxTopTable.padding = new Vector2(30f, 0f);
            _paxBottomTable.padding = new Vector2(30f, 0f);
            _paxTopTable.Reposition();
            _paxBottomTable.Reposition();
        }
    }

    #endregion

    #region Modifiers

    /// <summary>
    /// Parses the formatted recommended price back into a number and writes it into the input. The
    /// labels read "?" only while their buttons are disabled, so this normally parses a real price.
    /// </summary>
    private static void ModifyPrice(UIInput editedPriceLabel, UILabel recommendedPriceLabel)
    {
        editedPriceLabel.Set(AMTools.GetNumberFromCurrency(recommendedPriceLabel.text).ToString(), true);
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Serves both the first load and SubmitPrice. A status of 0 means failure; the error popup
    /// then closes this popup when dismissed, because nothing can be shown without the line.
    /// </summary>
    private void OnLineRequestFinished(LineProfileResult lineProfileResult)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        AM.API.Lines.OnLineRequestFinished -= OnLineRequestFinished;

        if (lineProfileResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(lineProfileResult);
            ErrorPopup.Instance.AddActionOnClose(new EventDelegate.Callback(AMPopupManager.ClosePopup));
            return;
        }

        // Rebuilt on every response, so after a price submission _values starts over as a new
        // array.
        _nbrRow = 4;
        _values = new string[4];

        if (!AirlineInfo.HasCargo)
        {
            // Keeps a cargo entry of "0" in the values sent to the server when the airline has no
            // cargo.
            _values[3] = "0";
            _nbrRow = 3;

            _cargoSimulatedDemandLabel.gameObject.SetActive(false);
            _cargoSimulatedRemainingDemandLabel.gameObject.SetActive(false);
            _cargoTurnoverLabel.gameObject.SetActive(false);
            _cargoEditedPriceLabel.gameObject.SetActive(false);
            _cargoRecommendedPriceLabel.gameObject.SetActive(false);
        }

        _line = lineProfileResult.line;
        _dtIg = lineProfileResult.inGameDateTime.GetDateTime();

        _lineLabel.text = _line.name;
        Helper.WebTextureHelper.Instantiate(_hubFlagPath, _country1FlagTexture, null).Load(0.25f, true, null);
        Helper.WebTextureHelper.Instantiate(_line.flagPath, _country2FlagTexture, null).Load(0.25f, true, null);

        _ecoPriceLabel.text = AMTools.AddCurrencyAndFormat(_line.price.eco, ":dollars:", false, false);
        _ecoEditedPriceLabel.value = AMTools.FormatNumberWithSeparator(_line.price.eco);
        _businessPriceLabel.text = AMTools.AddCurrencyAndFormat(_line.price.bus, ":dollars:", false, false);
        _businessEditedPriceLabel.value = AMTools.FormatNumberWithSeparator(_line.price.bus);
        _firstPriceLabel.text = AMTools.AddCurrencyAndFormat(_line.price.first, ":dollars:", false, false);
        _firstEditedPriceLabel.value = AMTools.FormatNumberWithSeparator(_line.price.first);
        _cargoPriceLabel.text = AMTools.AddCurrencyAndFormat(_line.price.cargo, ":dollars:", false, false);
        _cargoEditedPriceLabel.value = AMTools.FormatNumberWithSeparator(_line.price.cargo);

        _ecoDemandLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.eco);
        _businessDemandLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.bus);
        _firstDemandLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.first);
        _cargoDemandLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.cargo);

        AMTools.SetNumberTextAndColor(_ecoRemainingDemandLabel, _line.remainingDemand.eco);
        AMTools.SetNumberTextAndColor(_businessRemainingDemandLabel, _line.remainingDemand.bus);
        AMTools.SetNumberTextAndColor(_firstRemainingDemandLabel, _line.remainingDemand.first);
        AMTools.SetNumberTextAndColor(_cargoRemainingDemandLabel, _line.remainingDemand.cargo);

        // Maximum turnover is price times full demand; for example, an eco price of 150 with a
        // demand of 200 shows 30,000.
        _ecoMaxTurnoverLabel.text = AMTools.AddCurrencyAndFormat(_line.price.eco * _line.demand.eco, ":dollars:", false, false);
        _businessMaxTurnoverLabel.text = AMTools.AddCurrencyAndFormat(_line.price.bus * _line.demand.bus, ":dollars:", false, false);
        _firstMaxTurnoverLabel.text = AMTools.AddCurrencyAndFormat(_line.price.first * _line.demand.first, ":dollars:", false, false);
        _cargoMaxTurnoverLabel.text = AMTools.AddCurrencyAndFormat(_line.price.cargo * _line.demand.cargo, ":dollars:", false, false);

        // The countdown starts from the gap between the lock date and the response time, and the
        // tick reference is reset so Update measures from now.
        _dtLock = AMTools.GetDateTime(_line.lockedUntil.date);
        _dtNow = lineProfileResult.GetIrlDateTime();
        _ts = _dtLock - _dtNow;
        _lastTimerTick = Time.time;

        InitBottomPanel(CanDoPriceManagement);
        InitSimulationPanel();

        DOTween.To(() => _bottomPart.alpha, x => _bottomPart.alpha = x, 1, 0.2f);

        AM.API.Agenda.RequestAgendaEndedObjectives();

        // Checked only while a guided tour is running, because SkipGuidedTourStepIfNeeded reads
        // the current tour's objective.
        if (GuidedTourManager.Instance.InProgress)
        {
            this.SkipGuidedTourStepIfNeeded();
        }
    }

    /// <summary>
    /// Recommended-price labels and buttons depend on the audit, while the other four buttons
    /// depend only on isActive. Without an audit, the recommended buttons stay off even when prices
    /// can be changed.
    /// </summary>
    private void InitBottomPanel(bool isActive)
    {
        if (!AuditIsDone)
        {
            _ecoRecommendedPriceLabel.text = "?";
            _businessRecommendedPriceLabel.text = "?";
            _firstRecommendedPriceLabel.text = "?";
            _cargoRecommendedPriceLabel.text = "?";

            _ecoRecommendedPriceButtonToggler.Enable(false);
            _businessRecommendedPriceButtonToggler.Enable(false);
            _firstRecommendedPriceButtonToggler.Enable(false);
            _cargoRecommendedPriceButtonToggler.Enable(false);
        }
        else
        {
            Classes classes = _line.audit.profile.price;

            // Seeds the first three entries of _values from the audit's indexer; index 3 keeps
            // whatever OnLineRequestFinished left in it. ChangeValue overwrites all of these
            // before any request is sent.
            for (int i = 0; i < 3; ++i)
            {
                _values[i] = classes[i].ToString();
            }

            _ecoRecommendedPriceLabel.text = AMTools.AddCurrencyAndFormat(classes.eco, ":dollars:", false, false);
            _businessRecommendedPriceLabel.text = AMTools.AddCurrencyAndFormat(classes.bus, ":dollars:", false, false);
            _firstRecommendedPriceLabel.text = AMTools.AddCurrencyAndFormat(classes.first, ":dollars:", false, false);
            _cargoRecommendedPriceLabel.text = AMTools.AddCurrencyAndFormat(classes.cargo, ":dollars:", false, false);

            _ecoRecommendedPriceButtonToggler.Enable(isActive);
            _businessRecommendedPriceButtonToggler.Enable(isActive);
            _firstRecommendedPriceButtonToggler.Enable(isActive);
            _cargoRecommendedPriceButtonToggler.Enable(isActive);
        }

        // Audit, simulation, super simulation and validation are all blocked during the lock, even
        // when no audit exists yet.
        _auditButtonToggler.Enable(isActive);
        _simulationButtonToggler.Enable(isActive);
        _superSimulationButtonToggler.Enable(isActive);
        _validateButtonToggler.Enable(isActive);

        UpdateValidateButtonLabel();
    }

    private void InitSimulationPanel()
    {
        _ecoSimulatedDemandLabel.text = "?";
        _businessSimulatedDemandLabel.text = "?";
        _firstSimulatedDemandLabel.text = "?";
        _cargoSimulatedDemandLabel.text = "?";

        _ecoSimulatedRemainingDemandLabel.text = "?";
        _businessSimulatedRemainingDemandLabel.text = "?";
        _firstSimulatedRemainingDemandLabel.text = "?";
        _cargoSimulatedRemainingDemandLabel.text = "?";

        _ecoTurnoverLabel.text = "?";
        _businessTurnoverLabel.text = "?";
        _firstTurnoverLabel.text = "?";
        _cargoTurnoverLabel.text = "?";
    }

    /// <summary>
    /// Shows the translated "Validate" text when prices can be changed, otherwise the remaining
    /// lock time.
    /// </summary>
    private void UpdateValidateButtonLabel()
    {
        _validateButtonLabel.text = CanDoPriceManagement ? I2.Loc.LocalizationManager.GetTranslation(ValidateTranslationKey) : AMTools.FormatTime(_ts);
    }

    /// <summary>
    /// Unsubscribes first so a later audit does not fire this handler twice. On failure the popup
    /// stays open, unlike a failed line load. _line.audit is not updated here, so AuditIsDone keeps
    /// its old value until the next line response.
    /// </summary>
    private void OnAuditRequestFinished(InternalAuditResult internalAuditResult)
    {
        AM.API.Audit.OnSendNewAuditRequestFinished -= OnAuditRequestFinished;

        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        if (internalAuditResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(internalAuditResult);
            return;
        }

        // Resources are refreshed because the audit has a cost, shown in its confirmation popup.
        ResourcesUpdater.UpdateResources();

        _ecoRecommendedPriceLabel.text = AMTools.AddCurrencyAndFormat(internalAuditResult.audit.price.eco, ":dollars:", false, false);
        _businessRecommendedPriceLabel.text = AMTools.AddCurrencyAndFormat(internalAuditResult.audit.price.bus, ":dollars:", false, false);
        _firstRecommendedPriceLabel.text = AMTools.AddCurrencyAndFormat(internalAuditResult.audit.price.first, ":dollars:", false, false);

        // The cargo recommended label is only written when cargo is shown, while all four buttons
        // are enabled afterwards.
        if (_nbrRow == 4)
        {
            _cargoRecommendedPriceLabel.text = AMTools.AddCurrencyAndFormat(internalAuditResult.audit.price.cargo, ":dollars:", false, false);
        }

        _ecoRecommendedPriceButtonToggler.Enable(true);
        _businessRecommendedPriceButtonToggler.Enable(true);
        _firstRecommendedPriceButtonToggler.Enable(true);
        _cargoRecommendedPriceButtonToggler.Enable(true);
    }

    /// <summary>
    /// Remaining demand here is simulated passengers minus those carried, and turnover is the
    /// submitted price times simulated passengers. With price 150, pax 200 and carried 180, the row
    /// shows 20 in the positive color and a turnover of 30,000.
    /// </summary>
    private void OnLineSimulationRequestFinished(SimulationResult simulationResult)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        AM.API.Lines.OnLineSimulationRequestFinished -= OnLineSimulationRequestFinished;

        if (simulationResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(simulationResult);
            return;
        }

        ResourcesUpdater.UpdateResources();

        _hasDoneSimulation = true;
        Simulation simulation = simulationResult.simulation;

        _ecoSimulatedDemandLabel.text = AMTools.FormatNumberWithSeparator(simulation.pax.eco);
        _businessSimulatedDemandLabel.text = AMTools.FormatNumberWithSeparator(simulation.pax.bus);
        _firstSimulatedDemandLabel.text = AMTools.FormatNumberWithSeparator(simulation.pax.first);

        SetLabelValueWithColor(_ecoSimulatedRemainingDemandLabel, simulation.pax.eco - simulation.paxCarried.eco);
        SetLabelValueWithColor(_businessSimulatedRemainingDemandLabel, simulation.pax.bus - simulation.paxCarried.bus);
        SetLabelValueWithColor(_firstSimulatedRemainingDemandLabel, simulation.pax.first - simulation.paxCarried.first);

        _ecoTurnoverLabel.text = AMTools.AddCurrencyAndFormat(Convert.ToDouble(_values[0]) * simulation.pax.eco, ":dollars:", false, false);
        _businessTurnoverLabel.text = AMTools.AddCurrencyAndFormat(Convert.ToDouble(_values[1]) * simulation.pax.bus, ":dollars:", false, false);
        _firstTurnoverLabel.text = AMTools.AddCurrencyAndFormat(Convert.ToDouble(_values[2]) * simulation.pax.first, ":dollars:", false, false);

        if (_nbrRow == 4)
        {
            _cargoSimulatedDemandLabel.text = AMTools.FormatNumberWithSeparator(simulation.pax.cargo);
            SetLabelValueWithColor(_cargoSimulatedRemainingDemandLabel, simulation.pax.cargo - simulation.paxCarried.cargo);
            _cargoTurnoverLabel.text = AMTools.AddCurrencyAndFormat(Convert.ToDouble(_values[3]) * simulation.pax.cargo, ":dollars:", false, false);
        }
    }

    /// <summary>
    /// Unlike the plain simulation, this reads demand and remainingDemand and then writes the
    /// returned prices into the edit inputs. Turnover is computed with the prices that were sent,
    /// because _values only picks up the new input values on the next ChangeValue.
    /// </summary>
    private void OnLineSuperSimulationRequestFinished(SimulationResult simulationResult)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        AM.API.Lines.OnLineSuperSimulationRequestFinished -= OnLineSuperSimulationRequestFinished;

        if (simulationResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(simulationResult);
            return;
        }

        ResourcesUpdater.UpdateResources();

        _hasDoneSimulation = true;
        Simulation simulation = simulationResult.simulation;

        _ecoSimulatedDemandLabel.text = AMTools.FormatNumberWithSeparator(simulation.demand.eco);
        _businessSimulatedDemandLabel.text = AMTools.FormatNumberWithSeparator(simulation.demand.bus);
        _firstSimulatedDemandLabel.text = AMTools.FormatNumberWithSeparator(simulation.demand.first);

        SetLabelValueWithColor(_ecoSimulatedRemainingDemandLabel, simulation.remainingDemand.eco);
        SetLabelValueWithColor(_businessSimulatedRemainingDemandLabel, simulation.remainingDemand.bus);
        SetLabelValueWithColor(_firstSimulatedRemainingDemandLabel, simulation.remainingDemand.first);

        _ecoTurnoverLabel.text = AMTools.AddCurrencyAndFormat(Convert.ToDouble(_values[0]) * simulation.demand.eco, ":dollars:", false, false);
        _businessTurnoverLabel.text = AMTools.AddCurrencyAndFormat(Convert.ToDouble(_values[1]) * simulation.demand.bus, ":dollars:", false, false);
        _firstTurnoverLabel.text = AMTools.AddCurrencyAndFormat(Convert.ToDouble(_values[2]) * simulation.demand.first, ":dollars:", false, false);

        if (_nbrRow == 4)
        {
            _cargoSimulatedDemandLabel.text = AMTools.FormatNumberWithSeparator(simulation.demand.cargo);
            SetLabelValueWithColor(_cargoSimulatedRemainingDemandLabel, simulation.remainingDemand.cargo);
            _cargoTurnoverLabel.text = AMTools.AddCurrencyAndFormat(Convert.ToDouble(_values[3]) * simulation.demand.cargo, ":dollars:", false, false);
        }

        // These returned prices become the next values sent by any action, because ChangeValue
        // reads the inputs again first.
        _ecoEditedPriceLabel.value = AMTools.FormatNumberWithSeparator(simulation.price.eco);
        _businessEditedPriceLabel.value = AMTools.FormatNumberWithSeparator(simulation.price.bus);
        _firstEditedPriceLabel.value = AMTools.FormatNumberWithSeparator(simulation.price.first);

        if (_nbrRow == 4)
        {
            _cargoEditedPriceLabel.value = AMTools.FormatNumberWithSeparator(simulation.price.cargo);
        }
    }

    #endregion

    #region Public interface

    /// <summary>
    /// Each of the four ModifyPrice methods copies one class's recommended price into its edit
    /// input; the user's later edits are parsed again by ChangeValue.
    /// </summary>
    public void ModifyPriceEco()
    {
        ModifyPrice(_ecoEditedPriceLabel, _ecoRecommendedPriceLabel);
    }

    public void ModifyPriceBusiness()
    {
        ModifyPrice(_businessEditedPriceLabel, _businessRecommendedPriceLabel);
    }

    public void ModifyPriceFirst()
    {
        ModifyPrice(_firstEditedPriceLabel, _firstRecommendedPriceLabel);
    }

    public void ModifyPriceCargo()
    {
        ModifyPrice(_cargoEditedPriceLabel, _cargoRecommendedPriceLabel);
    }

    /// <summary>
    /// Passes the hub data, the loaded line and the in-game time as a timestamp to the line flights
    /// popup.
    /// </summary>
    public void OpenRouteFlightPopup()
    {
        Hashtable hash = new Hashtable
        {
            { "hubFlagPath", _hubFlagPath },
            { "hubIata", _hubIata },
            { "line", _line },
            { "lineId", _lineId },
            { "timestamp", AMTools.TimeStamp(_dtIg) }
        };
        PopupOpener.HashOpenLineFlights(hash, false, false, true, false);
    }

    /// <summary>
    /// Open the confirmation popup for the audit
    /// </summary>
    public void OpenAuditConfirmationPopup()
    {
        this.confirmationPopup.SetIcon("Picto_audit");
        // The translated text carries a #PRICE# marker that is replaced with the formatted audit
        // cost.
        this.confirmationPopup.SetContent(I2.Loc.LocalizationManager.GetTermTranslation("MicroPopup/AuditConfirmation/Description").Replace("#PRICE#", AMTools.AddCurrencyAndFormat(_line.audit.cost, ":dollars:", false, false)));
        this.confirmationPopup.Open("BaseTranslation/Audit");
        this.confirmationPopup.SetAction1(new EventDelegate.Callback(this.DoAudit));
        this.confirmationPopup.SetAction2(new EventDelegate.Callback(this.confirmationPopup.Close));
    }

    /// <summary>
    /// Open the confirmation popup for the simulation
    /// </summary>
    public void OpenSimulationConfirmationPopup()
    {
        this.confirmationPopup.SetIcon("Picto_Simulation");
        // The cost shown comes from the line's simulation data at the last line response.
        this.confirmationPopup.SetContent(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PricesManagementPopup/ConfirmationPopup/SimuConfirm").Replace("#PRICE#", AMTools.AddCurrencyAndFormat(_line.simulation.cost, ":dollars:", false, false)));
        this.confirmationPopup.Open("Popup/PriceManagementPopup/Simulation");
        this.confirmationPopup.SetAction1(new EventDelegate.Callback(this.DoSimulation));
        this.confirmationPopup.SetAction2(new EventDelegate.Callback(this.confirmationPopup.Close));
    }

    /// <summary>
    /// Open the confirmation popup for the super simulation
    /// </summary>
    public void OpenSuperSimulationConfirmationPopup()
    {
        this.confirmationPopup.SetIcon("Picto_SuperSimulation");
        this.confirmationPopup.SetContent(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PricesManagementPopup/ConfirmationPopup/SuperSimuConfirm").Replace("#PRICE#", AMTools.AddCurrencyAndFormat(_line.simulation.cost, ":dollars:", false, false)));
        this.confirmationPopup.Open("Popup/PricesManagementPopup/ConfirmationPopup/SuperSimuTitle");
        this.confirmationPopup.SetAction1(new EventDelegate.Callback(this.DoSuperSimulation));
        this.confirmationPopup.SetAction2(new EventDelegate.Callback(this.confirmationPopup.Close));
    }

    /// <summary>
    /// Open the confirmation popup for the price validation
    /// </summary>
    public void OpenValidationConfirmationPopup()
    {
        this.confirmationPopup.SetIcon("Picto_Tarifs");
        this.confirmationPopup.SetContent(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PricesManagementPopup/ConfirmationPopup/AdjustConfirm"));
        // The warning is only added when neither kind of simulation has returned during this
        // popup's life.
        if (!_hasDoneSimulation)
        {
            this.confirmationPopup.UpdateWarningWithKey("Popup/PricesManagementPopup/ConfirmationPopup/AdjustWarning");
        }
        this.confirmationPopup.Open("Popup/PricesManagementPopup/ConfirmationPopup/AdjustTitle");
        this.confirmationPopup.SetAction1(new EventDelegate.Callback(SubmitPrice));
        this.confirmationPopup.SetAction2(new EventDelegate.Callback(this.confirmationPopup.Close));
    }

    /// <summary>
    /// Parses each edited input into a plain number string. The cargo input is read only when cargo
    /// is shown, so without cargo index 3 stays "0".
    /// </summary>
    public void ChangeValue()
    {
        _values[0] = AMTools.GetNumberFromCurrency(_ecoEditedPriceLabel.value).ToString();
        _values[1] = AMTools.GetNumberFromCurrency(_businessEditedPriceLabel.value).ToString();
        _values[2] = AMTools.GetNumberFromCurrency(_firstEditedPriceLabel.value).ToString();

        if (_nbrRow == 4)
        {
            _values[3] = AMTools.GetNumberFromCurrency(_cargoEditedPriceLabel.value).ToString();
        }
    }

    /// <summary>
    /// Closes the confirmation first, then sends the audit and points the retry action at the
    /// resend method.
    /// </summary>
    private void DoAudit()
    {
        ChangeValue();

        this.confirmationPopup.Close();

        RequestNewAudit();
        SetRetryAction(new EventDelegate.Callback(RequestNewAudit));
    }
    private void RequestNewAudit()
    {
        AM.API.Audit.OnSendNewAuditRequestFinished += OnAuditRequestFinished;
        SendAudit();
    }

    private void SendAudit()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
        AM.API.Audit.SendNewAudit(_line.id.ToString());
    }

    /// <summary>
    /// Subscribes to the line response, so a successful submission re-renders the whole popup from
    /// the returned line, including the lock countdown.
    /// </summary>
    public void SubmitPrice()
    {
        ChangeValue();

        this.confirmationPopup.Close();

        AM.API.Lines.OnLineRequestFinished += OnLineRequestFinished;
        SetRetryAction(new EventDelegate.Callback(RequestSendLine));
        RequestSendLine();
    }
    private void RequestSendLine()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
        AM.API.Lines.SendLinePrice(_line.id.ToString(), _values);
    }

    public void DoSimulation()
    {
        ChangeValue();

        this.confirmationPopup.Close();

        AM.API.Lines.OnLineSimulationRequestFinished += OnLineSimulationRequestFinished;
        SetRetryAction(new EventDelegate.Callback(SendSimulation));
        SendSimulation();
    }
    private void SendSimulation()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
        AM.API.Lines.SendLineSimulation(_line.id.ToString(), _values);
    }

    /// <summary>
    /// Positive values get the positive color, negative values the negative color, and zero stays
    /// white; for example, -12 shows in the negative color.
    /// </summary>
    private void SetLabelValueWithColor(UILabel label, double value)
    {
        label.text = AMTools.FormatNumberWithSeparator(value);
        Color tmp = Color.white;

        if (value > 0)
        {
            tmp = AMColors.PositiveNumberColor;
        }
        else if (value < 0)
        {
            tmp = AMColors.NegativeNumberColor;
        }

        label.color = tmp;
    }

    /// <summary>
    /// Same steps as DoSimulation but with the super simulation event and request.
    /// </summary>
    public void DoSuperSimulation()
    {
        ChangeValue();

        this.confirmationPopup.Close();

        AM.API.Lines.OnLineSuperSimulationRequestFinished += OnLineSuperSimulationRequestFinished;
        SetRetryAction(new EventDelegate.Callback(SendSuperSimulation));
        SendSuperSimulation();
    }

    private void SendSuperSimulation()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
        AM.API.Lines.SendLineSuperSimulation(_line.id.ToString(), _values);
    }

    #endregion

    #region Private methods

    public void OnInputChanged(UIInput input)
    {
        // Empty or unparsable input becomes 0. Thousands separators are accepted in the user's
        // language culture, so "12,345" parses as 12345 where the comma is the group separator.
        // Signs and decimal points are not allowed, so "-5" or "1.5" become 0.
        var value = AMTools.IsNullEmpty(input.value) ? 0 : long.TryParse(input.value, NumberStyles.AllowThousands, CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference()), out var res) ? res : 0;
        // Clamps to MaximumValue before reformatting, so the input always holds a separated number
        // from 0 to 999999.
        value = Math.Min(value, MaximumValue);

        input.value = AMTools.FormatNumberWithSeparator(value);
    }

    /// <summary>
    /// Removes every handler this popup may have subscribed, so a response arriving after close
    /// does not reach a destroyed popup.
    /// </summary>
    protected override void Clean()
    {
        base.Clean();
        AM.API.Lines.OnLineRequestFinished -= OnLineRequestFinished;
        AM.API.Lines.OnLineSimulationRequestFinished -= OnLineSimulationRequestFinished;
        AM.API.Lines.OnLineSuperSimulationRequestFinished -= OnLineSuperSimulationRequestFinished;
        AM.API.Audit.OnSendNewAuditRequestFinished -= OnAuditRequestFinished;
    }

    private void Update()
    {
        // Steps at most about once per second and stops once the remaining time reaches zero. Only
        // the label changes; CanDoPriceManagement and the buttons stay as they were until another
        // line response.
        if (!CanDoPriceManagement && _ts.TotalSeconds > 0 && Time.time - _lastTimerTick > 1)
        {
            // Subtracts the real elapsed time rather than a fixed second: with 90 s left and 1.2 s
            // since the last tick, 88.8 s remain.
            _ts = _ts.Add(TimeSpan.FromSeconds(_lastTimerTick - Time.time));

            UpdateValidateButtonLabel();

            _lastTimerTick = Time.time;
        }
    }

    private void SkipGuidedTourStepIfNeeded()
    {
        // Jumps past the audit step only when the running tour is the audit objective, that step
        // is already recorded as done, and the loaded line already has audit prices.
        if (GuidedTourManager.Instance.CurrentGuidedTour.ObjectiveId.Equals(AuditConfirmedGTId)
            && GuidedTourManager.StepIsAlreadyDone(AuditConfirmedGTStep)
            && this.AuditIsDone)
        {
            GuidedTourManager.JumpToStepOnSameScreen(AuditConfirmedGTStep + 1);
        }
    }

    #endregion
}
