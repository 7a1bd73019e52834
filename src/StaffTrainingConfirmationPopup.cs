/*
 * Fills a confirmation popup for training a chosen number of staff on a course. Init stores the
 * course, worker count, target level and manager figures, fills the origin and final level panels,
 * sets or clears the manager warning, then writes the localized cost and description. Both panels
 * show the same worker count and differ only in level name and icon. The stored course is read
 * again when the player opens the course's external page, so Init must run first.
 */
using UnityEngine;

public class StaffTrainingConfirmationPopup : ConfirmationPopup
{
    #region fields
    private const string DescriptionKey = "Popup/TrainingConfirmationPopup/Description";
    private const string  CostKey          = "Popup/TrainingConfirmationPopup/Cost";
    private const string WarningManagerExcessTranslationKey= "Popup/TrainingConfirmationPopup/WarningTooManyManagers";
    private const string Dollars           = ":dollars:";
    
    [Header("Staff training infos")]
    [SerializeField]
    private UILabel                         _costLabel;
    [SerializeField]
    private UILabel                         _subtitleLabel;
    [SerializeField]
    private UILabel                         _warningExcessManagerLabel;

    [Header("Origin")]
    [SerializeField]
    private UILabel                         _originNumberLabel;
    [SerializeField]
    private UILabel                         _originLevelLabel;
    [SerializeField]
    private UISprite                        _originSprite;

    [Header("Final")]
    [SerializeField]
    private UILabel                         _finalNumberLabel;
    [SerializeField]
    private UILabel                         _finalLevelLabel;
    [SerializeField]
    private UISprite                        _finalSprite;

    private APIJSON.IATA.IATACourses                  _course;
    private long                            _workerSelected;
    private int                             _oneManagerManage;
    private long                            _excessManager;
    private int                             _finalLevel;
    
    #endregion

    #region methods

    /// <summary>
    /// The fields are assigned before the helper calls because InitLevelInfo reads _workerSelected
    /// and InitWarningLabel reads the manager fields and final level.
    /// </summary>
    public void Init(long workerSelected, double cost, APIJSON.IATA.IATACourses course, int startLevel, int finalLevel, long excessManager, int oneManagerManage)
    {
        this._course         = course;
        this._workerSelected = workerSelected;
        this._finalLevel     = finalLevel;
        this._oneManagerManage = oneManagerManage;
        this._excessManager = excessManager;
        this.InitLevelInfo(_originLevelLabel, _originNumberLabel, _originSprite, startLevel);
        this.InitLevelInfo(_finalLevelLabel, _finalNumberLabel, _finalSprite, finalLevel);
        this.InitWarningLabel();

        // The cost is formatted with the Dollars currency tag and replaces #VALUE. The subtitle's
        // #VALUE takes the course label instead.
        this._costLabel.text = I2.Loc.LocalizationManager.GetTranslation(CostKey).Replace("#VALUE", AMTools.AddCurrencyAndFormat(cost, Dollars));
        this._subtitleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(DescriptionKey).Replace("#VALUE", course.label);
    }

    /// <summary>
    /// The level name and picto come from the level, but the count shown is always the stored
    /// _workerSelected.
    /// </summary>
    private void InitLevelInfo(UILabel levelLabel, UILabel numberLabel, UISprite sprite, int level)
    {
        levelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(IATAConstants.GetEmployeeLevelTranslationKey(level));
        numberLabel.text = AMTools.FormatNumberWithSeparator(this._workerSelected);
        sprite.spriteName = IATAConstants.PictoLevel.GetPicto(level);
    }

    /// <summary>
    /// Relies on Init having stored the course whose linkToIata is opened.
    /// </summary>
    public void GoToRealTrainingPage()
    {
        Application.OpenURL(this._course.linkToIata);
    }

    private void InitWarningLabel()
    {
        // The warning needs both a positive excess and a target level of exactly 2. For example,
        // excess 3 with oneManagerManage 10 fills #NEMPLOYEE with "10" and #EXCESS with "3".
        if (this._excessManager > 0 && this._finalLevel == 2)
        {
            this._warningExcessManagerLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(WarningManagerExcessTranslationKey)
                                                        .Replace("#NEMPLOYEE", _oneManagerManage.ToString())
                                                        .Replace("#EXCESS", AMTools.FormatNumberWithSeparator(_excessManager));
            return;
        }

        // Any other case clears the label, so text from an earlier Init does not remain.
        this._warningExcessManagerLabel.text = "";
    }

    #endregion
}
