/*
 * Lists the hubs the player can buy in one country and lets them pick one or request an audit.
 * InitWithParams reads the country from the hash, subscribes OnHubsLoaded, and asks the API for
 * hubs behind a full-screen loader. The handler unsubscribes itself, then shows either an error,
 * an all-purchased panel, or the paged, filtered list. Each item's purchase button opens the recap
 * popup with the country and the hub.
 */
using APIJSON;
using APIJSON.BFA_HUBS;
using APIJSON.COUNTRY;
using APIJSON.HUBS;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Country = APIJSON.COUNTRY.Country;

public class HubPurchaseHubSelection : AMPopupWithBigList<HubPurchaseHubElement, HubToBuyHub, SortableHubToBuyHub>
{
	[SerializeField]
	private ConfirmationPopup _auditConfirmationPopup;

	[SerializeField]
	private GameObject _allHubsAlreadyPurchasedPopup;

	private readonly HubFilterHandler _filter = new HubFilterHandler();

	private Country _country;
	private HubToBuyHub[] _hubs;

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		// The hash must carry a Country under "country", because RequestHub reads its code.
		_country = (Country) hash["country"];

		// The subscription is one-shot: OnHubsLoaded removes itself, so StartAfterReset subscribes
		// again before each new request.
		AM.API.Hubs.OnHubToBuyRequestFinished += OnHubsLoaded;
		SetRetryAction(RequestHub);
		RequestHub();
	}

	void RequestHub()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
		AM.API.Hubs.RequestHubToBuy(_country.code);
	}

	protected override void SetFooter()
	{
		footerStyle = "hub_purchase";
		base.SetFooter();
	}

	private void OnHubsLoaded(HubToBuy hubToBuy)
	{
		AM.API.Hubs.OnHubToBuyRequestFinished -= OnHubsLoaded;

		// A status of 0 marks a failed response. The loader stops, the server error is shown, and
		// closing that error also closes this popup.
		if (hubToBuy.status == 0)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			ErrorPopup.DisplayErrorFromServer(hubToBuy);
			ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
			return;
		}

		_hubs = hubToBuy.hubs;

		if (AMTools.IsNullEmpty(_hubs))
		{
			ShowAllHubsAlreadyPurchased();
		}
		else
		{
			_allHubsAlreadyPurchasedPopup.SetActive(false);
			SetTotalPageCount(_hubs);
			InitializeFilterData(_hubs);
		}

		FullScreenLoader.InfiniteLoader.StaticEndLoading();
	}

	private void ShowAllHubsAlreadyPurchased()
	{
		_allHubsAlreadyPurchasedPopup.SetActive(true);
	}

	protected override void InitNewFilteredItem(KeyValuePair<HubPurchaseHubElement, GameObject> entry, SortableHubToBuyHub hub)
	{
		entry.Key.Init(this, _country, hub.HubToBuy);
		var hubToBuy = hub;
		EventDelegate.Add(entry.Key.PurchaseButton.onClick, () =>
		{
			SelectHubToPurchase(hubToBuy);
		});
	}

	void SelectHubToPurchase(SortableHubToBuyHub hub)
	{
		Hashtable hash = new Hashtable();
		hash.Add("country", _country);
		hash.Add("hub", hub.HubToBuy);
		PopupOpener.HashOpenHubPurchaseRecap(hash, false, false, true, true);
	}

	protected override FilterHandler<SortableHubToBuyHub> GetFilter()
	{
		return _filter;
	}

	protected override SortableHubToBuyHub NewSortableElement(HubToBuyHub hub)
	{
		return new SortableHubToBuyHub(hub);
	}

	public void ShowAuditConfirmationPopup(HubPurchaseHubElement hubPurchaseHubElement)
	{
		_auditConfirmationPopup.Open("BaseTranslation/Audit");
		_auditConfirmationPopup.UpdatePopupContentLabel("MicroPopup/AuditConfirmation/Description");
		// The #PRICE# token in the localized description is replaced by the formatted audit price.
		_auditConfirmationPopup.SetContent(LocalizationManager.GetTermTranslation("MicroPopup/AuditConfirmation/Description").Replace("#PRICE#", AMTools.AddCurrencyAndFormat(hubPurchaseHubElement.AuditPrice)));
		_auditConfirmationPopup.SetAction1(() =>
		{
			RequestAudit(hubPurchaseHubElement);
		});
		_auditConfirmationPopup.SetAction2(_auditConfirmationPopup.Close);
	}

	/// <summary>
	/// Confirm-button path: starts the element's audit request, then closes the confirmation.
	/// </summary>
	void RequestAudit(HubPurchaseHubElement hubPurchaseHubElement)
	{
		hubPurchaseHubElement.RequestAudit();
		_auditConfirmationPopup.Close();
	}

	public override void StartAfterReset()
	{
		base.StartAfterReset();
		Clean();
		AM.API.Hubs.OnHubToBuyRequestFinished += OnHubsLoaded;
		RequestHub();
	}

	/// <summary>
	/// Detaches the filter's listeners when this popup is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		_filter.RemoveListeners();
	}
}
