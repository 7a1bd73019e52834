/*
 * Research data as a nested tree: ResearchTreeSlug holds trees, each tree holds levels, each level
 * holds items, and each item holds steps carrying effects. The MafiaResult part stands apart: it
 * wraps one Mafia whose three ranges share MafiaMinMax, two of them adding a step.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.RESEARCH
{
    [Serializable]
    public class ResearchTreeSlug : BaseMessage
    {
        public ResearchTree[] researchTree;
        public ResearchEffect[] researchEffects;
    }

    [Serializable]
    public class ResearchTree
    {
        public string name;
        public string slug;
        public Level[] lvls;
        /// <summary>
        /// A count received with the tree; it is not derived from lvls or their steps here.
        /// </summary>
        public int unlockedSteps;
    }

    [Serializable]
    public class Level
    {
        public string name;
        public int lvlId;
        public string slug;
        /// <summary>
        /// Availability is kept separately on levels, items and steps; nothing here makes one
        /// follow from another.
        /// </summary>
        public bool isAvailable;
        public Item[] items;
        public int nbStepToUnlock;
    }

    [Serializable]
    public class Item
    {
        public int id;
        public bool isAvailable;
        public bool completed;
        public bool isresearchlvlbonus;
        public string picturePath;
        public string title;
        public string subtitle;
        public string description;
        public Step[] steps;
        public bool isNotImplemented;
        public string effectName;
    }

    [Serializable]
    public class Step
    {
        public int stepId;
        public bool isAvailable;
        public bool unlocked;
        public string details;
        public int displayOrder;
        public string name;
        public int price;
        public float duration;
        public string researchType;
        public int researchCode;
        public Effect[] effects;
    }

    #region MAFIABOSS

    [Serializable]
    public class MafiaResult : BaseMessage
    {
        public Mafia mafia;
    }

    [Serializable]
    public class Mafia
    {
        public MafiaMinMaxStep rd;
        public MafiaMinMax rate;
        public MafiaMinMaxStep tc;
    }

    [Serializable]
    public class MafiaMinMax
    {
        public float min;
        public float max;
    }

    /// <summary>
    /// Inherits min and max and adds step; Mafia uses it for rd and tc, while rate has only min and
    /// max.
    /// </summary>
    [Serializable]
    public class MafiaMinMaxStep : MafiaMinMax
    {
        public int step;
    }

    #endregion
}
