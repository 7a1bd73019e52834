/*
 * Drives the research home tab of a popup. Display reads the profile, research trees, effects and
 * service tree from the parameter table, then UpdatePanel fills the budget header and, when
 * research is running, the detail panel for the step being researched. The running step is found
 * by matching the incoming event's object id against step ids across every tree, and the position
 * of that step's item within its level picks the background gradient. The daily budget slider
 * enables a confirm button only while its value differs from the last confirmed budget; confirming
 * sends the value and waits for a success event. The delivery button either finishes ended
 * research or asks for payment in AM coins before finishing.
 */
using APIJSON.GLOBAL;
using APIJSON.RESEARCH;
using APIJSON.SERVICES_3_0;
using Helper;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DateTime = System.DateTime;

public class ResearchCenterHomeCat : AMPopupCat
{
    private const string RDollar = ":rdollars:";
    private const string Dollar = ":dollars:";
    private const float ClockRefreshTimeSec = 5f;
    private const float StepSliderButton = 1f / 100f;
    /// <summary>
    /// Both the plus and minus slider buttons receive this step together with the profile's budget
    /// maximum.
    /// </summary>
    private const int BudgetSliderMinStep = 20000;

    #region Header Panel

    [Header("Total Research")]
    [SerializeField] private UILabel _totalResearchLabel;
    [SerializeField] private UILabel _exchangeRateLabel;
    [SerializeField] private UILabel _dailyBudgetLabel;
    [SerializeField] private UILabel _dailyConversionLabel;
    [SerializeField] private BetterUISlider _budgetSlider;
    [SerializeField] private UISliderButton _minusBudgetButton;
    [SerializeField] private UISliderButton _plusBudgetButton;
    [SerializeField] private UIButton _confirmBudgetButton;
    [SerializeField] private UIElementToggler _confirmBudgetButtonToggler;

    #endregion Header Panel

    #region Laboratory Panel

    [Header("Laboratory")]
    [SerializeField] private UIButton _accessLaboratoryButton;

    #endregion Laboratory Panel

    #region Last Research Panel

    [Header("LastResearch")]
    [SerializeField] private GameObject _lastResearchDetailPanel;
    [SerializeField] private GameObject _noLastResearchPanel;
    [SerializeField] private UILabel _lastResearchTitleLabel;
    [SerializeField] private UILabel _lastResearchSubtitleLabel;
    [SerializeField] private UILabel _lastResearchDescriptionLabel;
    [SerializeField] private UITexture _lastResearchTexture;

    [Header("Last Research Background")]
    [SerializeField] private UISprite _lastResearchBackground;
    [SerializeField] private UISpriteStyleData _cheapResearchStyle;
    [SerializeField] private UISpriteStyleData _expensiveResearchStyle;
    [SerializeField] private UISpriteStyleData _genericResearchStyle;

    [SerializeField] private UITable _bonusTable;
    [SerializeField] private ResearchCenterCaractBonusElement[] _bonusElements;

    #endregion Last Research Panel

    #region Last Research Details Panel
    [Header("Last Research Details")]
    [SerializeField] private UILabel _lastResearchUpgradeLabel;
    [SerializeField] private UIButton _deliveryButton;
    [SerializeField] private UILabel _delivreryLabel;
    [SerializeField] private UIClock _lastResearchClock;
    [SerializeField] private ConfirmationPopup _confirmAMCPopup;

    #endregion Last Research Details Panel

    #region Hidden fields
    // Params
    private ServicesFullTreeResult _servicesFullTree;
    /// <summary>
    /// Effect list from which the bonuses shown for the current research step are picked.
    /// </summary>
    private ResearchEffect[] _researchEffects;
    private ResearchProfile _researchProfileData;
    private Dictionary<string, ResearchTree> _researchTreeDictionary;

    // Current research
    private bool _currentResearchEnded;

    // Budget
    private long _currentBudget;
    /// <summary>
    /// Budget sent in the pending request. It is copied into _currentBudget only when the server
    /// reports success, and _currentBudget is the value the slider is compared with to enable the
    /// confirm button.
    /// </summary>
    private long _requestBudget;

    // Extract item / step from research profile
    private Item _lastResearchItem;
    /// <summary>
    /// Both are refreshed by InitLastResearchData and stay null when no step in any tree matches
    /// the incoming event's object id.
    /// </summary>
    private Step _lastResearchStep;

    /// <summary>
    /// This and EndResearchDate read the incoming event, so they are only used when the profile is
    /// under research.
    /// </summary>
    DateTime StartResearchDate
    {
        get { return AMTools.GetDateTime(_researchProfileData.incomingEvent.createdAt.date); }
    }

    DateTime EndResearchDate
    {
        get { return AMTools.GetDateTime(_researchProfileData.incomingEvent.finishAt.date); }
    }

    bool IsCurrentResearchService
    {
        get { return _lastResearchStep.researchType.Equals("service"); }
    }
    #endregion Hidden fields

    #region AM methods

    /// <summary>
    /// Base Display runs first, then each parameter is read by key and cast to the exact type
    /// expected under that key.
    /// </summary>
    public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
    {
        AMPopupCat displayAMPopup = base.Display(parent, catParams, withLoading);

        _servicesFullTree = (ServicesFullTreeResult)catParams["servicesFullTree"];
        _researchProfileData = (ResearchProfile)catParams["researchProfile"];
        _researchTreeDictionary = (Dictionary<string, ResearchTree>)catParams["researchTreeDictionary"];
        _researchEffects = (ResearchEffect[])catParams["researchEffects"];

        _currentBudget = _researchProfileData.budget;
        DateTime requestDate = (DateTime)catParams["requestIRLDate"];

        // Starts true when nothing is under research, so DoInstantDelivery goes straight to
        // FinishCurrentResearch, which then does nothing.
        _currentResearchEnded = !_researchProfileData.isUnderResearch;

        // The clock is initialised only for running research, receiving the request date from the
        // parameters along with the event's start and end dates.
        if(_researchProfileData.isUnderResearch){
            _lastResearchClock.Init(requestDate, StartResearchDate, EndResearchDate);
        }

        UpdatePanel();

        return displayAMPopup;
    }


    private void UpdatePanel()
    {
        UpdateTotalResearchPanel();
        UpdateLaboratoryPanel();
        UpdateLastResearchPanel();
    }

    #endregion AM methods



    #region Total Research

    /// <summary>
    /// The slider and confirm button are set up before the labels, and the budget label starts from
    /// the profile budget so it matches the slider's starting position.
    /// </summary>
    private void UpdateTotalResearchPanel()
    {
        InitBudgetSlider();
        InitConfirmBudgetButton();

        _totalResearchLabel.text = AMTools.AddCurrencyAndFormat(_researchProfileData.researchDollars, RDollar);
        _exchangeRateLabel.text = AMTools.AddCurrencyAndFormat(1, Dollar) + " = " + _researchProfileData.rate + RDollar;
        UpdateDailyBudgetLabel(_researchProfileData.budget);
    }

    #endregion Total Research

    #region Laboratory

    private void UpdateLaboratoryPanel() { }
    #endregion Laboratory

    #region Last Research
    /// <summary>
    /// Exactly one of the two panels is shown, based on isUnderResearch; the detail fields are only
    /// filled in the running case.
    /// </summary>
    private void UpdateLastResearchPanel()
    {
        if(_researchProfileData.isUnderResearch)
        {
            _lastResearchDetailPanel.SetActive(true);
            _noLastResearchPanel.SetActive(false);

            UpdateCurrentResearchPanel();
        }
        else
        {
            _lastResearchDetailPanel.SetActive(false);
            _noLastResearchPanel.SetActive(true);
        }
    }

    private void UpdateCurrentResearchPanel()
    {
        InitLastResearchData();

        _lastResearchTitleLabel.text = _lastResearchItem.title;
        _lastResearchSubtitleLabel.text = _lastResearchItem.subtitle;
        _lastResearchDescriptionLabel.text = _researchProfileData.description;

        // displayOrder is zero-based: with displayOrder 2 in an item with 5 steps, the label reads
        // "3/5 - " followed by the step name.
        int researchStepLevel = _lastResearchStep.displayOrder + 1;
        int researchStepMaxLevel = _lastResearchItem.steps.Length;

        _lastResearchUpgradeLabel.text = String.Format("{0}/{1} - {2}", researchStepLevel, researchStepMaxLevel, _lastResearchStep.name);
        WebTextureHelper.Instantiate(_researchProfileData.picturePath, _lastResearchTexture)
            .Load(1, true);

        UpdateDeliveryButton();
        UpdateCurrentResearchBackground();
        UpdateCurrentResearchBonusDisplay();
    }

    /// <summary>
    /// The category comes from the tree slug, the item and its position within its level. Cheap and
    /// Expensive get their own styles and any other category gets the generic one; only the top and
    /// bottom gradient colours are copied onto the background sprite.
    /// </summary>
    private void UpdateCurrentResearchBackground()
    {
        string slug = ResearchCenterPopup.GetTreeSlugFromResearchItem(_lastResearchItem);
        int index = GetIndexOfResearchItem(_researchTreeDictionary, _lastResearchItem);

        ResearchCenterPopup.ResearchCategory rCategory = ResearchCenterPopup.GetResearchCategory(slug, _lastResearchItem, index);
        UISpriteStyleData styleData;

        if (rCategory == ResearchCenterPopup.ResearchCategory.Cheap)
        {
            styleData = _cheapResearchStyle;
        }
        else if (rCategory == ResearchCenterPopup.ResearchCategory.Expensive)
        {
            styleData = _expensiveResearchStyle;
        }
        else
        {
            styleData = _genericResearchStyle;
        }

        _lastResearchBackground.gradientTop = styleData.gradTop;
        _lastResearchBackground.gradientBottom = styleData.gradBottom;
    }

    private void UpdateCurrentResearchBonusDisplay()
    {
        // The bonus elements are filled from the step's effects picked out of _researchEffects,
        // with the service tree passed along; the table is repositioned a frame later.
        ResearchCenterCaractBonusElement.InitList(_bonusElements, _lastResearchStep, ResearchCenterConstants.Utils.GetResearchStepEffects(_lastResearchStep, _researchEffects), _servicesFullTree);
        StartCoroutine(RepositionBonusTable());
    }

    // Delay the reposition of the table to wait for the labels to be reposition
    private IEnumerator RepositionBonusTable(){
        yield return null;
        _bonusTable.Reposition();
    }

    private void InitLastResearchData()
    {
        // Cleared first so a failed lookup leaves null rather than the previous research's item
        // and step. The pair returned by GetDataFromStepId holds the step as key and the item as
        // value.
        _lastResearchItem = null;
        _lastResearchStep = null;

        int objectId = _researchProfileData.incomingEvent.objectid;
        var extractedData = GetDataFromStepId(_researchTreeDictionary, objectId);

        _lastResearchItem = extractedData.Value;
        _lastResearchStep = extractedData.Key;
    }
    #endregion Last Research

    #region Last Research Details
    /// <summary>
    /// The text depends on _currentResearchEnded: a confirm text once the research has ended,
    /// otherwise the instant delivery text with #VALUE replaced by the event amount.
    /// </summary>
    private void UpdateDeliveryButton()
    {
        int em = _researchProfileData.incomingEvent.amount;

        if(_currentResearchEnded)
        {
            _delivreryLabel.text = LocalizationManager.GetTranslation("Popup/ResearchCenterPopup/Home/ConfirmLastResearch");
        }
        else
        {
            _delivreryLabel.text = LocalizationManager.GetTranslation("Popup/ResearchCenterPopup/Home/InstantDeliveryButton").Replace("#VALUE", em.ToString());
        }

    }

    /// <summary>
    /// There are three cases. Ended research finishes directly. Otherwise, when the event amount is
    /// at most the AM coin balance, a confirmation popup with #AMOUNT filled in opens and finishes
    /// on approval. Otherwise the missing-resources overlay receives the shortfall: an amount of 30
    /// with 12 coins passes 18. The amount is widened to long before the subtraction.
    /// </summary>
    public void DoInstantDelivery()
    {
        if (_currentResearchEnded)
        {
            FinishCurrentResearch();
        }
        else if (_researchProfileData.incomingEvent.amount <= ResourcesUpdater.amCoins)
        {
            OpenConfirmationPopup(LocalizationManager.GetTermTranslation("Popup/ResearchCenterPopup/Home/ConfirmationPayAMCResearchTitle"), LocalizationManager.GetTermTranslation("Popup/ResearchCenterPopup/Home/ConfirmationPayAMCResearch").Replace("#AMOUNT", _researchProfileData.incomingEvent.amount.ToString()), FinishCurrentResearch);
        }
        else
        {
            MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, (long)_researchProfileData.incomingEvent.amount - ResourcesUpdater.amCoins);
        }
    }

    /// <summary>
    /// Both buttons' onClick lists are cleared before the new actions are set, so actions from
    /// earlier openings are not kept; the second button only closes the popup.
    /// </summary>
    private void OpenConfirmationPopup(string title, string content, EventDelegate.Callback action)
    {
        _confirmAMCPopup.Open(title);
        _confirmAMCPopup.ContentUILabel.text = content;

        _confirmAMCPopup.Action1Button.onClick.Clear();        
        _confirmAMCPopup.SetAction1(action);

        _confirmAMCPopup.Action2Button.onClick.Clear();        
        _confirmAMCPopup.SetAction2(_confirmAMCPopup.Close);
    }

    /// <summary>
    /// Acts only while the profile is under research: all popups are closed and the waiting list
    /// validates the task with the incoming event id.
    /// </summary>
    private void FinishCurrentResearch()
    {
        if (_researchProfileData.isUnderResearch)
        {
            AMPopupManager.CloseAllPopup();
            HomePage.SideOverlay.WaitingList.ValidateTaskSingle(_researchProfileData.incomingEvent.id); 
        }
    }

    /// <summary>
    /// After this runs, the delivery button shows the confirm text and DoInstantDelivery finishes
    /// without asking for payment.
    /// </summary>
    public void OnClockFinished()
    {
        _currentResearchEnded = true;
        UpdateDeliveryButton();
    }

    #endregion Last Research Details

    #region Budget
    /// <summary>
    /// Clearing onClick first keeps a single ConfirmDailyBudget handler. The button starts disabled
    /// because the slider starts at the confirmed budget.
    /// </summary>
    private void InitConfirmBudgetButton()
    {
        _confirmBudgetButton.onClick.Clear();
        EventDelegate.Add(_confirmBudgetButton.onClick, ConfirmDailyBudget);
        EnableConfirmBudgetButton(false);
    }
    private void InitBudgetSlider()
    {
        _budgetSlider.numberOfSteps = 0;

        _minusBudgetButton.SetMinStepNotPercentage(BudgetSliderMinStep, _researchProfileData.budgetMax);
        _plusBudgetButton.SetMinStepNotPercentage(BudgetSliderMinStep, _researchProfileData.budgetMax);

        // The slider position is the profile budget as a fraction of budgetMax: 50000 of 200000
        // sets it to 0.25. The float cast keeps the division from truncating to 0.
        _budgetSlider.Set((float)_researchProfileData.budget / _researchProfileData.budgetMax);

        EventDelegate.Add(_budgetSlider.onChange, HandleOnBudgetSliderChange);
    }

    /// <summary>
    /// Each change relabels the budget and conversion, and enables confirm only when the slider
    /// value differs from _currentBudget.
    /// </summary>
    private void HandleOnBudgetSliderChange()
    {
        int currentBudget = GetBudgetFromSlider();
        UpdateDailyBudgetLabel(currentBudget);

        bool canChangeBudget = _currentBudget != currentBudget;
        EnableConfirmBudgetButton(canChangeBudget);
    }


    /// <summary>
    /// The conversion label shows the budget times the profile rate, in research dollars: 50000 at
    /// rate 3 shows 150000.
    /// </summary>
    private void UpdateDailyBudgetLabel(long budget)
    {
        _dailyBudgetLabel.text = AMTools.AddCurrencyAndFormat(budget, Dollar);
        _dailyConversionLabel.text = AMTools.AddCurrencyAndFormat(budget * _researchProfileData.rate, RDollar);
    }

    /// <summary>
    /// The slider fraction is multiplied by budgetMax, made non-negative and truncated to int:
    /// 0.2537 of 200000 gives 50740.
    /// </summary>
    private int GetBudgetFromSlider()
    {
        return (int)Math.Abs(_budgetSlider.PercentageValue * _researchProfileData.budgetMax);
    }

    private void EnableConfirmBudgetButton(bool enable)
    {
        _confirmBudgetButtonToggler.Enable(enable);
    }

    private void ConfirmDailyBudget()
    {
        InitRequestSendResearchBudget(GetBudgetFromSlider());
    }

    /// <summary>
    /// The handler is subscribed before sending, _requestBudget keeps the value for the success
    /// handler, and the retry action resends the same budget.
    /// </summary>
    private void InitRequestSendResearchBudget(int budget)
    {
        AM.API.Research.OnSendRBSuccesful += HandlerOnSendResearchBudgetSuccessful;

        _requestBudget = budget;
        SetRetryAction(()=> { SendResearchBudgetRequest(budget); });
        SendResearchBudgetRequest(budget);
    }

    private void SendResearchBudgetRequest(int budget)
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Research.SendRB(budget);
    }

    /// <summary>
    /// The loader ends and the handler unsubscribes on both outcomes. On success the confirmed
    /// budget becomes the requested one and the confirm button is re-evaluated against the current
    /// slider, which may have moved during the request; ended agenda objectives are then requested.
    /// </summary>
    private void HandlerOnSendResearchBudgetSuccessful(bool success)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        AM.API.Research.OnSendRBSuccesful -= HandlerOnSendResearchBudgetSuccessful;

        if (success)
        {
            MainRouter.InGameNotifHandler.NotifySuccess(InGameNotifHandler.Type.BUDGET);
            _currentBudget = _requestBudget;
            EnableConfirmBudgetButton(_currentBudget != GetBudgetFromSlider());
            AM.API.Agenda.RequestAgendaEndedObjectives();
        }
        else
        {
            MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.BUDGET);
        }
    }
    #endregion Budget

    #region Helper methods
    /// <summary>
    /// Get the index of the research item within its level
    /// </summary>
    static private int GetIndexOfResearchItem(Dictionary<string, ResearchTree> researchTreeDictionary, Item researchItem)
    {
        // Searches every tree and level in dictionary order. The index restarts at 0 for each
        // level, so the result is the item's position within its level for the first id match, or
        // -1 if no item matches.
        foreach(var pairResearchTree in researchTreeDictionary)
        {
            foreach(var lvl in pairResearchTree.Value.lvls)
            {
                int index = 0;
                foreach(var item in lvl.items)
                {
                    if(item.id == researchItem.id)
                    {
                        return index;
                    }

                    index++;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Get the Step and Item from it's step's id
    /// </summary>
    static private KeyValuePair<Step, Item> GetDataFromStepId(Dictionary<string, ResearchTree> researchTreeDictionary, int stepId)
    {
        // Returns the first step whose stepId matches, paired with the item that owns it; with no
        // match the default pair has a null key and value.
        foreach (var pairResearchTree in researchTreeDictionary)
        {
            foreach (var lvl in pairResearchTree.Value.lvls)
            {
                foreach (var item in lvl.items)
                {
                    foreach (var step in item.steps)
                    {
                        if (step.stepId == stepId)
                        {
                            return new KeyValuePair<Step, Item>(step, item);
                        }
                    }
                }
            }
        }

        return new KeyValuePair<Step, Item>();
    }

    /// <summary>
    /// Unsubscribes the budget handler so a response arriving after the popup closes is not handled
    /// here.
    /// </summary>
    public override void RemoveListeners()
    {
        AM.API.Research.OnSendRBSuccesful -= HandlerOnSendResearchBudgetSuccessful;
    }

    #endregion Helper methods

    #region GotoMethods

    private void GoToLaboratory()
    {
        ResearchCenterPopup.Instance.GoToLabCat();
    }

    private void OpenConfirmChangeDailyRBPopup() { }
    #endregion
}
