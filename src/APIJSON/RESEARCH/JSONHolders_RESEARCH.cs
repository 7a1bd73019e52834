/*
 * Serializable holders for research: effect descriptions, slug/value pairs, and the research
 * profile. ResearchEffectFull joins an effect description with a numeric value, and
 * ResearchRequest wraps the profile the server returns.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;

namespace APIJSON.RESEARCH
{
    #region ResearchEffect

    [Serializable]
    public class ResearchEffect
    {
        public string slug;
        public string name;
        public string type;
    }

    [Serializable]
    public class ResearchEffectFull : ResearchEffect
    {
        public float value;

        /// <summary>
        /// Copies slug, name and type from the given effect and adds the value; effect must be
        /// non-null.
        /// </summary>
        public ResearchEffectFull(ResearchEffect effect, float value)
        {
            this.name = effect.name;
            this.type = effect.type;
            this.slug = effect.slug;
            this.value = value;
        }
    }
    #endregion

    #region Effect
    /// <summary>
    /// Minimal pairing of a slug with a value, with no name or type.
    /// </summary>
    [Serializable]
    public class Effect
    {
        public string slug;
        public float value;
    }
    #endregion

    #region Get research profile
    [Serializable]
    public class ResearchRequest : APIJSON.GLOBAL.BaseMessage
    {
        public ResearchProfile profile;
    }

    [Serializable]
    public class ResearchProfile
    {
        //"researchDollars":52,
        //"budget":30000,
        //"rate":1.23,
        //"defaultRate":1,
        //"bonusRate":0.23,
        //"isUnderResearch":false
        public double researchDollars;
        /// <summary>
        /// budget and budgetMax are ints, while researchDollars above is a double.
        /// </summary>
        public int budget;
        public int budgetMax;
        public float rate;
        public float defaultRate;
        public float bonusRate;
        public bool isUnderResearch;
        public bool isresearchlvlbonus;
        public string picturePath;
        public string descriptionTitle;
        public string description;
        public string effectName;
        /// <summary>
        /// The profile can include a pending event using the shared APIJSON.EVENT.Event type.
        /// </summary>
        public APIJSON.EVENT.Event incomingEvent;
    }
    #endregion

}
