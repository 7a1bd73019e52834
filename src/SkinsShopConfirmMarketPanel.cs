/*
 * Fills and shows a confirmation dialog for submitting a skin to the market, using labels, tweens
 * and the texture inherited from SkinsShopConfirmPanel. Open puts the skin's market price in place
 * of #PRICE in the localized title and button text, loads the skin picture, then plays the panel
 * and plane tweens.
 */
using UnityEngine;

using I2.Loc;

/// <summary>
/// Confirm panel for send a skin from plane to the market.
/// </summary>
public class SkinsShopConfirmMarketPanel : SkinsShopConfirmPanel
{

    public UILabel title;
    public UILabel earnings;
    public UILabel unlock;

    /// <summary>
    /// Declared with new, so a call made through a SkinsShopConfirmPanel reference runs the base
    /// Open instead.
    /// </summary>
    public new void Open(APIJSON.SKINSSHOP.Skin skin, string aircraftName, bool isFreePainter)
    {
        title.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/ConfirmMarketPanel/Title").Replace("#PRICE", skin.submitToMarketPrice + " :amcoin:");
        earnings.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/ConfirmMarketPanel/Earnings");
        confirmButtonLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/ConfirmMarketPanel/ConfirmButton").Replace("#PRICE",skin.submitToMarketPrice.ToString());
        backButton.gameObject.SetActive(true);
        earnings.gameObject.SetActive(true);

        // Rewinds the plane tween so it plays from the start on every open.
        planeTweenScale.ResetToBeginning();
        errorLabel.text = "";

        if (skin.canBeApplied)
        {
            unlock.gameObject.SetActive(false);
        }

        AMTools.LoadTexture(skin.picture.GetDefaultResolution(), skinTexture, true);

        // Show panel
        gameObject.SetActive(true);
        tween.PlayForward();
        planeTweenScale.PlayForward();
    }
}
