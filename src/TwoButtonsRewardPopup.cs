/*
 * A reward popup with a second button whose label and callback are set here before the remaining
 * setup is handed to the base Init.
 */
using System.Collections;
// using Rewards; (a namespace of a newer version; nothing in this file uses it)
using UnityEngine;
using UnityEngine.UI;

public class TwoButtonsRewardPopup : BigRewardPopup
{
    [SerializeField] private UIButton _button2;
    [SerializeField] private UILabel  _buttonLabel2;

    public UIButton Button2 => _button2;

    public void Init(string title, string description, string spritePath, string buttonText, bool buttonArrowVisible, string buttonText2, string footerButtonText, EventDelegate.Callback callback, EventDelegate.Callback footerButtonCallback, EventDelegate.Callback button2Callback)
    {
        _buttonLabel2.text = buttonText2;
        // Clearing first means repeated Init calls leave exactly one callback on the second
        // button.
        _button2.onClick.Clear();
        _button2.onClick.Add(new EventDelegate(button2Callback));
        // The base Init receives the dollar currency with an amount of zero.
        Init(title, description, spritePath, buttonText, buttonArrowVisible, callback, CurrenciesParticlesManagement.CurrencyType.Dollars, 0,
            footerButtonText, footerButtonCallback);
    }
    
    // Methods used in prefab
    public void GoToBuyPlanePopup()
    {
        // Opens the purchase transition with only the type set, with no hub or route.
        RewardPopupManager.CloseTwoButtonsReward();

        Hashtable param = new Hashtable();
        param.Add("type", "buy");
        PopupOpener.HashOpenAircraftPurchaseTransitionPopup(param);
    }
}
