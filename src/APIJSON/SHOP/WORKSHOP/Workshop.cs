/*
 * Workshop responses: Workshop wraps WorkshopOffers, which groups current, previous and special
 * WorkshopBonus lists with active bonuses and end dates, and WorkshopEnabled returns one
 * CurrentBonus.
 */
using System;
using APIJSON.GLOBAL;
using DateTime = APIJSON.GLOBAL.DateTime;

namespace APIJSON.SHOP.WORKSHOP
{
    [Serializable]
    public class Workshop : BaseMessage
    {
        public WorkshopOffers list;
    }

    [Serializable]
    public class WorkshopEnabled : BaseMessage
    {
        /// <summary>
        /// CurrentBonus resolves to APIJSON.SHOP.CurrentBonus because this namespace is nested in
        /// APIJSON.SHOP.
        /// </summary>
        public CurrentBonus bonus;
    }

    [Serializable]
    public class WorkshopOffers
    {
        public WorkshopBonus[] bonusList;
        public WorkshopBonus[] previousBonusList;
        public DateTime previousDateTime;
        public WorkshopBonus[] specialBonusProfiles;
        public CurrentBonus[] currentBonuses;
        public CurrentBonus[] currentCardHolderBonuses;
        public DateTime workshopEndDate;
        public DateTime specialWorkshopEndDate;
    }

    [Serializable]
    public class WorkshopBonus
    {
        public int id;
        public bool isSpecialBonus;
        public int amount;
        public bool isAvailable;
        public string label;
        /// <summary>
        /// PicturePath has a private constructor, so this field cannot be filled with new from
        /// here.
        /// </summary>
        public PicturePath picturesPath;
        public DateTime endDate;
        public string tooltip;
        public bool isVipOnly;
        public string effectType;
        public AircraftDetails aircraftDetails;
    }
}
