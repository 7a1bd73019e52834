/*
 * Card holder catalog: CardHolderList carries CardHolder offers, active bonuses and a points
 * total, and publishes its latest instance through a static field. Each CardHolder converts two of
 * its wrapper dates to System.DateTime through AMTools on request.
 */
using System;
using APIJSON.GLOBAL;
using DateTime = APIJSON.GLOBAL.DateTime;

namespace APIJSON.SHOP.CARDHOLDER
{
    [Serializable]
    public class CardHolderList : BaseMessage
    {
        public CardHolder[] cardHolderList;
        public CurrentBonus[] currentBonuses;
        public int currentPointsGift;
        
        /// <summary>
        /// Shared static reference that every constructor call overwrites and nothing here clears,
        /// so it points at the most recently constructed list.
        /// </summary>
        public static CardHolderList Instance;

        public CardHolderList()
        {
            Instance = this;
        }
    }

    [Serializable]
    public class CardHolder
    {
        public int id;
        public string title;
        public bool canBeFree;
        public bool isFree;
        public DateTime freeAfterDate;
        public bool isDiscount;
        public DateTime discountUntil;
        public int amount;
        public int discountAmount;
        public CardByRarity[] minCardNbByRarity;
        public CardHolderBonus[] bonusList;
        public CardHolderBonus[] bonusExample;
        public int pointsGift20;
        public bool isAvailable;
        public DateTime availableAfterDate;
        public int waitingTimeForFree;

        /// <summary>
        /// Reads freeAfterDate.date, so a null wrapper throws NullReferenceException;
        /// availableAfterDate has no such getter.
        /// </summary>
        public System.DateTime GetFreeAfterDate()
        {
            return AMTools.GetDateTime(freeAfterDate.date);
        }
        public System.DateTime GetDiscountUntil()
        {
            return AMTools.GetDateTime(discountUntil.date);
        }
    }

    [Serializable]
    public class CardHolderBonus
    {
        public int id;
        public CardRarity rarity;
        public int displayOrder;
        public string effectType;
        public string label;
        public string labelShort;
        /// <summary>
        /// Starts as an empty string rather than null for any instance built with new.
        /// </summary>
        public string aircraftPath = string.Empty;
        public string tooltip;
        public string slug;
    }

    [Serializable]
    public class CardByRarity
    {
        public CardRarity rarity;
        public int nbCard;
    }
}
