/*
 * Fills one skin tile of the livery shop: Init keeps the Skin, shows its name and picture, and
 * picks the button text from whether the skin can already be applied, is offered free to this
 * player, costs nothing, or is on promotion; SwitchToApply later relabels the button once the skin
 * has been bought.
 */
using UnityEngine;
using APIJSON.SKINSSHOP;
using I2.Loc;

public class AircraftBuyingSkin : MonoBehaviour {

	public UILabel name;
	public UITexture texture;
	public UILabel possessedLabel;
	public UILabel buyLabel;
	public UILabel promoLabel;
	public UILabel promoRealPriceLabel;
	public UIEventTrigger buyButton;
	public UIEventTrigger background;

	[HideInInspector]
	public Skin skin;

	/// <summary>
	/// The checks run in order, so a price of 0 gets the BuyFree text before isFree or promotion
	/// are looked at; with price 500 and isFree true, the real price label reads 500 and the promo
	/// label shows the Buy text with #VALUE replaced by 0.
	/// </summary>
	public void Init (Skin skin, bool isFree) {
		this.skin = skin;

		// Texts
		name.text = skin.name;

		// Images
		AMTools.LoadTexture (skin.picture.GetDefaultResolution (), texture, true);

		if(skin.canBeApplied) {
			possessedLabel.gameObject.SetActive(true);
			possessedLabel.text = LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Possessed");
			buyLabel.text 		= LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Apply");
		} else {
			buyLabel.gameObject.SetActive (!isFree);
			promoLabel.gameObject.SetActive(isFree);

			if (skin.price == 0)
				buyLabel.text 			= LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/BuyFree");
			else if (isFree) {
				promoRealPriceLabel.text 	= skin.price.ToString();
				promoLabel.text 			= LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Buy").Replace("#VALUE", "0");
			} else if (skin.isPromo) {
				buyLabel.text 		= LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Buy").Replace("#VALUE", skin.promotionalPrice.ToString());
			} else {
				buyLabel.text 		= LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Buy").Replace("#VALUE", skin.price.ToString());
			}

			possessedLabel.gameObject.SetActive(false);
		}
	}

	// Switch to apply state after have bought a skin
	public void SwitchToApply() {
		// Only the text changes here; the possessed label stays hidden and the click handler is
		// rebound separately by the popup.
		buyLabel.text = LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Apply");
	}
}
