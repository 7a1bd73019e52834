/*
 * Sell-hub confirmation popup: shows the localized total sell price, tracks which hub is selected
 * in the new-hub selector, and shows that hub's country flag.
 */
using APIJSON.BFA_HUBS;
using I2.Loc;
using System.Linq;
using UnityEngine;

public class SellHubPopup : MicroPopup
{
	[Header("SellHub Popup")]
	[SerializeField]
	private UILabel _sellHubCostLabel;

	[SerializeField]
	private UITexture _sellHubFlag;

	[SerializeField]
	private NewHubSelector _newHubSelector;

	private int _hubToMoveId;
	public int HubToMoveId => _hubToMoveId;

	public void Init(int hubId, long totalSellPrice)
	{
		_newHubSelector.Init(hubId);
		// Replaces the "#PRICE" token with the price formatted with separators.
		_sellHubCostLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupNetworkHubList/SellHubPanel/ValidationButton").Replace("#PRICE", AMTools.FormatNumberWithSeparator(totalSellPrice));
		UpdateHubToMove();
	}

	public void OnNewHubSelected()
	{
		UpdateHubToMove();
	}

	private void UpdateHubToMove()
	{
		// With no selection, the previous id and flag stay as they were.
		if (_newHubSelector.SelectedData != null)
		{
			_hubToMoveId = _newHubSelector.SelectedData.id;
			Helper.WebTextureHelper.Instantiate(LoadingHandler.Hubs.hubList.FirstOrDefault(hub => hub.id == _newHubSelector.SelectedData.id).airport.country.flagPath, _sellHubFlag).Load();
		}
	}
}
