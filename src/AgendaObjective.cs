/*
 * Builds one row of the agenda objective list from an Achievement. Init fills the title,
 * description, reward text and progress gauge, then either wires the open button to expand step
 * rows or, in a guided tour, hands the achievement to a guided-tour child. Rows on pages other
 * than 0 start hidden, and ShowOrHide shows only the row whose page matches. Expanding creates
 * AgendaSubObjective children in a table; RemoveSubObjectives and Close destroy them and clear
 * Open. Init must run before any other member, since they all read the stored achievement.
 */
using APIJSON.AGENDA;
// using DarkTonic.MasterAudio;
using DG.Tweening;
// using GameJsonEnums;
using HomePage;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AgendaObjective : MonoBehaviour
{
    /// <summary>
    /// Compared with an achievement's appName to decide whether the gift sprite is shown.
    /// </summary>
    public const string WelcomeGiftId = "gift_get";

    [SerializeField]
    UILabel _objectiveTitle;
    [SerializeField]
    UILabel _objectiveDescription;
    [SerializeField]
    UIGauge _objectiveProgression;
    [SerializeField]
    UILabel _objectiveReward;
    [SerializeField]
    UISprite _giftSprite;

    [SerializeField]
    GameObject _companyBonusContainer;
    [SerializeField]
    UISprite _companyBonusIcon;
    [SerializeField]
    UILabel _companyBonusTitle;

    [SerializeField]
    GameObject _subObjectivePrefab;
    [SerializeField]
    UITable _subObjectivesTable;

    [SerializeField]
    TweenScale _tween;
    [SerializeField]
    TweenRotation _arrowTween;

    [SerializeField]
    GameObject _accomplishedSprite;
    [SerializeField]
    UIButton _openButton;
    [SerializeField]
    BoxCollider _detailsCollider;
    [SerializeField]
    UISprite _background;
    [SerializeField]
    UILabel _reward;

    /// <summary>
    /// Set once by Init; every other method reads these.
    /// </summary>
    Achievement _objective;
    int _page;
    bool _guidedTour;

    /// <summary>
    /// True while step rows exist; the button handler reads it to toggle between adding and
    /// removing them.
    /// </summary>
    public bool Open { get; private set; }

    public void Init(Achievement objective, int page, bool guidedTour, string needToShowDetailsGuidedTourId)
    {
        _objective = objective;
        _page = page;
        _guidedTour = guidedTour;

        _objectiveTitle.text = _objective.objectiveName;
        _objectiveDescription.text = objective.description;

        SetObjectiveReward();

        // Fill ratio is current over target, e.g. 250 of 1000 gives 0.25 and the text "250 / 1000"
        // with separators.
        _objectiveProgression.SetGaugeFill((float)_objective.currentValue / (float)_objective.successValue,
            AMTools.FormatNumberWithSeparator(_objective.currentValue) + " / " + AMTools.FormatNumberWithSeparator(_objective.successValue),
            true);

        // In a guided tour the open button gets no toggle handler here; details come from the
        // guided-tour child instead.
        if (_guidedTour)
            InitGuidedTourDetails();
        else
            EventDelegate.Add(_openButton.onClick, AddOrRemoveSubObjectives);

        // Only guided-tour rows show the accomplished state; normal rows signal completion through
        // the reward styling in SetObjectiveReward.
        SetAccomplished(_guidedTour && objective.isCompleted);

        _giftSprite.gameObject.SetActive(WelcomeGiftId.Equals(objective.appName));

        if (_page != 0)
            gameObject.SetActive(false);

        // Auto-expands the row whose appName matches the first unfinished objective the manager
        // recorded.
        if (_guidedTour && !AMTools.IsNullEmpty(needToShowDetailsGuidedTourId) && _objective.appName.Equals(needToShowDetailsGuidedTourId))
            StartCoroutine(ShowDetails());
    }


    /// <summary>
    /// Outside a guided tour, a company bonus reward shows the bonus container and returns early,
    /// leaving the reward label untouched, while finished objectives get a dimmed reward and a
    /// green gauge. Guided-tour rows always fall through to currency text.
    /// </summary>
    void SetObjectiveReward()
    {
        (string bonusTitle, string bonusIcon) = ObjectiveManager.GetRewardCompanyBonus(_objective.rewardType);
        
        if (!_guidedTour)
        {
            if (!AMTools.IsNullEmpty(bonusTitle))
            {
                FillCompanyBonusContainerInfo(bonusTitle, bonusIcon);
                return;
            }

            if (ObjectiveIsFinished())
            {
                _objectiveReward.alpha *= 0.3f;
                _objectiveProgression.SetColor(AMColors.GreenGaugeColor);
            }
        }

        int rewardAmountToDisplay = _objective.rewardAmount;
        string rewardType = _objective.rewardType;

        // An amplusMonthly amount is integer-divided by 86400 and shown with the days-count label,
        // e.g. 259200 becomes 3; collectionAircraft always shows 30 whatever the amount.
        if (rewardType.Equals("amplusMonthly"))
            rewardAmountToDisplay /= 86400;
        else if (rewardType.Equals("collectionAircraft"))
            rewardAmountToDisplay = 30;

        // Carac reward types get an empty currency suffix; an unknown type makes
        // GetAMCurrencyFromApiCurrency throw.
        _objectiveReward.text = AMTools.AddCurrencyAndFormat(rewardAmountToDisplay, ObjectiveManager.GetAMCurrencyFromApiCurrency(rewardType), false, false);
    }


    void FillCompanyBonusContainerInfo(string bonusNameKey, string bonusIconName)
    {
        _companyBonusContainer.SetActive(true);
        // The bonus amount is the whole objective reward, wrapped in NGUI color markup after the
        // translated title.
        _companyBonusTitle.text = bonusNameKey.GetTermTranslation() + " [66ff00]+" + _objective.rewardAmount + "[-]";
        _companyBonusIcon.spriteName = bonusIconName;

        if (ObjectiveIsFinished())
        {
            _companyBonusTitle.alpha *= 0.3f;
            _companyBonusIcon.alpha *= 0.3f;
            _objectiveProgression.SetColor(AMColors.GreenGaugeColor);
        }
    }


    /// <summary>
    /// Needs both the last step reached and the completed flag; either alone is not enough.
    /// </summary>
    bool ObjectiveIsFinished()
    {
        return _objective.currentStep == _objective.maxSteps && _objective.isCompleted;
    }


    /// <summary>
    /// A false argument changes nothing, so it never undoes an earlier accomplished state.
    /// </summary>
    void SetAccomplished(bool isAccomplished)
    {
        if (isAccomplished)
        {
            _objectiveProgression.SetColor(AMTools.HexToColor("#63d417"));
            _accomplishedSprite.SetActive(true);
            _openButton.gameObject.SetActive(false);
            _detailsCollider.enabled = false;
            _background.alpha = 0.5f;
            _reward.alpha = 0.5f;
        }
    }


    void AddOrRemoveSubObjectives()
    {
        if (Open)
            RemoveSubObjectives();
        else
            AddSubObjectives();
    }


    void AddSubObjectives()
    {
        Step[] stepList = _objective.stepList;
        int currentStep = _objective.currentStep;
        int maxSteps = _objective.maxSteps;

        // The highlighted step is stepList[currentStep], or the last step when currentStep equals
        // maxSteps; a finished objective has none. Rows start one before the current step, e.g.
        // four steps with currentStep 2 create rows for indexes 1 to 3 and highlight index 2.
        Step currentSubObjective = currentStep == maxSteps && _objective.isCompleted ? null : stepList[currentStep - (currentStep == maxSteps ? 1 : 0)];

        for (int i = 0; i < stepList.Length; i++)
        {
            if (i >= _objective.currentStep - 1)
            {
                Step step = stepList[i];

                AgendaSubObjective subObjective = NGUITools.AddChild(_subObjectivesTable.gameObject, _subObjectivePrefab).GetComponent<AgendaSubObjective>();
                subObjective.Init(_objective, step, step.Equals(currentSubObjective));
            }
        }

        // Lays out the new children; it is also called after destroying them so the table closes
        // up.
        _subObjectivesTable.Reposition();

        Open = true;
    }


    void RemoveSubObjectives()
    {
        NGUITools.DestroyChildren(_subObjectivesTable.transform);
        _subObjectivesTable.Reposition();

        Open = false;
    }

    
    void InitGuidedTourDetails()
    {
        AgendaGuidedTourObjective guidedTourObjective = _subObjectivesTable.GetComponentInChildren<AgendaGuidedTourObjective>();
        guidedTourObjective.Init(_objective);
    }


    public void ShowOrHide(int page)
    {
        gameObject.SetActive(page == _page);
    }


    /// <summary>
    /// Deferred to the end of the frame, so it runs after Init returns. It then runs every delegate
    /// on the open button's onClick as if the button were clicked.
    /// </summary>
    IEnumerator ShowDetails()
    {
        yield return new WaitForEndOfFrame();

        foreach (EventDelegate eventDelegate in _openButton.onClick)
            eventDelegate.Execute();
    }


    /// <summary>
    /// Plays the open tweens backwards and drops the step rows, leaving Open false.
    /// </summary>
    public void Close()
    {
        _tween.PlayReverse();
        _arrowTween.PlayReverse();
        RemoveSubObjectives();
    }
}
