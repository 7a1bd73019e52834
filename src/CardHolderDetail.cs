using APIJSON.SHOP.CARDHOLDER;
using UnityEngine;

// The detail panel of a card pack in the old shop's card holder category: shows the pack and buys it on the server
// (free packs cost nothing; otherwise travel cards, checked before sending). CardHolderCat handles the answer.
public class CardHolderDetail : MonoBehaviour
{
	public UITexture packTexture;
	public UILabel titleLabel;
	public UILabel priceLabel;
	public UIButton buyButton;

	private CardHolder _cardHolder;

	public void OpenPopup(Texture texture, CardHolder cardHolder)
	{
		_cardHolder = cardHolder;
		packTexture.mainTexture = texture;
		titleLabel.text = cardHolder.title;
		priceLabel.text = cardHolder.isFree
			? I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Free")
			: AMTools.AddCurrencyAndFormat(Price, ":tc:");
		buyButton.onClick.Clear();
		EventDelegate.Add(buyButton.onClick, Buy);
		gameObject.SetActive(true);
	}

	private int Price => _cardHolder.isDiscount ? _cardHolder.discountAmount : _cardHolder.amount;

	private void Buy()
	{
		if (!_cardHolder.isFree && ResourcesUpdater.travelCards < Price)
		{
			MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.TravelCards, Price - ResourcesUpdater.travelCards);
			return;
		}
		gameObject.SetActive(false);
		AM.API.Shop.SendCardHolderBuyRequest(_cardHolder.id);
	}
}
