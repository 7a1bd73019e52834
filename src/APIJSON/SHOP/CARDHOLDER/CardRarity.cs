namespace APIJSON.SHOP.CARDHOLDER
{
    // A card's rarity as the server sends it (CardHolderBonus.rarity, CardByRarity.rarity), from the most common up.
    public enum CardRarity
    {
        Common,
        Bronze,
        Silver,
        Gold
    }
}
