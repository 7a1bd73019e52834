/*
 * A ScriptableObject asset, marked obsolete, that holds per-step bonus display data edited in the
 * inspector and looked up by a custom id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptables/" + nameof(ResearchCenterBonusData))]
[Obsolete]
public class ResearchCenterBonusData : ScriptableObject
{
    /// <summary>
    /// One step's bonus entry: its ids, a title key, a main value with its text key and percent
    /// flag, and further values to show alongside.
    /// </summary>
    [Serializable]
    public class StepBonusData
    {
        public int UniqueCustomId;
        public int StepId;

        [Tooltip("Step title translation key")]
        public string StepLabelTranslationKey;

        [Tooltip("Translation key fot the text display next to the value")]
        public string BonusTranslationKey;
        public double Value;

        [Tooltip("True if the value is percentage value")]
        public bool IsPercent;

        [Tooltip("In case there is more than one bonus to display")]
        public List<BonusData> OtherBonus;
    }

    [Serializable]
    public class BonusData
    {
        public string BonusTranslationKey;
        public double Value;
        public bool IsPercent;
    }

    [SerializeField]
    private List<StepBonusData> _data;

    /// <summary>
    /// A linear search that returns the first entry whose UniqueCustomId matches. It returns null
    /// if the list is unset or nothing matches, and with duplicate ids the later entries are never
    /// returned.
    /// </summary>
    public StepBonusData GetStepBonusData(int uniqueCustomId)
    {
        if (_data != null)
        {
            foreach (StepBonusData stepBonusData in _data)
            {
                if (stepBonusData.UniqueCustomId == uniqueCustomId)
                {
                    return stepBonusData;
                }
            }
        }

        return null;
    }
}
