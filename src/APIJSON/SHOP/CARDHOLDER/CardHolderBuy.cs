/*
 * Purchase response listing the activated bonuses in two arrays of BonusesActivated.
 */
using APIJSON.GLOBAL;

namespace APIJSON.SHOP.CARDHOLDER
{
    [System.Serializable]
    public class CardHolderBuy : BaseMessage
    {
        public BonusesActivated[] bonusesActivated;
        public BonusesActivated[] gift20BonusesActivated;
    }

    [System.Serializable]
    public class BonusesActivated
    {
        public int id;
        public CardRarity rarity;
        public int displayOrder;
        public string effectType;
        public string label;
        public string labelShort;
        /// <summary>
        /// Unlike CardHolderBonus, this field has no initializer, so aircraftPath starts null when
        /// the object is built with new.
        /// </summary>
        public string aircraftPath;
        public string tooltip;
        public string slug;
        /// <summary>
        /// Fully qualified because Skin lives in APIJSON.BFA_SKINS, which this file does not
        /// import.
        /// </summary>
        public APIJSON.BFA_SKINS.Skin skin;
    }
}
