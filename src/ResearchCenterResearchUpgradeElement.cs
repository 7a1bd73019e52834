/*
 * Draws one step of a research item as a row: a name with its position, a current-step marker, a
 * locked background, bonus effects, and exactly one of a completed mark, a running clock, an
 * upgrade button or duration and cost labels. Init stores the step data, then refreshes the
 * display, the status and the bonuses. The upgrade button opens a confirmation popup. If a
 * research is running, confirming checks the AM coin balance against the running event's amount
 * and validates that task through the waiting list. Otherwise, with enough research dollars,
 * confirming buys the step through an API request whose reply and bad-connection handlers are
 * subscribed in BuyStep and removed after the reply or on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResearchCenterResearchUpgradeElement : MonoBehaviour {
    /// <summary>
    /// Currency marker passed to AddCurrencyAndFormat when the step price is written into the cost
    /// label.
    /// </summary>
    private const string RDollars = ":rdollars:";

    [Header("General information")]
    [SerializeField]
    private UISprite _arrowSprite;
    [SerializeField]
    private UISprite _currentStepSprite;
    [SerializeField]
    private UILabel _nameLabel;
    [SerializeField]
    private GameObject _researchCompletedObject;
    [SerializeField]
    private GameObject _lockedBackground;
    [SerializeField]
    private UISpriteStyleApplier _backgroundStyleApplier;

    [Header("CaractBonus")]
    [SerializeField]
    private UITable _bonusTable;
    [SerializeField]
    private ResearchCenterCaractBonusElement[] _bonusElements;

    [Header("Upgrade button")]
    [SerializeField]
    private UIButton _upgradeButton;
    [SerializeField]
    private UILabel _buttonCostLabel;
    [SerializeField]
    private UILabel _buttonDurationLabel;

    [Header("Duration / Cost Information")]
    [SerializeField]
    private GameObject _durationCostObject;
    [SerializeField]
    private UILabel _costLabel;
    [SerializeField]
    private UILabel _durationLabel;

    [Header("Clock")]
    [SerializeField]
    private UIClock _clock;

    [Header("Confirmation Popup")]
    [SerializeField]
    private ConfirmationPopup _confirmPopup;

    //----------------------
    // PRIVATE MEMBERS
    //----------------------

    //Style
    [SerializeField]
    private UISpriteStyleData _accomplishedResearchStyle;
    [SerializeField]
    private UISpriteStyleData _normalResearchStyle;

    private APIJSON.RESEARCH.Step _step;
    private APIJSON.RESEARCH.Item _item;
    private APIJSON.RESEARCH.ResearchProfile _researchProfile;
    private APIJSON.RESEARCH.ResearchEffectFull[] _researchEffects;
    /// <summary>
    /// Current step of the item, set once in Init and compared against this step's displayOrder.
    /// </summary>
    private int _currentStep;

    //If we need to modify the bonus target caracteri
    private APIJSON.SERVICES_3_0.ServicesFullTreeResult _servicesFullTree;

    private DateTime _researchRequestIRLDate;

    //----------------------
    // PROPERTIES
    //----------------------

    private bool IsCurrentStep {
        // True only when this row's displayOrder equals the item's current step and the item
        // itself is available.
        get { return _currentStep == _step.displayOrder && _item.isAvailable; }
    }

    // ---------------------
    // Initialization
    // ---------------------

    /// <summary>
    /// Init the element.
    /// </summary>
    public void Init(APIJSON.RESEARCH.Step step, APIJSON.RESEARCH.Item item, APIJSON.RESEARCH.ResearchProfile researchProfile, DateTime researchRequestIRLDate, APIJSON.RESEARCH.ResearchEffectFull[] researchEffects, APIJSON.SERVICES_3_0.ServicesFullTreeResult servicesFullTree = null) {
        _step = step;
        _item = item;
        _researchProfile = researchProfile;
        _researchEffects = researchEffects;
        // Computed once here; later progress is not reflected until Init runs again.
        _currentStep = ResearchCenterResearchDetailsCat.GetCurrentStep(item);
        _researchRequestIRLDate = researchRequestIRLDate;

        _servicesFullTree = servicesFullTree;

        // The update methods read the fields stored above, so they must run after those
        // assignments.
        UpdateDisplay();
        UpdateResearchStatusInformation();
        UpdateBonusInformation();
    }

    //----------------------
    // PRIVATE METHODS
    //----------------------

    private void UpdateDisplay() {
        UpdateStepName();
        _arrowSprite.gameObject.SetActive(IsCurrentStep);
        _currentStepSprite.gameObject.SetActive(IsCurrentStep);

        _lockedBackground.gameObject.SetActive(!_item.isAvailable);
    }

    private void UpdateStepName() {
        // displayOrder is zero-based, hence the +1: displayOrder 2 in an item of 5 steps gives
        // "3/5 - name".
        _nameLabel.text = string.Format("{0}/{1} - {2}", _step.displayOrder + 1, _item.steps.Length, _step.name);
    }

    private void UpdateBonusInformation() {
        ResearchCenterCaractBonusElement.InitList(_bonusElements, _step, _researchEffects, _servicesFullTree);
        // The coroutine waits one frame before Reposition, so the table lays out the bonus
        // elements after InitList has changed them.
        StartCoroutine(RepositionBonusTable());
    }

    private IEnumerator RepositionBonusTable() {
        yield return null;
        _bonusTable.Reposition();
    }

    private void UpdateResearchStatusInformation() {
        // All four status objects are hidden first, so only the one chosen below is visible,
        // including when Init is called again.
        _upgradeButton.gameObject.SetActive(false);
        _durationCostObject.SetActive(false);
        _clock.gameObject.SetActive(false);
        _researchCompletedObject.SetActive(false);

        // An unlocked step always shows the completed mark. An available current step of an
        // available item shows the clock if it is under research and the button if not. Every
        // other case shows duration and cost.
        if (_step.unlocked)
            ShowResearchCompletedMessage();
        else if (_step.isAvailable && IsCurrentStep && _item.isAvailable) {
            if (IsUnderResearch())
                ShowClock();
            else
                ShowUpgradeButton();
        } else
            ShowDurationAndCostInfo();

        SetResearchStateStyle();
    }

    private void SetResearchStateStyle() {
        _backgroundStyleApplier.SetStyle(_step.unlocked ? _accomplishedResearchStyle : _normalResearchStyle);
    }

    private void ShowResearchCompletedMessage() {
        _researchCompletedObject.SetActive(true);
    }

    private void ShowDurationAndCostInfo() {
        _durationCostObject.SetActive(true);
        UpdateDurationCostLabels(_durationLabel, _costLabel);
    }

    private void ShowUpgradeButton() {
        _upgradeButton.gameObject.SetActive(true);
        UpdateDurationCostLabels(_buttonDurationLabel, _buttonCostLabel);
        // Clearing first keeps repeated calls from stacking StartUpgrade on the button.
        _upgradeButton.onClick.Clear();
        EventDelegate.Add(_upgradeButton.onClick, StartUpgrade);
    }

    private void ShowClock() {
        _clock.gameObject.SetActive(true);

        // The clock runs from the event's created and finish dates, measured against the
        // real-world date of the research request.
        var createdAt = AMTools.GetDateTime(_researchProfile.incomingEvent.createdAt.date);
        var finishAt = AMTools.GetDateTime(_researchProfile.incomingEvent.finishAt.date);
        _clock.Init(_researchRequestIRLDate, createdAt, finishAt, "", "");
    }

    private void UpdateDurationCostLabels(UILabel durationLabel, UILabel costLabel) {
        // The #VALUE placeholder is replaced by the formatted price; duration is stored in
        // seconds.
        costLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/ResearchCenterPopup/Details/ResearchCost").Replace("#VALUE", AMTools.AddCurrencyAndFormat(_step.price, RDollars, false, false));
        durationLabel.text = AMTools.FormatTime(TimeSpan.FromSeconds(_step.duration));
    }

    // Start

    private void StartUpgrade() {
        // The profile-wide flag is used here, so a research running on any step leads to the
        // finish-now popup rather than a purchase.
        if (_researchProfile.isUnderResearch)
            OpenConfirmationPopup(
                I2.Loc.LocalizationManager.GetTranslation("Popup/ResearchCenterPopup/Details/ResearchAlreadyRunning/Title"),
                I2.Loc.LocalizationManager.GetTermTranslation("Popup/ResearchCenterPopup/Details/ResearchAlreadyRunning/Text").Replace("#AMOUNT", _researchProfile.incomingEvent.amount.ToString()), FinishCurrentResearch);
        else {
            var researchDollars = ResourcesUpdater.researchDollars;
            // A balance equal to the price is enough. Otherwise the shortfall is passed on: a
            // price of 500 with 320 available passes 180.
            if (researchDollars >= _step.price)
                OpenConfirmationPopup(
                    I2.Loc.LocalizationManager.GetTermTranslation("Popup/ResearchCenterPopup/Details/ResearchPurshaseConfirmTitle"),
                    I2.Loc.LocalizationManager.GetTermTranslation("Popup/ResearchCenterPopup/Details/ResearchPurshaseConfirmText").Replace("#AMOUNT", AMTools.FormatNumberWithSeparator(_step.price, false, false, false)),
                    BuyStep);
            else {
                AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
                MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.RDollars, _step.price - researchDollars);
            }
        }
    }

    private void FinishCurrentResearch() {
        //Check player's balance
        var amCoins = ResourcesUpdater.amCoins;
        // The same rule applies to AM coins: the amount still missing is passed to the
        // missing-resources overlay.
        if (amCoins >= _researchProfile.incomingEvent.amount) {

            AMPopupManager.CloseAllPopup(true);
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/RD_launch");

            ResourcesUpdater.UpdateResources();
            HomePage.SideOverlay.WaitingList.ValidateTaskSingle(_researchProfile.incomingEvent.id);

        } else MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, _researchProfile.incomingEvent.amount - amCoins);
    }

    private void OpenConfirmationPopup(string title, string content, EventDelegate.Callback action) {
        _confirmPopup.Open(title);
        _confirmPopup.ContentUILabel.text = content;

        // Each button is cleared before its action is set, so actions from earlier openings of the
        // popup do not fire as well.
        _confirmPopup.Action1Button.onClick.Clear();
        _confirmPopup.SetAction1(action);

        _confirmPopup.Action2Button.onClick.Clear();
        _confirmPopup.SetAction2(_confirmPopup.Close);
    }

    private void BuyStep() {
        // Both handlers stay subscribed through any retries until RemoveListeners runs.
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        AM.API.Research.OnSendResearchToBuyFinished += HandleOnSendResearchToBuyFinished;

        StartBuyStepRequest();
    }

    private void StartBuyStepRequest() {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        // Only the item id is sent; the step bought is not passed explicitly.
        AM.API.Research.SendResearchToBuy(_item.id.ToString());
    }

    private void HandleOnSendResearchToBuyFinished(SimpleJSON.JSONNode json) {
        APIJSON.GLOBAL.BaseMessage node = JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(json.ToString());
        // Status 0 marks failure: it is logged, shown, the confirmation is closed and the loader
        // is ended.
        if (node.status == 0) {
            var message = node.message;
            AM.RequestFailed("OnSendResearchToBuyFinished", message);
            ErrorPopup.DisplayErrorWithContent(message);
            _confirmPopup.Close();
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
        } else {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/RD_launch");
            ResourcesUpdater.UpdateResources();
            AM.API.WaitingList.RefreshWaitingList();

            // The subtitle is appended with " - " only when it is not null or empty.
            HomePage.SideOverlay.WaitingList.OpenDeliveryOverlay(_item.title + (AMTools.IsNullEmpty(_item.subtitle) ? "" : " - " + _item.subtitle));
            AMPopupManager.CloseAllPopup(true);
        }

        // Handlers are removed after either outcome, so each BuyStep handles one reply.
        RemoveListeners();
    }

    public void RemoveListeners() {
        AM.API.Research.OnSendResearchToBuyFinished -= HandleOnSendResearchToBuyFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
    }

    /// <summary>
    /// Removing the handlers here stops API events from calling this element after it is destroyed.
    /// </summary>
    private void OnDestroy() {
        RemoveListeners();
    }

    private void HandleOnBadConnection() {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // The retry calls StartBuyStepRequest directly, reusing the handlers that are still
        // subscribed rather than subscribing them again.
        ErrorPopup.DisplayConnectionError(StartBuyStepRequest);
    }

    private bool IsUnderResearch() {
        // True only when a research is running and the running event's objectid matches this row's
        // stepId.
        return _researchProfile.isUnderResearch && _researchProfile.incomingEvent.objectid == _step.stepId;
    }
}
