/*
 * Shop value types: Offer describes one purchasable item with an optional Promo and a Content
 * breakdown of amounts, and CurrentBonus describes a bonus in effect. Their dates are the aliased
 * string wrappers.
 */
using System;
using APIJSON.GLOBAL;
using DateTime = APIJSON.GLOBAL.DateTime;

namespace APIJSON.SHOP
{
    [Serializable]
    public class CurrentBonus
    {
        public string label;
        public string picturePath;
        public DateTime endDate;
        public int remainingCount;
        public string bonusEffectType;
        public bool isRealTime;
    }

    [Serializable]
    public class Offer
    {
        public string offerType;
        public string name;
        public string description;
        public double price;
        public string picturePath;
        public Promo promo;
        public Content content;
        /// <summary>
        /// Initializers make any Offer built with new start with id -1 and an empty sku.
        /// </summary>
        public int id = -1;
        public string sku = string.Empty;
    }

    [Serializable]
    public class Promo
    {
        /// <summary>
        /// Promo keeps its own price next to Offer.price; nothing here chooses between them.
        /// </summary>
        public double price;
        public DateTime startDate;
        public DateTime endDate;
    }

    [Serializable]
    public class Content
    {
        /// <summary>
        /// All amounts are double, including counts of days.
        /// </summary>
        public double dollarAmount;
        public double researchDollarAmount;
        public double amCoinsAmount;
        public double amCoinsDiscountAmount;
        public double travelCardsAmount;
        public double travelCardsDiscountAmount;
        public double ticketsAmount;
        public double ticketsDiscountAmount;
        public double amPlusDays;
        public double amPlusDiscountDays;
    }
}
