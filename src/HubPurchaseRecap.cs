/*
 * Shows the recap for buying one hub, which the caller passes in the hash under "hub". It also
 * runs that hub's purchase and its external audit. The base recap calls the overrides for the
 * title, prices and audit gauges, and each of them reads the same _hub. A purchase attaches
 * OnPurchaseRequestFinished, sends the hub's IATA code and detaches the handler when the response
 * arrives. On success it appends the new Hub to the loaded hub list, refreshes the airline,
 * resources and flights, and shows a reward popup with route-creation and plane-purchase actions.
 * After an audit, UpdateLocalElement writes the results into _hub, so the gauges and tax can be
 * redrawn from it.
 */
using APIJSON.AUDIT;
using APIJSON.BFA_HUBS;
using APIJSON.GLOBAL;
using APIJSON.HUBS;
using I2.Loc;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class HubPurchaseRecap : PurchaseRecap
{
	private const string HubRewardContentKey = "MicroPopup/RewardPopup/HubPurchase/Description";

	private HubToBuyHub _hub;

	[Header("Hub purchase specials")]
	[SerializeField]
	private UIGauge _ecoGauge;
	[SerializeField]
	private UIGauge _businessGauge;
	[SerializeField]
	private UIGauge _firstGauge;
	[SerializeField]
	private UIGauge _cargoGauge;

	protected override void GetInfoFromHash(Hashtable hash)
	{
		base.GetInfoFromHash(hash);
		_hub = (HubToBuyHub) hash["hub"];
	}

	protected override string GetRecapTitle()
	{
		return _hub.iata + " - " + _hub.city;
	}

	protected override string GetAirportName()
	{
		return _hub.name;
	}

	protected override int GetCategory()
	{
		return _hub.category;
	}

	protected override float GetRawPrice()
	{
		return _hub.price;
	}

	protected override float GetSubsidies()
	{
		return _hub.subvention;
	}

	protected override double GetFinalPrice()
	{
		return _hub.priceToPay;
	}

	protected override double GetAuditPrice()
	{
		return _hub.externalAuditCost;
	}

	protected override bool AuditIsPaid()
	{
		// A negative economy percentile means the hub has not been audited. For example, eco = -1
		// gives false, and eco = 0 gives true.
		return _hub.auditPercentiles.eco >= 0;
	}

	protected override void SetAuditElements()
	{
		AuditPercentiles auditPercentiles = _hub.auditPercentiles;
		_ecoGauge.SetGaugeFill(auditPercentiles.eco);
		_businessGauge.SetGaugeFill(auditPercentiles.bus);
		_firstGauge.SetGaugeFill(auditPercentiles.first);
		// The tax label is set together with the audit gauges, because UpdateLocalElement fills
		// tax from the audit result.
		_taxLabel.text = AMTools.AddCurrencyAndFormat(_hub.tax);

		// The cargo gauge only shows for airlines with cargo. Otherwise its container is hidden.
		if (AirlineInfo.HasCargo)
			_cargoGauge.SetGaugeFill(_hub.auditPercentiles.cargo);
		else
			HideCargoContainer();
	}

	protected override string GetDescriptionLabel()
	{
		string description = LocalizationManager.GetTermTranslation("Popup/HubPurchaseRecap/Description");
		// This puts the hub's IATA code in place of "#HUB#".
		return description.Replace("#HUB#", _hub.iata);
	}

	protected override string GetPurchaseConfirmationTitleKey()
	{
		return "MenuRoot/HomePage/Transition/Network/HubPurchase";
	}

	protected override string GetPurchaseConfirmationDescriptionKey()
	{
		return "MicroPopup/HubPurchaseRecap/PurchaseConfirmation/Description";
	}

	protected override void RegisterPurchaseAction()
	{
		AM.API.Hubs.OnHubToBuySendFinished += OnPurchaseRequestFinished;
	}

	protected override void Purchase()
	{
		AM.API.Hubs.SendHubToBuy(_hub.iata);
	}

	private void OnPurchaseRequestFinished(HubBuy hubBuy)
	{
		AM.API.Hubs.OnHubToBuySendFinished -= OnPurchaseRequestFinished;
		// The flag is reset as soon as the response arrives, on both the error path and the
		// success path.
		AndroidExit.DoNotClose = false;

		// Any nonzero error code closes the confirmation popup, shows the server error and stops
		// before local state changes.
		if (hubBuy.errorCode != 0)
		{
			_confirmationPopup.Close();
			ErrorPopup.DisplayErrorFromServer(hubBuy);
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			return;
		}

		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		AM.API.Agenda.RequestAgendaEndedObjectives();

		ResourcesUpdater.UpdateResources();

		// Hub update
		var hubList = LoadingHandler.Hubs.hubList.ToList();
		var newHub = new Hub(_hub, hubBuy.hub, hubBuy.inGameDateTime);
		hubList.Add(newHub);

		LoadingHandler.Hubs.hubList = hubList.ToArray();

		AirlineInfo.UpdateHubCount();
		FlightsInit.UpdateFlightsOnce();
		AudioManager.Instance.PlayOneShot("event:/Specials/installation_done");

		string description = LocalizationManager.GetTermTranslation(HubRewardContentKey);
		// The placeholders here are "#IATA" and "#NAME" with no closing #, so only those exact
		// tokens are replaced.
		description = description.Replace("#IATA", _hub.iata).Replace("#NAME", _hub.name);

		RewardPopupManager.ShowRewardPopupWithDelay(
			RewardPopupManager.RewardType.HubPurchase,
			() =>
			{
				// The first action opens route creation from the new hub, and the third action
				// opens plane purchase for it.
				GoToCreateRoutePopup(newHub);
			},
			null,
			() =>
			{
				GoToBuyPlanePopup(newHub);
			},
			"",
			description,
			"",
			true,
			"",
			"",
			"");
	}

	protected override void RegisterAuditCallback()
	{
		AM.API.Audit.OnSendNewHubExternalAuditRequestFinished += OnAuditRequestFinished;
	}

	protected override void SendAudit()
	{
		AM.API.Audit.SendNewExternalAudit(_hub.id.ToString());
	}

	protected override void UnregisterAuditCallback()
	{
		AM.API.Audit.OnSendNewHubExternalAuditRequestFinished -= OnAuditRequestFinished;
	}

	protected override void UpdateLocalElement(BaseMessage auditResult)
	{
		// The base message must be an ExternalAuditHubResult here, or the cast throws.
		AuditWithString audit = ((ExternalAuditHubResult) auditResult).audit;
		_hub.auditPercentiles.eco = audit.demandPercentiles.eco;
		_hub.auditPercentiles.bus = audit.demandPercentiles.bus;
		_hub.auditPercentiles.first = audit.demandPercentiles.first;
		_hub.auditPercentiles.cargo = audit.demandPercentiles.cargo;
		_hub.lastAuditPurchaseDate = audit.date;
		// The cast to int drops any fractional part of the audited tax.
		_hub.tax = (int) audit.tax;
	}

	private static void GoToCreateRoutePopup(Hub hub)
	{
		RewardPopupManager.CloseTwoButtonsReward();
		Hashtable hash = new Hashtable();
		hash.Add("hub", hub);
		PopupOpener.HashOpenLineCreationContinentSelection(hash, false, false, true, true);
		AirlineInfo.RefreshAirlineInfo(false);
	}

	protected override void Clean()
	{
		base.Clean();
		// This also detaches the audit handler, so it doesn't stay attached after the popup is
		// cleaned.
		AM.API.Audit.OnSendNewHubExternalAuditRequestFinished -= OnAuditRequestFinished;
	}
}
