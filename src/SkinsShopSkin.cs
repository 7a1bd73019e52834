/*
 * Sets up one skin item in a shop grid from the skin data. Init stores the skin, loads its name
 * and picture, and makes presses on the container look like presses on the buy button. It then
 * sets up the market button and shows either the owned state, through Buy and the market status
 * labels, or the price labels. Buy switches the item to its owned look and removes the click
 * handlers from both the buy button and the container.
 */
using System;
using UnityEngine;

/// <summary>
/// Skin item of the SkinsShop available in the UIGrids of the SkinsShopUpdater
/// </summary>
public class SkinsShopSkin : MonoBehaviour
{
    /// <summary>
    /// The new modifier hides the inherited Component.name with this label field.
    /// </summary>
    public new UILabel name;
    public UILabel mark;
    public UITexture texture;
    public UILabel possessedLabel;
    public UILabel buyLabel;
    public UILabel promoLabel;
    public UILabel promoRealPriceLabel;
    public UILabel marketLabel;
    public UIEventTrigger buyButton;
    public UIEventTrigger marketButton;
    public UIEventTrigger containerButton;
    public UIEventTrigger deleteButton;

    public GameObject refusedMarketLabel;
    public GameObject submittedMarketLabel;
    public UIEventTrigger marketHelpButton;
    public GameObject bigLine;

    /// <summary>
    /// Init sets this field, and it is hidden in the inspector.
    /// </summary>
    [HideInInspector]
    public APIJSON.SKINSSHOP.Skin skin;

    public void Init(APIJSON.SKINSSHOP.Skin skin, bool isFree)
    {
        // Store information
        this.skin = skin;

        // Set name
        this.name.text = skin.name;

        AMTools.LoadTexture(skin.picture.GetDefaultResolution(), texture, true);

        // Add press event
        EventDelegate.Add(this.containerButton.onPress, new EventDelegate.Callback(this.OnPressContainer));
        // Drag start also resets the button to normal, so scrolling the grid does not leave it
        // looking pressed.
        EventDelegate.Add(this.containerButton.onRelease, new EventDelegate.Callback(this.OnReleaseContainer));
        EventDelegate.Add(this.containerButton.onDragStart, new EventDelegate.Callback(this.OnReleaseContainer));

        if (skin.canBeSubmittedToMarket)
        {
            marketLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/SendToMarket").Replace("#PRICE",skin.submitToMarketPrice.ToString());
        }
        else
        {
            // Skins that cannot be submitted to the market get no market button.
            marketButton.gameObject.SetActive(false);
        }

        if(skin.canBeApplied)
        {
            // Owned skins take the owned look first, then at most one market status label; any
            // status containing "refused" wins over "submitted".
            Buy();

            if (skin.status.Contains("refused"))
            {
                refusedMarketLabel.SetActive(true);
                return;
            }
                

            if (skin.status == "submitted")
            {
                submittedMarketLabel.SetActive(true);
                return;
            }
        }
        else
        {
            // With isFree true, a price of 200 and no promo, the promo label shows and the buy
            // label hides; a price of 0 or a promo always uses the buy label.
            buyLabel.gameObject.SetActive(!(isFree && skin.price != 0 && !skin.isPromo));
            promoLabel.gameObject.SetActive(isFree && skin.price != 0 && !skin.isPromo);

            if (skin.price == 0)
            {
                buyLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/BuyFree");
            }
            else if (skin.isPromo)
            {
                // The shortfall is the promotional price minus the coins held, truncated to int,
                // and it goes negative when the player can afford the skin.
                ResourcesUpdater.MissingAmcoinsToBuy = (int)(skin.promotionalPrice - ResourcesUpdater.amCoins);
                buyLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Buy").Replace("#VALUE", skin.promotionalPrice.ToString());
            }
            else
            {
                if(isFree) {
                    // For a free item, the real price is shown beside a buy value of 0.
                    promoRealPriceLabel.text = skin.price.ToString();
                    promoLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Buy").Replace("#VALUE", "0");
                }
                else
                {
                    ResourcesUpdater.MissingAmcoinsToBuy = (int)(skin.price - ResourcesUpdater.amCoins);
                    buyLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Buy").Replace("#VALUE", skin.price.ToString());
                }
            }

            // Unowned items never show the possessed label.
            possessedLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clearing onClick on both triggers leaves the item with no click handlers and then relabels
    /// the buy button as apply.
    /// </summary>
    public void Buy()
    {
        // Clear the callbacks of the buyButton
        buyButton.onClick.Clear();

        // Clear the callbacks of the containerButton
        containerButton.onClick.Clear();

        // Set the possessedLabel
        possessedLabel.gameObject.SetActive(true);
        possessedLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Possessed");

        // Set the buyLabel to "Apply"
        buyLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/SkinsShopSkinPrefab/Apply");
    }

    /// <summary>
    /// Simulate a press in the buyButton
    /// </summary>
    public void OnPressContainer()
    {
        // Drives the buy button's UIButton state directly, so the container gives the same pressed
        // visual feedback.
        this.buyButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Pressed, false);
    }

    /// <summary>
    /// Simulate a release in the buyButton
    /// </summary>
    public void OnReleaseContainer()
    {
        this.buyButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, false);
    }
}
