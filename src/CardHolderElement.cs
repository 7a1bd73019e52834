using APIJSON.SHOP.CARDHOLDER;
using UnityEngine;

// A card pack of the old shop's card holder category (CardHolderCat): shows the pack that the last card holder
// answer lists at its index, and gives its picture to the detail panel.
public class CardHolderElement : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel priceLabel;
	public UITexture packTexture;

	public CardHolder cardHolder;

	public void Initialize(int index)
	{
		cardHolder = CardHolderList.Instance.cardHolderList[index];
		titleLabel.text = cardHolder.title;
		priceLabel.text = cardHolder.isFree
			? I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Free")
			: AMTools.AddCurrencyAndFormat(cardHolder.isDiscount ? cardHolder.discountAmount : cardHolder.amount, ":tc:");
	}

	public Texture GetTexture()
	{
		return packTexture.mainTexture;
	}
}
