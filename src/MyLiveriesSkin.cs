/*
 * One row of the own-liveries grid, extending LiverySkin with market and delete controls. Init
 * stores the skin and passes the shared callbacks to the base. It then shows the sell button
 * according to ownership and eligibility, and wires the sell and delete buttons. GetPrice shows
 * "Free" while free liveries remain.
 */
using System;
using APIJSON;
using UnityEngine;
using APIJSON.GLOBAL;
using APIJSON.SKINSSHOP;

public class MyLiveriesSkin : LiverySkin
{
    [Header("Market")]
    [SerializeField]
    UIButton _sellOnMarketButton;

    [SerializeField]
    UILabel _sellOnMarketPrice;

    [SerializeField]
    GameObject _soldOnMarket;

    [SerializeField]
    UIButton _marketStatusButton;

    [SerializeField]
    UILabel _marketStatusLabel;

    [SerializeField]
    UISpriteStyleApplier _marketStatusStyleApplier;

    [SerializeField]
    UISpriteStyleData _disabledStyle;

    [Header("Delete")]
    [SerializeField]
    UIButton _deleteButton;

    private Skin _skin;

    /// <summary>
    /// Compares the skin's from string with the current player id as a string. This needs _skin to
    /// be set, which Init does first.
    /// </summary>
    private bool IsMyLivery { get { return _skin.from.Equals(API_AM_Info._id_player.ToString());} }

    public void Init(Skin skin, int freeLiveries, EventDelegate.Callback purchaseAction, EventDelegate.Callback applyAction, EventDelegate.Callback sendToMarketAction, EventDelegate.Callback deleteAction)
    {
        // Must come before SetMarket, because IsMyLivery and the delete-button check both read
        // _skin.
        _skin = skin;
        base.Init(skin, freeLiveries, purchaseAction, applyAction, sendToMarketAction);
        SetMarket(IsMyLivery, skin.canBeSubmittedToMarket, skin.submitToMarketPrice, skin.status);
        _sellOnMarketButton.onClick.Add(new EventDelegate(sendToMarketAction));
        _deleteButton.onClick.Add(new EventDelegate(deleteAction));
    }

    private void SetMarket(bool isMyLivery, bool canBeSubmittedToMarket, int submitToMarketPrice, string status)
    {
        // For the player's own livery, the sell button follows canBeSubmittedToMarket and the
        // price is formatted with the ":amc:" currency tag. For other liveries, the sell button
        // and sold marker are both hidden.
        if (isMyLivery)
        {
            _sellOnMarketButton.gameObject.SetActive(canBeSubmittedToMarket);
            _sellOnMarketPrice.text = AMTools.AddCurrencyAndFormat(submitToMarketPrice, ":amc:", false);
        }
        else
        {
            _sellOnMarketButton.gameObject.SetActive(false);
            _soldOnMarket.SetActive(false);
        }
        // Regardless of owner, the delete button is shown only while the skin is not purchased.
        _deleteButton.gameObject.SetActive(!_skin.purchased);
    }

    protected override string GetPrice(int price, int freeLiveries)
    {
        // Any positive count replaces the price with the localized "Free". For example,
        // freeLiveries 2 with price 500 shows "Free".
        if (freeLiveries > 0)
        {
            return I2.Loc.LocalizationManager.GetTermTranslation("BaseTranslation/Free");
        }
        else
        {
            return base.GetPrice(price, freeLiveries);
        }
    }
}
