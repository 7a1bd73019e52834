/*
 * Shows one step of an achievement, or the whole achievement when no step is given, as a title and
 * a reward label. Init chooses between an Obtained text and the formatted reward, and turns the
 * reward green when IsObtained holds. Reward type and amount come from the step when present,
 * otherwise from the achievement.
 */
using System;
using APIJSON.AGENDA;
// using APIJSON.GETPLAYERCACHESERVERSINFO; (a namespace of a newer version; nothing in this file uses it)
using UnityEngine;

public class AgendaSubObjective : MonoBehaviour
{
    [SerializeField]
    private UILabel _subObjectiveTitle;
    [SerializeField]
    private UILabel _subObjectiveReward;
    [SerializeField]
    private GameObject _subObjectiveSelectionBackground;

    private Achievement _objective;
    private Step _objectiveStep;

    private Color _greenReward = new Color(0.4f, 1f, 0, 1f);
    
    public virtual void Init (Achievement objective, Step objectiveStep = null, bool isCurrentSubObjective = false)
    {
        _objective = objective;
        _objectiveStep = objectiveStep;

        if (_objectiveStep != null)
            _subObjectiveTitle.text = objective.libele + ": " + AMTools.FormatNumberWithSeparator(_objectiveStep.successValue);
        else
            _subObjectiveTitle.text = objective.objectiveName;

        // Without a step this always shows the reward, since IsObtained is false for a null step.
        _subObjectiveReward.text = _objectiveStep != null && IsObtained()
            ? I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/Agenda/Obtained")
            : GetRewardDisplay();

        if (IsObtained())
            _subObjectiveReward.color = _greenReward;

        if (_subObjectiveSelectionBackground && objectiveStep != null)
            _subObjectiveSelectionBackground.SetActive(isCurrentSubObjective);
    }


    bool IsObtained()
    {
        // A null step makes both comparisons false. Before the last step, steps with displayOrder
        // up to currentStep count, e.g. currentStep 2 of 3 marks steps 1 and 2; at the last step
        // only step maxSteps counts, once completed.
        return _objectiveStep?.displayOrder - 1 < _objective.currentStep && _objective.currentStep != _objective.maxSteps || _objectiveStep?.displayOrder == _objective.maxSteps && _objective.isCompleted;
    }


    string GetRewardDisplay()
    {
        string rewardType = GetRewardType();
        int rewardAmountToDisplay = GetRewardAmount();

        if (rewardType.Equals("amplusMonthly"))
            rewardAmountToDisplay /= 86400;
        else if (rewardType.Equals("collectionAircraft"))
            rewardAmountToDisplay = 30;

        // Company bonus types show +1 instead of an amount.
        return ObjectiveManager.GetRewardCompanyBonus(rewardType).Item1 == null
            ? AMTools.AddCurrencyAndFormat(rewardAmountToDisplay, ObjectiveManager.GetAMCurrencyFromApiCurrency(rewardType), false, false)
            : "+1";
    }


    int GetRewardAmount()
    {
        return _objectiveStep?.rewardAmount ?? _objective.rewardAmount;
    }

    string GetRewardType()
    {
        return _objectiveStep?.rewardType ?? _objective.rewardType;
    }

}
