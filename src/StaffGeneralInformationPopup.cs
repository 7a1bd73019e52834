/*
 * Shows the staff dashboard popup. Init shows a full-screen loader and requests the dashboard, and
 * it wires the navigation buttons. When the result arrives, the handler stores each dashboard
 * section in fields. PrepareData then derives totals, the agency malus and the too-many-managers
 * counts, and UpdatePanels writes them to the labels. The buttons open other popups with
 * hashtables built from the stored fields when they are clicked, so they pass whatever data has
 * arrived by then. Clean drops the request subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.IATA;
using I2.Loc;
using UnityEngine;

public class StaffGeneralInformationPopup : AMPopupStandard
{
    #region Inspector

    [Header("Agency Workers")]
    [SerializeField] UIButton _hiringButton;
    [SerializeField] UILabel _totalAgencyLabel;
    [SerializeField] UILabel _totalAgencySalaryLabel;
    [SerializeField] UILabel _agencyWorkerMalusLabel;

    [Header("Employees")]
    [SerializeField] UIButton _formationIATAButton;
    [SerializeField] UILabel _totalEmployeesLabel;
    [SerializeField] UILabel _totalEmployeesSalaryLabel;

    [Header("Total Positions")]
    [SerializeField] UIButton _moreInfoButton;
    [SerializeField] UILabel _totalPositionsLabel;
    [SerializeField] UILabel _totalPositionsSalaryLabel;

    [Header("Job Distribution")]
    [SerializeField] UIButton _jobDistributionButton;
    [SerializeField] UILabel _totalRecruitsLabel;
    [SerializeField] UILabel _totalBeginersLabel;
    [SerializeField] UILabel _totalProfessionnalsLabel;
    [SerializeField] UILabel _totalManagersLabel;

    [Header("Too many managers")]
    [SerializeField] GameObject _tooManyManagersOutline;
    [SerializeField] UILabel _tooManyManagersLabel;
    [SerializeField] GameObject _managerButton;
    [SerializeField] UISprite _managerButtonSprite;
    [SerializeField] GradientPerso _managerButtonBaseGrad;
    [SerializeField] GradientPerso _managerButtonActiveGrad;

    [Header("Caracteristics")]

    [SerializeField] CaractDataUI _entertainementUI;
    [SerializeField] CaractDataUI _priceAttrUI;
    [SerializeField] CaractDataUI _punctualityUI;
    [SerializeField] CaractDataUI _safetyUI;
    [SerializeField] CaractDataUI _comfortUI;

    [SerializeField] CaractDataUI _ancRevenueUI;
    [SerializeField] CaractDataUI _expensesUI;

    [SerializeField] CaractDataUI _passagerDemandUI;


    [SerializeField] CaractDataUI _cargoDeliveryUI;
    [SerializeField] CaractDataUI _cargoOfferUI;

    #endregion

    #region Data

    private IATAStaff _iataStaffData;
    private global::APIJSON.IATA.IATALevel _iataRecruitsCourse;
    private global::APIJSON.IATA.IATAStaffCoursesTree[] _iataStaffCoursesTrees;
    private IATACarac[] _iataCaracs;
    private IATAConfig _iataConfig;
    private SalaryGrid[] _salaryGrid;
    private Dictionary<string, IATACarac> _caracsDatas;

    /// <summary>
    /// The fields below are derived in PrepareData, and only the view methods read them.
    /// _firstCatWithTooManyManagers stays -1 when no course tree has an excess.
    /// </summary>
    private long _totalSalaryEmployee;
    private float _agencyMalusValue;
    private long _totalEntries;
    private long _totalProfessionnals;
    private long _totalManagers;
    private int _numberOfCatWithTooManyManagers;
    private int _firstCatWithTooManyManagers;

    #endregion

    #region Helpers

    private Color _caractBaseColor => AMColors.BaseColor;
    private Color _caractPositiveColor => AMColors.PositiveNumberColor;
    private Color _caractNegColor => AMColors.NegativeNumberColor;

    private Color _tooManyAgencyWorkerColor => AMColors.NegativeNumberColor;
    private Color _agencyWorkerBaseColor => AMColors.BaseColor;

    #endregion

    #region Logic

    /// <summary>
    /// The request starts before the buttons are wired. Each button lambda reads the fields at
    /// click time, not at wiring time.
    /// </summary>
    public override void Init()
    {
        base.Init();
        InitRequestDashBoard();
        InitNavigationButtons();
    }



    #region Init content

    /// <summary>
    /// Removing the handler before adding it keeps exactly one subscription when this method runs
    /// again as the retry action.
    /// </summary>
    void InitRequestDashBoard()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.IATA.OnDashboardRequestFinished -= OnDashboardRequestFinished;
        AM.API.IATA.OnDashboardRequestFinished += OnDashboardRequestFinished;
        SetRetryAction(InitRequestDashBoard);
        AM.API.IATA.RequestDashboard();
    }

    void PrepareData()
    {
        // Employee salary is the daily total minus the agency part; for example, 10000 - 2500
        // gives 7500.
        _totalSalaryEmployee = _iataStaffData.totalSalaryPerDay - _iataStaffData.totalSalaryAgencyWorkers;
        // The malus is the extra daily cost of agency workers over the first recruit course
        // salary, as a percentage of the total daily salary. For example, agency salary 150,
        // course salary 100, 20 workers and a total of 10000 give (50 * 20) * 100 / 10000 = 10,
        // shown as 10.0.
        _agencyMalusValue = ((_iataStaffData.salaryAgencyWorkers - _iataRecruitsCourse.courses[0].salary)*_iataStaffData.iataTotalAgencyWorkers)*100f/_iataStaffData.totalSalaryPerDay;
        // The totals are reset so that a repeated request does not add onto the previous sums.
        _totalEntries = _totalProfessionnals = _totalManagers = 0;
        _numberOfCatWithTooManyManagers = 0;
        _firstCatWithTooManyManagers = -1;

        // Each course tree must have at least three levels. Levels 0, 1 and 2 are summed into
        // entries, professionals and managers across all trees.
        for (int i = 0; i < _iataStaffCoursesTrees.Length; i++)
        {
            var staffCourseTree = _iataStaffCoursesTrees[i];
            _totalEntries += staffCourseTree.levels[0].workersOfThisLevel;
            _totalProfessionnals += staffCourseTree.levels[1].workersOfThisLevel;
            _totalManagers += staffCourseTree.levels[2].workersOfThisLevel;
            // This counts the trees with a positive managersExcess and keeps the index of the
            // first one, which the manager shortcut opens.
            if (staffCourseTree.managersExcess > 0)
            {
                _numberOfCatWithTooManyManagers++;
                if (_firstCatWithTooManyManagers < 0)
                {
                    _firstCatWithTooManyManagers = i;
                }
            }
        }

        PrepareCaractData();
    }

    void PrepareCaractData()
    {
        // The dictionary is rebuilt on each call, and Add throws if two characteristics share a
        // name.
        _caracsDatas = new Dictionary<string, IATACarac>();
        foreach (var caractData in _iataCaracs)
        {
            
            // A value is clamped to max when the two share a sign and the truncated magnitude of
            // the value reaches that of max. For example, 12.7 against 10 becomes 10 with isMax
            // set, and -12 against -10 becomes -10. A value of 12 against -10 has a different sign
            // and is left alone. The objects are the ones held in _iataCaracs, so the panel shows
            // the clamped values.
            if (Math.Sign(caractData.value) == Math.Sign(caractData.max) &&  (int)Math.Abs(caractData.value) >= Math.Abs(caractData.max))
            {
                caractData.value = caractData.max;
                caractData.isMax = true;
            }
            else
            {
                caractData.isMax = false;
            }
            _caracsDatas.Add(caractData.name, caractData);
        }
    }

    /// <summary>
    /// Each call adds new delegates to the buttons, and only Init calls this method.
    /// </summary>
    void InitNavigationButtons()
    {
        // This button always opens the training popup at category index 0.
        EventDelegate.Add(_formationIATAButton.onClick, () => GoToIATAFormationPopup(0));

        EventDelegate.Add(_hiringButton.onClick, () =>
        {
            // The hiring popup gets the staff totals and the recruit course, which holds the
            // salary that the malus is measured against.
            System.Collections.Hashtable h = new System.Collections.Hashtable();
            h.Add("staffData", _iataStaffData);
            h.Add("staffRecruitCourse", _iataRecruitsCourse);
            PopupOpener.HashOpenStaffHiring(h);
        });

        EventDelegate.Add(_moreInfoButton.onClick, () =>
        {
            Hashtable h = new Hashtable();
            h.Add("salaryGrid", _salaryGrid);
            h.Add("iataConfig", _iataConfig);
            PopupOpener.HashOpenStaffSalaryBonus(h);
        });

        EventDelegate.Add(_jobDistributionButton.onClick, () => PopupOpener.OpenStaffDistribution());
    }

#endregion


    #endregion

    #region Callbacks


    /// <summary>
    /// Unsubscribing first makes the handler run once per request, so a later retry subscribes
    /// again.
    /// </summary>
    void OnDashboardRequestFinished(DashboardResult dashboard)
    {
        AM.API.IATA.OnDashboardRequestFinished -= OnDashboardRequestFinished;
        // Status 0 is the failure path. The loader closes, the server error is shown, and closing
        // the error popup also closes this popup.
        if (dashboard.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
            ErrorPopup.DisplayErrorFromServer(dashboard);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
        }
        else
        {
            _iataStaffData = dashboard.iataDashboard.iataStaff;
            _iataRecruitsCourse = dashboard.iataDashboard.iataStaffRecruitsCourse;
            _iataStaffCoursesTrees = dashboard.iataDashboard.iataStaffCoursesTree;
            _iataCaracs = dashboard.iataDashboard.iataTotalCaracs;
            _iataConfig = dashboard.iataDashboard.iataConfig;
            _salaryGrid = dashboard.iataDashboard.salaryGrid;
            // The derived fields must be ready before UpdatePanels reads them, and the loader
            // stays visible until the labels are filled.
            PrepareData();
            UpdatePanels();
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
        }
    }

    #endregion

    #region View

    void UpdatePanels()
    {
        UpdateTopPanel();
        UpdateJobDistributionPanel();
        UpdateIATACaractPanel();
        UpdateMalusAgencyLabel();
        UpdateTooManyManagersPanels();
    }

    void UpdateTopPanel()
    {
        _totalAgencyLabel.text = ToPrettyString(_iataStaffData.iataTotalAgencyWorkers);
        _totalPositionsLabel.text = ToPrettyString(_iataStaffData.iataTotalPositions);
        _totalEmployeesLabel.text = ToPrettyString(_iataStaffData.iataTotalWorkers);

        _totalAgencySalaryLabel.text = GetSalaryPerDayStr(_iataStaffData.totalSalaryAgencyWorkers);
        _totalEmployeesSalaryLabel.text = GetSalaryPerDayStr(_totalSalaryEmployee);
        _totalPositionsSalaryLabel.text = GetSalaryPerDayStr(_iataStaffData.totalSalaryPerDay);
    }

    void UpdateMalusAgencyLabel()
    {
        _agencyWorkerMalusLabel.text = LocalizationManager.GetTermTranslation("Popup/StaffGeneralInformationsPopup/MalusAgency").Replace("#VALUE", _agencyMalusValue.ToString("n1"));
        // A malus at or below 0.001, including a negative one, keeps the base color; anything
        // above it shows the warning color.
        _agencyWorkerMalusLabel.color = _agencyMalusValue <= 0.001 ? _agencyWorkerBaseColor : _tooManyAgencyWorkerColor;
    }

    void UpdateJobDistributionPanel()
    {
        _totalRecruitsLabel.text = ToPrettyString(_iataRecruitsCourse.workersOfThisLevel);
        _totalManagersLabel.text = ToPrettyString(_totalManagers);
        _totalBeginersLabel.text = ToPrettyString(_totalEntries);
        _totalProfessionnalsLabel.text = ToPrettyString(_totalProfessionnals);
    }

    void UpdateTooManyManagersPanels()
    {
        // Disabling the BoxCollider stops the manager button from receiving clicks when no
        // department has too many managers, so the outline, label, gradient and collider all
        // switch together.
        var coll = _managerButton.GetComponent<BoxCollider>();
        if (_numberOfCatWithTooManyManagers > 0)
        {
            // #VALUE is the number of course trees with an excess, not the number of excess
            // managers.
            _tooManyManagersLabel.text = LocalizationManager.GetTermTranslation("Popup/StaffGeneralInformationsPopup/TooManyManagersInDepartement").Replace("#VALUE", _numberOfCatWithTooManyManagers.ToString());
            _tooManyManagersOutline.SetActive(true);
            _managerButtonSprite.gradientTop = _managerButtonActiveGrad.top;
            _managerButtonSprite.gradientBottom = _managerButtonActiveGrad.bottom;
            coll.enabled = true;
        }
        else
        {
            _tooManyManagersLabel.text = "";
            _tooManyManagersOutline.SetActive(false);
            _managerButtonSprite.gradientTop = _managerButtonBaseGrad.top;
            _managerButtonSprite.gradientBottom = _managerButtonBaseGrad.bottom;
            coll.enabled = false;
        }
    }

    /// <summary>
    /// A characteristic whose name has no matching slot is skipped without an error.
    /// </summary>
    void UpdateIATACaractPanel()
    {
        foreach (var caracData in _iataCaracs)
        {
            CaractDataUI caractDataUI = GetCaractDataUIByName(caracData.name);
            if (caractDataUI != null)
            {
                UpdateCaractDataUI(caractDataUI, caracData);
            }
        }
    }

    /// <summary>
    /// This maps a server characteristic name to its UI slot by exact, case-sensitive match, and
    /// any other name returns null.
    /// </summary>
    CaractDataUI GetCaractDataUIByName(string caractName)
    {
        switch (caractName)
        {
            case "long":
                return _entertainementUI;

            case "short":
                return _priceAttrUI;

            case "eco":
                return _punctualityUI;

            case "first":
                return _safetyUI;

            case "luxe":
                return _comfortUI;

            case "rvnAux":
                return _ancRevenueUI;

            case "frais":
                return _expensesUI;

            case "deliverySpeed":
                return _cargoDeliveryUI;
            case "attractivity":
                return _cargoOfferUI;

            case "paxDemand":
                return _passagerDemandUI;
            default:
                return null;
        }
    }

    void UpdateCaractDataUI(CaractDataUI caractDataUI, IATACarac iataCarac)
    {
        // A positive value gets a leading "+", and a zero or negative value prints as is. For
        // example, value 3 and max 10 show "+3" and "/10".
        caractDataUI.maxValueLabel.text = "/" + iataCarac.max;
        caractDataUI.valueLabel.text = iataCarac.value > 0 ? "+" + iataCarac.value : iataCarac.value.ToString();
        caractDataUI.maxLabel.gameObject.SetActive(iataCarac.isMax);
        // Values within 0.001 of zero count as neutral. Otherwise a value with the same sign as
        // max is colored positive: -3 against max -10 is positive, and 3 against max -10 is
        // negative.
        if (Math.Abs(iataCarac.value) < 0.001)
        {
            caractDataUI.valueLabel.color = _caractBaseColor;
        }
        else
        {
            if (Math.Sign(iataCarac.value) == Math.Sign(iataCarac.max))
            {
                caractDataUI.valueLabel.color = _caractPositiveColor;
            }
            else
            {
                caractDataUI.valueLabel.color = _caractNegColor;
            }
        }
    }

    #endregion
    
    /// <summary>
    /// Unsubscribing here keeps a response that arrives after the popup is closed from running the
    /// handler on it.
    /// </summary>
    protected override void Clean()
    {
        AM.API.IATA.OnDashboardRequestFinished -= OnDashboardRequestFinished;
        base.Clean();
    }
    #region Transition

    /// <summary>
    /// catIndex tells the training home which course category to open first, alongside the same
    /// data that the dashboard provided.
    /// </summary>
    void GoToIATAFormationPopup(int catIndex)
    {
        Hashtable h = new Hashtable();
        h.Add("staffRecruitCourse", _iataRecruitsCourse);
        h.Add("staffCoursesTrees", _iataStaffCoursesTrees);
        h.Add("iataStaff", _iataStaffData);
        h.Add("iataConfig", _iataConfig);
        h.Add("catIndex", catIndex);
        PopupOpener.HashOpenStaffTrainingHome(h);
    }

    public void GoToTrainingCatFromTooManyManagers()
    {
        // The index is -1 when no course tree has a manager excess.
        GoToIATAFormationPopup(_firstCatWithTooManyManagers);
    }

    #endregion

    #region Utils

    /// <summary>
    /// The formatted amount is put into the shared cost-per-day template at #VALUE.
    /// </summary>
    static string GetSalaryPerDayStr(long value)
    {
        return LocalizationManager.GetTermTranslation("BaseTranslation/CostPerDay").Replace("#VALUE", ToPrettyString(value));
    }

    static string ToPrettyString(long value)
    {
        return AMTools.FormatNumberWithSeparator(value);
    }

    #endregion
    #region Classes

    /// <summary>
    /// Each characteristic has a label that is shown only when isMax is set, a signed value label
    /// and a "/max" label.
    /// </summary>
    [Serializable]
    class CaractDataUI
    {
        public UILabel maxLabel;
        public UILabel valueLabel;
        public UILabel maxValueLabel;
    }

    /// <summary>
    /// The two gradient colors are copied onto the manager button sprite as a pair.
    /// </summary>
    [Serializable]
    class GradientPerso
    {
        public Color top;
        public Color bottom;
    }

    #endregion
}
