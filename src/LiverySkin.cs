/*
 * One skin cell in the skins grid. Init loads the picture, sets the label to the model name, " /",
 * a newline and the skin name, and wires the apply button. SetPurchase then shows the purchased
 * state or the purchase button. When the skin can be applied, the purchased marker and style are
 * shown and the purchase button is hidden. Otherwise the purchase button is shown with the action
 * and the price. GetPrice formats the price with the ":amc:" currency tag, and the base version
 * ignores freeLiveries.
 */
using System;
using System.Linq;
using APIJSON.BFA_MODEL;
using APIJSON.SKINSSHOP;
using Helper;
using I2.Loc;
using UnityEngine;

public class LiverySkin : ListElement {
	[SerializeField] private UITexture _texture;
	[SerializeField] private UILabel _name;
	[SerializeField] private UISpriteStyleApplier _backgroundStyleApplier;
	[SerializeField] private UISpriteStyleData _purchasedStyle;
	[UnityEngine.Header("Purchase")]
	[SerializeField] private UIButton _purchaseButton;
	[SerializeField] private UIButton _applyButton;
	[SerializeField] protected UILabel _priceLabel;
	[SerializeField] private GameObject _purchased;

	internal virtual void Init(Skin skin, int freeLiveries, EventDelegate.Callback purchaseAction,
		EventDelegate.Callback applyAction, EventDelegate.Callback sendToMarketAction = null)
	{
		WebTextureHelper.Instantiate(skin.picture.GetDefaultResolution(), _texture, null).Load(1f, true, null);
		// The model name is looked up in LoadingHandler's model list by the skin's aircraftListId.
		_name.text = LoadingHandler.Models.modelList.FirstOrDefault(x => x.id == skin.aircraftListId).name + " /"
		             + Environment.NewLine + skin.name;
		_applyButton.onClick.Add(new EventDelegate(applyAction));
		SetPurchase(skin.canBeApplied, skin.price, freeLiveries, purchaseAction);
	}

	void SetPurchase(bool canBeApplied, int price, int freeLiveries, EventDelegate.Callback action)
	{
		// canBeApplied returns early, so neither the purchase action nor the price label is set.
		if (canBeApplied)
		{
			_purchased.SetActive(true);
			_purchaseButton.gameObject.SetActive(false);
			_backgroundStyleApplier.SetStyle(_purchasedStyle);
			return;
		}

		_purchased.SetActive(false);
		_purchaseButton.gameObject.SetActive(true);
		_purchaseButton.onClick.Add(new EventDelegate(action));
		_priceLabel.text = GetPrice(price, freeLiveries);
	}

	/// <summary>
	/// Virtual so subclasses can build the price text, for example from freeLiveries.
	/// </summary>
	protected virtual string GetPrice(int price, int freeLiveries)
	{
		return AMTools.AddCurrencyAndFormat(price, ":amc:");
	}
}
