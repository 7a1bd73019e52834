/*
 * Runs one selectable livery tile in the livery choice list. Init loads the skin picture and shows
 * its name and price state. It also copies the id, name, picture path, price and unlock flag into
 * read-only properties for whatever owns the list. Awake makes sure the shared session texture
 * cache list exists before any tile is used. Select shows or hides the highlight and the buy
 * checkbox together.
 */
using Helper;
using UnityEngine;

public class AircraftPurchaseLivery : MonoBehaviour
{
    public int id { get; private set; }
    public string skinName { get; private set; }
    public string path { get; private set; }
    public int price { get; private set; }
    public bool isUnlocked { get; private set; }
    public bool isFreePainter { get; private set; }
    
    public UITexture skinTexture;
    public UILabel nameLabel;
    public UILabel priceLabel;
    public UILabel crossedPriceLabel;

    public GameObject freeBackground;
    public GameObject paidBackground;

    public GameObject selectedSprite;

    public UIButton button;
    public UIButton buttonCheck;
    public GameObject buyCheckbox;

    public LoadWithoutClippingHelper loadWithoutClippingHelper;

    private TextureData _textureData;

    private void Awake()
    {
        CheckAndInitCache();
    }

    /// <summary>
    /// Static and shared by every tile, so the list is created only by the first tile that finds it
    /// null.
    /// </summary>
    private static void CheckAndInitCache()
    {
        if (CacheHandler.SessionTextureCache == null)
        {
            CacheHandler.SessionTextureCache = new System.Collections.Generic.List<TextureData>();
        }
    }
    
    public void Init(APIJSON.SKINSSHOP.Skin skin, bool isFreePainter)
    {
        WebTextureHelper textureHelper = WebTextureHelper.Instantiate(skin.picture.GetDefaultResolution(), skinTexture);
        textureHelper.Load();

        nameLabel.text = skin.name;
        SetPrice(skin, isFreePainter);

        id = skin.id;
        skinName = skin.name;
        // The same default-resolution path is used for the texture and stored in path, so the
        // stored path points at the image shown here.
        path = skin.picture.GetDefaultResolution();
        price = skin.price;
        isUnlocked = skin.canBeApplied;
    }

    private void SetPrice(APIJSON.SKINSSHOP.Skin skin, bool isFreePainter)
    {
        // Stored even when the skin turns out to be free, so the property always reflects the last
        // Init.
        this.isFreePainter = isFreePainter;
        
        // A skin is shown as free when its price is 0 or it can already be applied; the price
        // labels are left untouched in that case. For a paid skin, a free painter sees 0 with the
        // real price crossed out: price 30 gives "#VALUE" = "0" and "30 :amc:" crossed. Other
        // players see the unlock text with 30.
        if (skin.price == 0 || skin.canBeApplied)
        {
            freeBackground.SetActive(true);
            paidBackground.SetActive(false);
        }
        else
        {
            if (isFreePainter)
            {
                priceLabel.text =
                    I2.Loc.LocalizationManager.GetTermTranslation(
                            "Popup/PopupAircraftPurchaseLiveryChoice/Unlock")
                        .Replace("#VALUE", "0");
                
                crossedPriceLabel.text = skin.price + " :amc:";
                crossedPriceLabel.gameObject.SetActive(true);
            }
            else
            {
                priceLabel.text =
                    I2.Loc.LocalizationManager.GetTermTranslation(
                            "Popup/PopupAircraftPurchaseLiveryChoice/Unlock")
                        .Replace("#VALUE", skin.price.ToString());
            }
        }
    }

    public void Select(bool state)
    {
        selectedSprite.SetActive(state);
        buyCheckbox.SetActive(state);
    }
    
    public void EndLoading()
    {
        loadWithoutClippingHelper.ShowWidgets();
    }
}
