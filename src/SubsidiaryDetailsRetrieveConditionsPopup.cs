/*
 * Shows whether a frozen hub can be recovered, based on checks from the server. InitWithParams
 * reads "hubId" and "hub", finds the loaded Hub by id, subscribes and requests unfreeze details.
 * The stored reply then drives the top panel, the condition rows and the continue button, in that
 * order. ContinueRecovery passes the check results and the FrozenHub on to the recap popup.
 */
using System;
using System.Collections;
using System.Linq;
using APIJSON.BFA_HUBS;
using APIJSON.GLOBAL;
using APIJSON.HUBS;
using Helper;
using I2.Loc;
using UnityEngine;

public class SubsidiaryDetailsRetrieveConditionsPopup : AMPopupStandard
{
	private const string DailyCostValueTranslationKey = "BaseTranslation/CostPerDay";

	private const string DeliveryRunningKey = "Popup/SubsidiaryDetailsRetrieveConditionsPopup/Delivery";

	private const string RemainingTimeKey = "Popup/SubsidiaryDetailsRetrieveConditionsPopup/RemainingTime";

	[Header("Top Panel")]
	[SerializeField]
	private UITexture _flag;

	[SerializeField]
	private UILabel _hubLabel;

	[SerializeField]
	private UILabel _recoveryPriceLabel;

	[SerializeField]
	private UILabel _dailyIncomeLabel;

	[Header("Company status")]
	[SerializeField]
	private RetrieveSubsidiaryConditionItem _companySituation;

	[SerializeField]
	private PreciseRetrieveCondition _noUnfrozenHubRecently;

	[SerializeField]
	private PreciseRetrieveCondition _noUnfreezeEvent;

	[SerializeField]
	private PreciseRetrieveCondition _kmLessThanLimit;

	[Header("Retrieve cost")]
	[SerializeField]
	private RetrieveSubsidiaryConditionItem _retrieveCost;

	[SerializeField]
	private PreciseRetrieveCondition _retrieveCostDetail;

	[Header("Bottom")]
	[SerializeField]
	private UIElementToggler _continueRecoveryToggler;

	/// <summary>
	/// _hubId drives both the request and the lookup, while _frozenHub is only passed on to the
	/// next popup.
	/// </summary>
	private int _hubId;

	private Hub _hub;

	/// <summary>
	/// Null until a details reply succeeds; every Update method and ContinueRecovery read it, so
	/// they depend on that reply.
	/// </summary>
	private UnfreezeDetails _unfreezeDetails;

	private FrozenHub _frozenHub;

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		_hubId = (int)hash["hubId"];
		_hub = LoadingHandler.Hubs.hubList.FirstOrDefault((Hub x) => x.id == _hubId);
		_frozenHub = (FrozenHub)hash["hub"];
		StartUnFreezeHubDetailsRequest();
	}

	public void UpdateTopPanel()
	{
		_hubLabel.text = $"{_hub.airport.iata} - {_hub.airport.city} - {_hub.airport.name}";
		WebTextureHelper.Instantiate(_hub.airport.country.flagPath, _flag).Load();
		_recoveryPriceLabel.text = AMTools.AddCurrencyAndFormat(_unfreezeDetails.profile.cost, ":dollars");
		_dailyIncomeLabel.text = LocalizationManager.GetTranslation(DailyCostValueTranslationKey).Replace("#VALUE", AMTools.FormatNumberWithSeparator(_hub.benefits));
	}

	public void UpdateConditionDisplay()
	{
		ViewUnfreezeDetails viewUnfreezeDetails = _unfreezeDetails.viewUnfreezeDetails;
		// The company row is valid only when all three of its checks pass; any single failure
		// marks it invalid.
		_companySituation.Init(viewUnfreezeDetails.hasNoUnfrozenHubRecently.isValid && viewUnfreezeDetails.hasNoUnfreezeEvent.isValid && viewUnfreezeDetails.KmLessThanLimit.isValid);
		// When the recent-unfreeze check fails, its detail is formatted as remaining time; when it
		// passes, the text is empty.
		_noUnfrozenHubRecently.Init(viewUnfreezeDetails.hasNoUnfrozenHubRecently.isValid, viewUnfreezeDetails.hasNoUnfrozenHubRecently.isValid ? "" : LocalizationManager.GetTermTranslation(RemainingTimeKey).Replace("#VALUE", AMTools.FormatTime(viewUnfreezeDetails.hasNoUnfrozenHubRecently.detail)));
		_noUnfreezeEvent.Init(viewUnfreezeDetails.hasNoUnfreezeEvent.isValid, viewUnfreezeDetails.hasNoUnfreezeEvent.isValid ? "" : LocalizationManager.GetTermTranslation(DeliveryRunningKey));
		// The kilometre detail is shown whether or not the check passes.
		_kmLessThanLimit.Init(viewUnfreezeDetails.KmLessThanLimit.isValid, AMTools.FormatNumberWithSeparator(viewUnfreezeDetails.KmLessThanLimit.detail) + " km");
		_retrieveCost.Init(viewUnfreezeDetails.unfreezePrice.isValid);
		// Shows the current dollars against the recovery cost, as "funds / cost".
		_retrieveCostDetail.Init(viewUnfreezeDetails.unfreezePrice.isValid, $"{AMTools.AddCurrencyAndFormat(ResourcesUpdater.dollars, ":dollars:")} / {AMTools.AddCurrencyAndFormat(_unfreezeDetails.profile.cost, ":dollars:")}");
	}

	public void UpdateContinueButtonStatus()
	{
		// The button follows the server's overall flag rather than combining the rows here.
		bool isValid = _unfreezeDetails.viewUnfreezeDetails.all.isValid;
		_continueRecoveryToggler.Enable(isValid);
	}

	private void StartUnFreezeHubDetailsRequest()
	{
		AM.API.Hubs.OnUnfreezeDetailsFinished += OnUnfreezeHubDetailsRequestFinished;
		SetRetryAction(UnFreezeHubDetailsRequest);
		UnFreezeHubDetailsRequest();
	}

	private void UnFreezeHubDetailsRequest()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		AM.API.Hubs.RequestUnfreezeDetails(_hubId);
	}

	private void OnUnfreezeHubDetailsRequestFinished(UnfreezeDetails response)
	{
		// The handler unsubscribes first so that only one reply is handled; on status 0 the error
		// is shown and this popup closes together with the error popup.
		AM.API.Hubs.OnUnfreezeDetailsFinished -= OnUnfreezeHubDetailsRequestFinished;
		if (response.status == 0)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			ErrorPopup.DisplayErrorFromServer(response);
			ErrorPopup.Instance.AddCloseAction(Close);
			return;
		}
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		_unfreezeDetails = response;
		UpdateTopPanel();
		UpdateConditionDisplay();
		UpdateContinueButtonStatus();
	}

	protected override void Clean()
	{
		base.Clean();
		// Removes the handler in case the popup is cleaned before a reply arrives.
		AM.API.Hubs.OnUnfreezeDetailsFinished -= OnUnfreezeHubDetailsRequestFinished;
	}

	public void ContinueRecovery()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("viewUnfreezeDetails", _unfreezeDetails.viewUnfreezeDetails);
		hashtable.Add("hub", _frozenHub);
		PopupOpener.HashOpenSubsidiaryDetailsRetrieveRecapPopup(hashtable);
	}
}
