/*
 * Shows a confirmation popup for one shop skin and fills it from the skin data each time it opens.
 * Open resets the widgets, then sets the name, picture, availability text and unlock button label,
 * and plays the fade and scale tweens. While choosing the price label it writes the coin shortfall
 * into the shared ResourcesUpdater.MissingAmcoinsToBuy. A market button closes this panel and
 * opens skinsShopUpdater.confirmMarketPanel with the same arguments. Closing runs a coroutine that
 * may wait first, then fades out and deactivates the object; HideButtons hides the confirm and
 * back buttons until the next Open.
 */
using System;
using System.Collections;
using UnityEngine;

using I2.Loc;

/// <summary>
/// Confirm panel for select a skin from the feature SkinsShop
/// </summary>
public class SkinsShopConfirmPanel : MonoBehaviour
{
    public SkinsShopUpdater skinsShopUpdater;
    public TweenAlpha tween;
    public TweenScale planeTweenScale;
    public UILabel skinName;
    public UITexture skinTexture;
    public UILabel confirmButtonLabel;
    public UILabel confirmButtonPromoLabel;
    public UILabel confirmButtonPromoRealPriceLabel;
    public UILabel marketButtonLabel;
    public UIEventTrigger confirmButton;
    public UIEventTrigger backButton;
    public UIEventTrigger marketButton;
    public UILabel DescriptionLabel;
    public UILabel availableLabel;
    public UILabel errorLabel;

    public void Start()
    {
        // The back handler is registered only once here, and the panel starts hidden until Open
        // activates it.
        EventDelegate.Add(backButton.onClick, Close);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Fill the data with the service
    /// </summary>
    /// <param name="skin"></param>
    /// <param name="aircraftName"></param>
    /// <param name="isFreePainter"></param>
    public void Open(APIJSON.SKINSSHOP.Skin skin, string aircraftName, bool isFreePainter)
    {
        // These are turned back on because HideButtons may have hidden confirm and back during an
        // earlier open.
        DescriptionLabel.gameObject.SetActive(true);
        confirmButton.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
        availableLabel.gameObject.SetActive(true);

        // Resetting the scale tween makes every open replay the scale animation from its first
        // frame.
        planeTweenScale.ResetToBeginning();
        // Clears any error text left from the previous open.
        errorLabel.text = "";

        skinName.text = skin.name;

        // Initialize marketButton
        if (marketButton != null)
        {
            // The market button shows only when the skin's from value equals the player's id,
            // compared as strings.
            marketButton.gameObject.SetActive(skin.from == API_AM_Info._id_player.ToString());

            // Set button's label
            if (marketButton.gameObject.activeSelf)
            {
                marketButtonLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/ConfirmPanel/SendMarketButton").Replace("#PRICE", skin.submitToMarketPrice + " :amcoin:");
                // Clearing before adding keeps repeated opens from stacking callbacks that hold an
                // older skin.
                marketButton.onClick.Clear();
                EventDelegate.Add(marketButton.onClick, new EventDelegate.Callback(() => { OpenMarketConfirmPanel(skin, aircraftName, isFreePainter); }));
            }
        }

        // Textures
        AMTools.LoadTexture(skin.picture.GetDefaultResolution(), skinTexture, true);


        // Set skin label
        if (aircraftName != null && aircraftName != "")
        {
            // A null or empty aircraftName falls through to the generic aircraft text.
            availableLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/ConfirmPanel/Available").Replace("#NAME", aircraftName);
        }
        else
        {
            availableLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/ConfirmPanel/GenericAircraft");
        }


        // Set buy getButton label
        confirmButtonLabel.gameObject.SetActive(true);
        // The promo label stays hidden unless the free-painter branch below turns it on.
        confirmButtonPromoLabel.gameObject.SetActive(false);
        if (skin.price == 0)
        {
            confirmButtonLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/ConfirmPanel/UnlockButtonFree");
        }
        else if (skin.isPromo)
        {
            // The shortfall is the price minus the coins held, truncated to int: a price of 150
            // with 100 coins gives 50, and holding more coins than the price gives a negative
            // value.
            ResourcesUpdater.MissingAmcoinsToBuy = (int)(skin.promotionalPrice - ResourcesUpdater.amCoins);
            confirmButtonLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/ConfirmPanel/UnlockButton").Replace("#VALUE", skin.promotionalPrice.ToString());
        }
        else
        {
            // For a free painter, the promo label shows the real price next to an unlock value of
            // 0 in place of the normal label.
            confirmButtonLabel.gameObject.SetActive(!isFreePainter);
            confirmButtonPromoLabel.gameObject.SetActive(isFreePainter);

            if (isFreePainter)
            {
                confirmButtonPromoRealPriceLabel.text = skin.price.ToString();
                confirmButtonPromoLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/ConfirmPanel/UnlockButton").Replace("#VALUE", "0");
            }
            else
            {
                ResourcesUpdater.MissingAmcoinsToBuy = (int)(skin.price - ResourcesUpdater.amCoins);
                confirmButtonLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupSkinsShop/ConfirmPanel/UnlockButton").Replace("#VALUE", skin.price.ToString());
            }
        }

        // Show panel
        gameObject.SetActive(true);
        tween.PlayForward();
        planeTweenScale.PlayForward();
    }

    public void OpenMarketConfirmPanel(APIJSON.SKINSSHOP.Skin skin, string aircraftName, bool isFreePainter)
    {
        // Close only starts a coroutine, so the market panel opens at once while this one fades
        // out.
        Close();
        skinsShopUpdater.confirmMarketPanel.Open(skin, aircraftName, isFreePainter);
    }

    /// <summary>
    /// Start close routine with error style
    /// </summary>
    /// <param name="isError"></param>
    public void CloseWithArgs(bool isError)
    {
        // Passing wait as true adds a delay before the fade: 2 seconds when isError is true, 1
        // second otherwise.
        StartCoroutine(CloseRoutine(isError, true));
    }

    /// <summary>
    /// Start close routine
    /// </summary>
    public void Close()
    {
        // Both flags are false, so the fade starts with no delay.
        StartCoroutine(CloseRoutine(false, false));
    }

    /// <summary>
    /// Close routine with or without error style
    /// </summary>
    /// <param name="isError"></param>
    /// <returns></returns>
    public IEnumerator CloseRoutine(bool isError, bool wait)
    {
        if (isError)
        {
            yield return new WaitForSeconds(2f);
        }
        // No error, simulate loading indicator one more second
        else if (wait)
        {
            yield return new WaitForSeconds(1.0f);
        }

        tween.PlayReverse();
        // Waiting the fade's duration before deactivating lets the reverse alpha tween finish
        // playing.
        yield return new WaitForSeconds(tween.duration);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only confirm and back are hidden; Open turns them on again.
    /// </summary>
    public void HideButtons()
    {
        confirmButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
    }
}
