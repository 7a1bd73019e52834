/*
 * Drives a popup that either sends workers from one course of a staff level to a course of the
 * next level, or retires them, depending on the retireMode flag. InitWithParams reads the course
 * tree, level, previous course, staff and config from the hashtable. It then fills the right
 * panel, course list and bonus gauges, and waits one frame before making course 0 the target. Each
 * slider change goes through OnDistributionSliderChanged, which moves the target course, sets the
 * bottom-panel warning, and recomputes cost, daily salary change, button state and bonus deltas.
 * The train button opens a confirmation popup whose button starts a server request; the result
 * handler unsubscribes itself, then shows a server error or closes popups and reports the outcome.
 * Update hides the one-training warning after a fixed time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.IATA;
using UnityEngine;

public class StaffTrainingRetirementDistributonPopup : AMPopupStandard
{
    #region subClasses

    /// <summary>
    /// One row of the bonus panel, tied to one entry of the domain's carac array by position.
    /// </summary>
    [Serializable]
    private class BonusElement
    {
        #region fields

        public StaffIATACaracElement CaracInfo;
        public UILabel StartValueLabel;
        public UILabel CurrentValueLabel;

        #endregion

        #region properties

        public int Index { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// The start label shows the carac value truncated toward zero, with "+" only when the
        /// value is positive: 3.8 gives "+3", -2.5 gives "-2", 0 gives "0".
        /// </summary>
        public void Init(IATACarac carac, int index)
        {
            this.CaracInfo.Init(carac);
            this.StartValueLabel.text = String.Concat((carac.value > 0f) ? "+" : "", (int)carac.value);
            this.Index = index;
        }
        /// <summary>
        /// Receives the full current value (base plus delta) for this carac, not the delta alone.
        /// </summary>
        public void UpdateBonusValue(float value)
        {
            this.CaracInfo.UpdateGauge(value);
        }

        #endregion
    }

    #endregion
    #region fields

    private const string Dollars                                     = ":dollars:";

    /// <summary>
    /// Seconds the OneTraining warning stays up before Update resets the bottom panel.
    /// </summary>
    private const float  WarningDisplayTimeSec                       = 3f;

    private const string RetireTranslationKey                        = "BaseTranslation/Retire";
    private const string RetireWithPointsTranslationKey              = "Popup/StaffTrainingRetirementDistributionPopup/Retire";
    private const string CostTranslationKey                          = "Popup/StaffTrainingRetirementDistributionPopup/Cost";
    private const string AtRetirementTranslationKey                  = "Popup/StaffTrainingRetirementDistributionPopup/AtRetirement";
    private const string EmployeeEvolutionTranslationKey             = "Popup/StaffTrainingRetirementDistributionPopup/EmployeeEvolution";
    private const string TrainTranslationKey                         = "Popup/StaffTrainingRetirementDistributionPopup/Train";
    private const string DailyCostTranslationKey                     = "BaseTranslation/CostPerDay";
    private const string RewardRetirementDescriptionTranslationKey   = "Popup/RetirementReward/Description";
    private const string RewardTrainingTitleTranslationKey           = "Popup/TrainingReward/Title";
    private const string TooManyManagersTranslationKey               = "Popup/StaffTrainingRetirementDistributionPopup/TooManyManagers";
    private const string OnlyOneTrainingTranslationKey               = "Popup/StaffTrainingRetirementDistributionPopup/OnlyOneTraining";
    private const string TrainingTooManyManagersTranslationKey       = "Popup/StaffTrainingRetirementDistributionPopup/TrainingTooManyManagers";
    private const string HelpRetirementTranslationKey                = "Popup/StaffTrainingRetirementDistributionPopup/Help2";
    private const string HelpTrainingTranslationKey                  = "Popup/StaffTrainingRetirementDistributionPopup/Help1";

    [Header("Confirmation Popups")]
    [SerializeField]
    private StaffRetirementConfirmationPopup _retirementConfirmationPopup;
    [SerializeField]
    private StaffTrainingConfirmationPopup   _trainingConfirmationPopup;

    [Header("Left Panel")]
    [SerializeField]
    private List<StaffTrainingRetirementDistributionListElement> _listElements;
    [SerializeField]
    private UIGrid                                               _grid;

    [Header("Right Panel Top")]
    [SerializeField]
    private UILabel   _rightPanelTitle;
    [SerializeField]
    private UILabel   _rightPanelSubtitle;
    [SerializeField]
    private UITexture _currentCourseTexture;
    [SerializeField]
    private UITexture _nextCourseTexture;

    [Header("Impact Bonus")]
    [SerializeField]
    private List<BonusElement> _bonusElements;

    [Header("Right Panel Bottom")]
    [SerializeField]
    private UILabel _costLabel;
    [SerializeField]
    private UILabel _costAmountLabel;
    [SerializeField]
    private UILabel _dailyCostLabel;

    [Header("Train button")]
    [SerializeField]
    private UILabel            _trainButtonLabel;
    [SerializeField]
    private UIElementToggler   _trainButtonToggler;

    [Header("Bottom Panel")]
    [SerializeField]
    private GameObject         _bottomPanel;
    [SerializeField]
    private UILabel            _warningLabel;

    private IATAStaff          _iataStaff;
    private IATAStaffCoursesTree _coursesTree;
    private IATAConfig _iataConfig;
    private IATACourses        _previousCourse;
    /// <summary>
    /// Index into both _listElements and the next level's courses; WorkersSelected and TargetCourse
    /// both read through it.
    /// </summary>
    private int                _targetCourseIndex;
    private bool               _retireMode;
    private int                _level;

    /// <summary>
    /// Carac values from the tree at popup open; these stay fixed while _deltaBonusValues follow
    /// the sliders.
    /// </summary>
    private float[]            _baseBonusValues;
    private float[]            _deltaBonusValues;
    /// <summary>
    /// Set by UpdateDailyCostLabel; the retirement confirmation receives its negation as the
    /// saving.
    /// </summary>
    private long               _salaryDifference;
    /// <summary>
    /// Only written in training mode, by UpdateCostLabel, and passed to the training confirmation
    /// popup.
    /// </summary>
    private float              _cost;

    private BottomPanelState   _bottomPanelState;
    /// <summary>
    /// Counts up only while the state is OneTraining, and ChangeBottomPanelState sets it back to
    /// zero.
    /// </summary>
    private float              _warningTextTimer;


    #endregion

    #region properties

    /// <summary>
    /// The state the bottom panel falls back to: a standing manager-excess warning only in training
    /// mode at level 1 when the tree reports a positive managersExcess, otherwise hidden.
    /// </summary>
    private BottomPanelState InitBottomPanelState
    {
        get
        {
            if (_retireMode || _level != 1 || _coursesTree.managersExcess <= 0)
            {
                return BottomPanelState.NotVisible;
            }

            return BottomPanelState.TooManyManagers;
        }
    }

    /// <summary>
    /// Count of caracs in the domain; _bonusElements and every course's caracArray are indexed up
    /// to this count.
    /// </summary>
    private int NBonus
    {
        get { return _coursesTree.totalCaracArrayForThisDomain.Length; }
    }

    /// <summary>
    /// Null in retire mode, because NextIATALevel is null there.
    /// </summary>
    private IATACourses TargetCourse
    {
        get { return this.NextIATALevel?.courses[_targetCourseIndex]; }
    }

    private IATALevel   NextIATALevel
    {
        get
        {
            if (_retireMode)
                return null;
            return this._coursesTree.levels[this.NextLevel];
        }
    }

    /// <summary>
    /// Worker count on the target course's list element; in retire mode the target stays at index
    /// 0, the only active element.
    /// </summary>
    private long WorkersSelected
    {
        get { return _listElements[_targetCourseIndex].CurrentWorkerNumber; }
    }

    private int NextLevel
    {
        get { return _level + 1; }
    }

    /// <summary>
    /// Builds a new array of base plus delta on each read.
    /// </summary>
    private float[] CurrentBonusValues
    {
        get
        {
            float[] currentBonusValues = new float[NBonus];

            for (int index = 0; index < NBonus; index++)
            {
                currentBonusValues[index] = _baseBonusValues[index] + _deltaBonusValues[index];
            }

            return currentBonusValues;
        }
    }

    /// <summary>
    /// Each value is truncated before subtracting, so the result can differ from the real delta:
    /// base 2.7 and current 3.2 give 3 - 2 = 1, not 0.5.
    /// </summary>
    private int[]   DeltaBonusInt
    {
        get
        {
            int[] worldBonusDiff = new int[this.NBonus];

            for (int index = 0; index < this.NBonus; index++)
            {
                worldBonusDiff[index] = (int)this.CurrentBonusValues[index] - (int)this._baseBonusValues[index];
            }

            return worldBonusDiff;
        }
    }
    #endregion

    #region methods

    /// <summary>
    /// Each hashtable key listed here must be present with the matching type, since the casts fail
    /// otherwise. Bonus arrays are built first so the later updates can read them, and the header
    /// title key is set before base.InitWithParams runs.
    /// </summary>
    public override void InitWithParams(Hashtable hash)
    {
        _retireMode        = (bool)hash["retireMode"];
        _level             = (int)hash["level"];
        _coursesTree        = (IATAStaffCoursesTree)hash["coursesTree"];
        _previousCourse    = (IATACourses)hash["course"];
        _iataStaff         = (IATAStaff)hash["iataStaff"];
        _iataConfig        = (IATAConfig)hash["iataConfig"];

        this.InitBonusValues();

        HeaderMenuInfo.HeaderTitleTranslationKey = this.GetPopupTitle();

        base.InitWithParams(hash);

        this.InitRightPanel();
        this.InitCourseListPanel();
        // Target selection is deferred to the coroutine rather than done here.
        StartCoroutine(this.InitTargetCourse());

        List<string> helpTranslationKeys = new List<string>();
        if (_retireMode)
        {
            helpTranslationKeys.Add(HelpRetirementTranslationKey);
        }
        else
        {
            helpTranslationKeys.Add(HelpTrainingTranslationKey);
        }
        HeaderMenuInfo.SetHelpTranslationKeys(helpTranslationKeys);
    }

    /// <summary>
    /// Labels and the current-course picture are set from the mode; the next-course picture is set
    /// later, once a target course exists.
    /// </summary>
    private void InitRightPanel()
    {
        _rightPanelTitle.text    = this._coursesTree.label;
        _rightPanelSubtitle.text = _retireMode ? I2.Loc.LocalizationManager.GetTermTranslation(RetireWithPointsTranslationKey) : I2.Loc.LocalizationManager.GetTermTranslation(EmployeeEvolutionTranslationKey);
        _costLabel.text          = _retireMode ? I2.Loc.LocalizationManager.GetTermTranslation(AtRetirementTranslationKey) : I2.Loc.LocalizationManager.GetTermTranslation(CostTranslationKey);

        Helper.WebTextureHelper.Instantiate(this._previousCourse.picture, _currentCourseTexture).Load();

        this.InitTrainButton();
        this.InitBonusPanel();
    }

    private void InitBonusPanel()
    {
        for (int i = 0; i < NBonus; i++)
        {
            _bonusElements[i].Init(this._coursesTree.totalCaracArrayForThisDomain[i], index: i);
        }
    }

    private void InitTrainButton()
    {
        _trainButtonLabel.text = _retireMode ? I2.Loc.LocalizationManager.GetTermTranslation(RetireTranslationKey) : I2.Loc.LocalizationManager.GetTermTranslation(TrainTranslationKey);
    }

    /// <summary>
    /// Retire mode shows only the first element, bound to the previous course. Training mode binds
    /// each element to the next level's course at the same index, so that level needs at least as
    /// many courses as there are elements. In both modes each element gets the previous course's
    /// worker count.
    /// </summary>
    private void InitCourseListPanel()
    {
        if (_retireMode)
        {
            this._listElements[0].gameObject.SetActive(true);
            this._listElements[0].Init(this._previousCourse, this._previousCourse.workers);

            for (int index = 1; index < this._listElements.Count; index++)
            {
                _listElements[index].gameObject.SetActive(false);
            }
        }
        else
        {
            for (int index = 0; index < this._listElements.Count; index++)
            {
                this._listElements[index].gameObject.SetActive(true);
                this._listElements[index].Init(this.NextIATALevel.courses[index], this._previousCourse.workers);
            }
        }

        // Repositions the grid after elements are shown or hidden.
        this._grid.Reposition();
    }

    /// <summary>
    /// Starts with the current level's name. Retire mode appends the retire label. Training appends
    /// the next level's name only below level 2, so level 0 reads as level 0 &gt; level 1, while
    /// level 2 shows its own name alone.
    /// </summary>
    private string GetPopupTitle()
    {
        string translatedTitle = I2.Loc.LocalizationManager.GetTermTranslation(IATAConstants.GetEmployeeLevelTranslationKey(this._level));
        if (_retireMode)
        {
            translatedTitle += " > " + I2.Loc.LocalizationManager.GetTermTranslation(RetireTranslationKey);
        }
        else
        {
            if (_level < 2)
            {
                translatedTitle += " > " + I2.Loc.LocalizationManager.GetTermTranslation(IATAConstants.GetEmployeeLevelTranslationKey(_level + 1));
            }
        }

        return translatedTitle;
    }

    private IEnumerator InitTargetCourse()
    {
        yield return null; // Wait one frame so all staff infos list elements have had the time to Awake and Init properly
        this.ChangeTargetCourse(0);

        this.ResetBottomPanel();
        this.UpdateNextCourseTexture();
    }

    /// <summary>
    /// Fills the base values from the domain's carac values and sets every delta to zero.
    /// </summary>
    private void InitBonusValues()
    {
        this._baseBonusValues  = new float[this.NBonus];
        this._deltaBonusValues = new float[this.NBonus];

        for (int index = 0; index < this.NBonus; index++)
        {
            this._baseBonusValues[index]  = this._coursesTree.totalCaracArrayForThisDomain[index].value;
            this._deltaBonusValues[index] = 0f;
        }
    }

    private void ResetBottomPanel()
    {
        ChangeBottomPanelState(InitBottomPanelState);
    }

    public void OnTrainButtonClicked()
    {
        if (_retireMode)
        {
            this.OpenFiringConfirmationPopup();
        }
        else
        {
            this.OpenTrainingConfirmationPopup();
        }
    }

    /// <summary>
    /// In training mode, moving a slider on a course other than the current target first checks the
    /// old target's worker count, because WorkersSelected still points at it. If that count is
    /// above zero, the OneTraining warning is shown before the target switches. After the switch, a
    /// positive manager excess with selected workers shows the excess warning; otherwise an
    /// existing excess warning is cleared, while the OneTraining warning is left for Update to time
    /// out.
    /// </summary>
    public void OnDistributionSliderChanged(int courseIndex)
    {
        if (!_retireMode)
        {
            if (courseIndex != this._targetCourseIndex)
            {
                if (this.WorkersSelected > 0)
                {
                    ChangeBottomPanelState(BottomPanelState.OneTraining);
                }

                this.ChangeTargetCourse(courseIndex);
            }


            if (this.GetExcessManagerDueToTraining() > 0 && this.WorkersSelected > 0)
            {
                this.ChangeBottomPanelState(BottomPanelState.AboutToTrainTooManyManagers);
            }
            else
            {
                if (this.WorkersSelected == 0 || this.GetExcessManagerDueToTraining() == 0)
                {
                    if (this._bottomPanelState == BottomPanelState.AboutToTrainTooManyManagers)
                    {
                        this.ResetBottomPanel();
                    }
                }
            }
        }

        // Cost and daily-cost updates store _cost and _salaryDifference for the confirmation
        // popups. Deltas must be refreshed before the bonus panel reads CurrentBonusValues.
        this.UpdateCostLabel();
        this.UpdateDailyCostLabel();
        this.UpdateTrainButton();
        this.UpdateDiffBonusValues();
        this.UpdateBonusPanel();
    }

    /// <summary>
    /// Other sliders are reset without raising their change event, so this handler is not
    /// re-entered, and only the target course keeps a non-zero count.
    /// </summary>
    private void ChangeTargetCourse(int courseIndex)
    {
        this._targetCourseIndex = courseIndex;
        this.UpdateNextCourseTexture();

        for (int index = 0; index < this._listElements.Count; index++)
        {
            if (index != courseIndex)
            {
                this._listElements[index].ResetSlider(callChangeEvent:false);
            }
        }
    }

    private void UpdateNextCourseTexture()
    {
        // Retire mode takes the picture from config, so the null TargetCourse is never read in
        // that mode.
        Helper.WebTextureHelper.Instantiate(_retireMode ? this._iataConfig.retirePicture : TargetCourse.picture, this._nextCourseTexture).Load();
    }

    /// <summary>
    /// Retire mode shows a plain worker count; training shows workers times the course's training
    /// cost as currency.
    /// </summary>
    private void UpdateCostLabel()
    {
        if (_retireMode)
        {
            _costAmountLabel.text = AMTools.FormatNumberWithSeparator(WorkersSelected);
        }
        else
        {
            _cost = WorkersSelected * TargetCourse.trainingCost;
            _costAmountLabel.text = AMTools.AddCurrencyAndFormat(_cost, Dollars);
        }
    }

    /// <summary>
    /// Retire mode counts only workers beyond the idle count as needing agency salary; for example,
    /// 50 selected with 20 idle gives 30 agency salaries minus 50 previous-course salaries.
    /// Training gives (target salary - previous salary) * workers, so (120 - 100) * 10 = 200. A "+"
    /// is added only for a positive difference.
    /// </summary>
    private void UpdateDailyCostLabel()
    {
        if (_retireMode)
        {
            long freeSalariedAgencyWorkers =  Math.Max(WorkersSelected - _iataStaff.iataTotalIdleWorkers, 0);
            
            this._salaryDifference = (long)(freeSalariedAgencyWorkers * _iataStaff.salaryAgencyWorkers) - (long)(WorkersSelected * _previousCourse.salary);
        }
        else
        {
            this._salaryDifference = (long)((TargetCourse.salary - this._previousCourse.salary) * WorkersSelected);
        }
        _dailyCostLabel.text = (this._salaryDifference > 0 ? "+" : "") + I2.Loc.LocalizationManager.GetTermTranslation(DailyCostTranslationKey).Replace("#VALUE", AMTools.FormatNumberWithSeparator(this._salaryDifference));
    }

    private void UpdateTrainButton()
    {
        this._trainButtonToggler.Enable(this.WorkersSelected > 0);
    }

    private void UpdateBonusPanel()
    {
        for (int i = 0; i < this.NBonus; i++)
        {
            this._bonusElements[i].UpdateBonusValue(this.CurrentBonusValues[i]);

            this.UpdateBonusLabelColor(i);
        }
    }

    /// <summary>
    /// A zero truncated delta uses the base colour. Otherwise the positive colour means the delta's
    /// sign matches the carac's multiplicator sign, so a delta of -2 on a carac with a negative
    /// multiplicator counts as positive.
    /// </summary>
    private void UpdateBonusLabelColor(int index)
    {
        float caracMultiplicator = IATAConstants.GetCaracBonusMultiplicator(this._coursesTree.totalCaracArrayForThisDomain[index]);
        Color color;

        if (this.DeltaBonusInt[index] == 0)
        {
            color = AMColors.BaseDarkColor;
        }
        else
        {
            if (Math.Sign(this.DeltaBonusInt[index]) == Math.Sign(caracMultiplicator))
            {
                color = AMColors.PositiveNumberColor;
            }
            else
            {
                color = AMColors.NegativeNumberColor;
            }
        }

        this._bonusElements[index].CurrentValueLabel.color = color;
    }

    private void UpdateDiffBonusValues()
    {
        for (int caracIndex = 0; caracIndex < this.NBonus; caracIndex++)
        {
            this._deltaBonusValues[caracIndex] = GetTrainingDiffBonus(caracIndex);
        }
    }

    /// <summary>
    /// The manager-training warning recomputes its excess each time it is shown, while
    /// TooManyManagers uses the tree's stored managersExcess.
    /// </summary>
    private void UpdateBottomPanel()
    {
        switch (this._bottomPanelState)
        {
            case BottomPanelState.NotVisible:
            {
                this._bottomPanel.SetActive(false);
                return;
            }
            case BottomPanelState.AboutToTrainTooManyManagers:
            {
                this._warningLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(TrainingTooManyManagersTranslationKey).Replace("#VALUE", AMTools.FormatNumberWithSeparator(this.GetExcessManagerDueToTraining()));
                this._bottomPanel.SetActive(true);
                return;
            }
            case BottomPanelState.OneTraining:
            {
                this._warningLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(OnlyOneTrainingTranslationKey);
                this._bottomPanel.SetActive(true);
                return;
            }
            case BottomPanelState.TooManyManagers:
            {   
                this._bottomPanel.SetActive(true);
                this._warningLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(TooManyManagersTranslationKey).Replace("#VALUE", AMTools.FormatNumberWithSeparator(_coursesTree.managersExcess));
                break;
            }
        }
    }

    /// <summary>
    /// Resetting the timer here gives each new OneTraining warning its full display time.
    /// </summary>
    private void ChangeBottomPanelState(BottomPanelState newState)
    {
        _bottomPanelState = newState;
        this._warningTextTimer = 0f;
           
        this.UpdateBottomPanel();
    }

    /// <summary>
    /// Impact scales linearly with worker count over the config threshold. For example,
    /// multiplicator 1, 5 points, 20 workers and threshold 100 give 1.0.
    /// </summary>
    private static float GetCaracBonusImpact(IATACarac carac, long nWorker, int workerThreshold)
    {
        return IATAConstants.GetCaracBonusMultiplicator(carac) * carac.points * nWorker / workerThreshold;
    }

    /// <summary>
    /// The difference between the gain from the target course's carac and the loss of the previous
    /// course's carac for the selected workers. Training from 5 points to 8 points with 20 workers
    /// at threshold 100 gives 1.6 - 1.0 = 0.6. Retire mode has no new impact, so it gives -1.0. A
    /// previous course without a carac array contributes nothing.
    /// </summary>
    private float GetTrainingDiffBonus(int caracIndex)
    {
        float newImpact      = this._retireMode ? 0f : GetCaracBonusImpact(this.TargetCourse.caracArray[caracIndex], this.WorkersSelected, this._iataConfig.workersThreshold);
        float currentImpact = this._previousCourse.caracArray != null ? GetCaracBonusImpact(this._previousCourse.caracArray[caracIndex], this.WorkersSelected, this._iataConfig.workersThreshold) : 0;
        
        return newImpact - currentImpact;
    }

    /// <summary>
    /// Only level-1 training can create excess managers. The expected count divides level 0 and
    /// level 1 workers by oneManagerManage using integer division, and the real count adds the
    /// selected workers to level 2. For example, 100 workers at 10 per manager expect 10; with 8 at
    /// level 2 and 5 selected the real count is 13, so the excess is 3.
    /// </summary>
    private long GetExcessManagerDueToTraining()
    {
        if (_level != 1)
            return 0;

        long managerNicorExpectation = (_coursesTree.levels[0].workersOfThisLevel + _coursesTree.levels[1].workersOfThisLevel) / _iataConfig.oneManagerManage;
        long manorNicorReal     = _coursesTree.levels[2].workersOfThisLevel + WorkersSelected; 
        return Math.Max(0,manorNicorReal - managerNicorExpectation);
    }

    private void OpenTrainingConfirmationPopup()
    {
        this._trainingConfirmationPopup.Init(workerSelected: this.WorkersSelected,
                                        cost: this._cost,
                                        course: this.TargetCourse,
                                        startLevel: this._level,
                                        finalLevel: this.NextLevel,
                                        excessManager: this.GetExcessManagerDueToTraining(),
                                        oneManagerManage: _iataConfig.oneManagerManage);
        this._trainingConfirmationPopup.Open("");

        // Clearing the handlers first keeps reopened popups from stacking callbacks. The first
        // button then runs the train request and the close, in that order.
        this._trainingConfirmationPopup.Action1Button.onClick.Clear();
        this._trainingConfirmationPopup.Action2Button.onClick.Clear();

        EventDelegate.Add(this._trainingConfirmationPopup.Action1Button.onClick, this.StartTrainingRequest);
        EventDelegate.Add(this._trainingConfirmationPopup.Action1Button.onClick, this._trainingConfirmationPopup.Close);
        EventDelegate.Add(this._trainingConfirmationPopup.Action2Button.onClick, this._trainingConfirmationPopup.GoToRealTrainingPage);
    }

    private void OpenFiringConfirmationPopup()
    {
        this._retirementConfirmationPopup.Init(workerSelected: this.WorkersSelected,
                                                    level: this._level,
                                                    saving: -_salaryDifference,
                                                    caracs: this._coursesTree.totalCaracArrayForThisDomain,
                                                    deltaBonus: this.DeltaBonusInt);
        // Here the first button only closes, and the second starts the retire request and then
        // closes.
        this._retirementConfirmationPopup.Action1Button.onClick.Clear();
        this._retirementConfirmationPopup.Action2Button.onClick.Clear();

        EventDelegate.Add(this._retirementConfirmationPopup.Action1Button.onClick, this._retirementConfirmationPopup.Close);
        EventDelegate.Add(this._retirementConfirmationPopup.Action2Button.onClick, this.StartFiringRequest);
        EventDelegate.Add(this._retirementConfirmationPopup.Action2Button.onClick, this._retirementConfirmationPopup.Close);

        this._retirementConfirmationPopup.Open("");
    }

    /// <summary>
    /// Fills the #VALUE, #TREE and #LEVEL placeholders from the server's retired count, the tree
    /// label and the lower-cased level name.
    /// </summary>
    private void OpenRetirementRewardPopup(RetireResult retireResult)
    {
        string rewardText = I2.Loc.LocalizationManager.GetTermTranslation(RewardRetirementDescriptionTranslationKey).Replace("#VALUE", AMTools.FormatNumberWithSeparator(retireResult.resumeOfAction.staffRetired))     
                                                                                                                   .Replace("#TREE", _coursesTree.label)
                                                                                                                   .Replace("#LEVEL", I2.Loc.LocalizationManager.GetTermTranslation(IATAConstants.GetEmployeeLevelTranslationKey(_level)).ToLower());
        RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.Firing, new EventDelegate.Callback(RewardPopupManager.CloseSmallReward), null, null, null, rewardText);
    }

    /// <summary>
    /// Removing the handler before adding it keeps a retried request from subscribing twice. The
    /// method registers itself as the retry action.
    /// </summary>
    private void StartTrainingRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.IATA.OnTrainRequestFinished -= this.OnTrainFinished;
        AM.API.IATA.OnTrainRequestFinished += this.OnTrainFinished;
        AM.API.IATA.RequestTrain(this.TargetCourse.id, this._previousCourse, this.WorkersSelected);
        SetRetryAction(StartTrainingRequest);
    }

    /// <summary>
    /// A status of 0 is handled as failure: the loader stops, the server error is shown, and
    /// closing the error closes the popup. On success, resources and the waiting list refresh and
    /// the delivery overlay is opened with the target course label, before all popups are closed.
    /// </summary>
    public void OnTrainFinished(TrainResult trainResult)
    {
        AM.API.IATA.OnTrainRequestFinished -= OnTrainFinished;

        if (trainResult.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(trainResult);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        ResourcesUpdater.UpdateResources();
        AM.API.WaitingList.RefreshWaitingList();

        HomePage.SideOverlay.WaitingList.OpenDeliveryOverlay(I2.Loc.LocalizationManager.GetTermTranslation(RewardTrainingTitleTranslationKey).Replace("#VALUE", this.TargetCourse.label));

        AMPopupManager.CloseAllPopup(true);
        AirlineInfo.RefreshAirlineInfo(false);
    }

    /// <summary>
    /// Uses the same unsubscribe-then-subscribe pattern as training, but requests retirement from
    /// the previous course's id.
    /// </summary>
    private void StartFiringRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.IATA.OnRetireRequestFinished -=  this.OnRetiringFinished;
        AM.API.IATA.OnRetireRequestFinished += this.OnRetiringFinished;
        AM.API.IATA.RequestRetire(this._previousCourse.id, this.WorkersSelected);
        SetRetryAction(StartFiringRequest);
    }

    /// <summary>
    /// On success all popups close first, and then the reward popup is shown with a delay.
    /// </summary>
    public void OnRetiringFinished(RetireResult retireResult)
    {
        AM.API.IATA.OnRetireRequestFinished -= this.OnRetiringFinished;
        if (retireResult.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(retireResult);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        AMPopupManager.CloseAllPopup(true);
        this.OpenRetirementRewardPopup(retireResult);
        AirlineInfo.RefreshAirlineInfo(false);
    }
    /// <summary>
    /// Only the OneTraining state is timed; after WarningDisplayTimeSec the panel falls back to
    /// InitBottomPanelState.
    /// </summary>
    private void Update()
    {
        if (this._bottomPanelState == BottomPanelState.OneTraining)
        {
            this._warningTextTimer += Time.deltaTime;
            if (this._warningTextTimer >= WarningDisplayTimeSec)
            {
                ResetBottomPanel();
            }
        }
    }
    #endregion

    /// <summary>
    /// The bottom panel's warning modes; at most one is shown at a time.
    /// </summary>
    private enum BottomPanelState
    {
        NotVisible,
        TooManyManagers,
        OneTraining,
        AboutToTrainTooManyManagers
    }
}
