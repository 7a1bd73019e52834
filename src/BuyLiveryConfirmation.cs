/*
 * Confirmation popup for a livery. The private Init fills the picture and the title shared by both
 * uses and makes the second button close the popup. InitBuy or InitSendToMarket then writes the
 * localized prompt with its price and sets the confirm action. InitBuy can also show a market
 * button, priced from the skin's submitToMarketPrice.
 */
using System.Linq;
using APIJSON.SKINSSHOP;
using Helper;
using I2.Loc;
using UnityEngine;

public class BuyLiveryConfirmation : ConfirmationPopup
{
    [SerializeField] private UILabel _liveryName;
    [SerializeField] private UITexture _liveryTexture;
    [SerializeField] private UIButton _purchaseButton;
    [SerializeField] private UIButton _marketButton;
    [SerializeField] private UILabel _marketLabel;

    private void Init(Skin skin)
    {
        WebTextureHelper.Instantiate(skin.picture.GetDefaultResolution(), _liveryTexture).Load();
        // The title is the model name, a slash, then the skin name. The model is found by matching
        // skin.aircraftListId against the model ids.
        var modelName = LoadingHandler.Models.modelList.FirstOrDefault(x => x.id == skin.aircraftListId).name;
        _liveryName.text = modelName + " / " + skin.name;
        SetAction2(Close);
    }
    
    public void InitBuy(Skin skin, bool sendToMarket, EventDelegate.Callback purchaseAction, EventDelegate.Callback marketAction = null, bool isFree = false)
    {
        Init(skin);
        var modelName = LoadingHandler.Models.modelList.FirstOrDefault(x => x.id == skin.aircraftListId).name;
        // A free purchase shows a price of 0 instead of skin.price.
        ContentLabel.text = LocalizationManager.GetTermTranslation("Popup/BuyLiveryConfirmation/Confirm").Replace("#PRICE", (isFree ? 0 : skin.price).AddCurrencyAndFormat(":amc:")).Replace("#MODEL", modelName);
        SetAction1(purchaseAction);
        _marketButton.gameObject.SetActive(sendToMarket);
        // The old handlers are cleared before the optional add, so reusing the popup does not
        // stack callbacks from earlier calls.
        _marketButton.onClick.Clear();
        _marketLabel.text = LocalizationManager.GetTermTranslation("Popup/BuyLiveryConfirmation/SendToMarket").Replace("#PRICE", (skin.submitToMarketPrice).AddCurrencyAndFormat(":amc:"));
        if (marketAction != null)
            _marketButton.onClick.Add(new EventDelegate(marketAction));
    }
    
    public void InitSendToMarket(Skin skin, EventDelegate.Callback sendAction)
    {
        Init(skin);
        ContentLabel.text = LocalizationManager.GetTermTranslation("Popup/SendToMarketConfirmation/Confirm").Replace("#PRICE", (skin.submitToMarketPrice).AddCurrencyAndFormat(":amc:"));
        SetAction1(sendAction);
        _marketButton.gameObject.SetActive(false);
    }

}
