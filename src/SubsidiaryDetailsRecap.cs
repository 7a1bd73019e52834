/*
 * Runs the confirmation flow for recovering a frozen hub. InitWithParams shows the hub header,
 * subscribes to the unfreeze-details event and requests details. The reply fills the cost, income
 * and distance figures and builds up to three warnings. ContinueUnfreeze shows each pending
 * warning in turn on one shared ConfirmationPopup, then a price confirmation whose button calls
 * AcceptUnfreeze to send the unfreeze request. Each handler unsubscribes itself when it fires.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.BFA_HUBS;
using APIJSON.GLOBAL;
using APIJSON.HUBS;
// using APIJSON.UNITS;
using Helper;
using I2.Loc;
using UnityEngine;

public class SubsidiaryDetailsRecap : AMPopupStandard
{
	/// <summary>
	/// ShouldDisplay starts true only when the warning's condition holds and is set false once the
	/// warning is shown, which is how ContinueUnfreeze moves to the next one.
	/// </summary>
	private class Warning
	{
		public bool ShouldDisplay;

		public readonly string Text;

		public Warning(string _text, bool _shouldDisplay)
		{
			ShouldDisplay = _shouldDisplay;
			Text = _text;
		}
	}

	public enum WarningReason
	{
		LineKM = 0,
		Caracs = 1,
		Staff = 2
	}

	private const string LineKMKey = "MicroPopup/SubsidiaryRetrieveConfirmation/KMWarning";

	private const string ServicesKey = "MicroPopup/SubsidiaryRetrieveConfirmation/ServicesWarning";

	private const string StaffKey = "MicroPopup/SubsidiaryRetrieveConfirmation/StaffWarning";

	[SerializeField]
	[Header("Hub Information")]
	private UILabel _hubName;

	[SerializeField]
	private UILabel _airport;

	[SerializeField]
	private HubAndLineCategoryTextureAdapter _hubAndLineCategoryTextureAdapter;

	[SerializeField]
	private UITexture _flag;

	[Header("Subsidiary Details")]
	[SerializeField]
	private UILabel _cost;

	[SerializeField]
	private UILabel _gain;

	[SerializeField]
	[Header("Line KM")]
	private UILabel _before;

	[SerializeField]
	private UILabel _after;

	private FrozenHub _hub;

	private Hub _bfaHub;

	private UnfreezeProfile _unfreezeProfile;

	private Dictionary<WarningReason, Warning> _warnings = new Dictionary<WarningReason, Warning>();

	/// <summary>
	/// Counts the warnings created with shouldDisplay true, while _currentWarningCount counts those
	/// opened so far; together they fill the "#CUR of #MAX" title.
	/// </summary>
	private int _totalWarningCount;

	private int _currentWarningCount;

	public readonly WarningReason Reason;

	private ConfirmationPopup _confirmationPopup;

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		_hub = (FrozenHub)hash["hub"];
		Hub bfaHub = LoadingHandler.Hubs.hubList.Where((Hub x) => x.id == _hub.id).FirstOrDefault();
		_bfaHub = bfaHub;
		InitHub(bfaHub);
		_confirmationPopup = HomePopupManager.ConfirmationPopup();
		AM.API.Hubs.OnUnfreezeDetailsFinished += OnUnfreezeDetailsFinished;
		SetRetryAction(StartDetailsRequest);
		StartDetailsRequest();
	}

	private void StartDetailsRequest()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		AM.API.Hubs.RequestUnfreezeDetails(_hub.id);
	}

	private void OnUnfreezeDetailsFinished(UnfreezeDetails unfreezeDetails)
	{
		AM.API.Hubs.OnUnfreezeDetailsFinished -= OnUnfreezeDetailsFinished;
		// Status 0 is treated as a server error: the loader stops, the error is shown, and this
		// popup closes when the error popup closes.
		if (unfreezeDetails.status == 0)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			ErrorPopup.DisplayErrorFromServer(unfreezeDetails);
			ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
			return;
		}
		_unfreezeProfile = unfreezeDetails.profile;
		InitDetails(unfreezeDetails.profile);
		InitWarnings(unfreezeDetails.profile);
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
	}

	private void CreateWarning(WarningReason reason, string text, bool shouldDisplay)
	{
		// Dictionary.Add throws on a repeated key, so each reason can be created only once per
		// popup.
		_warnings.Add(reason, new Warning(text, shouldDisplay));
		if (shouldDisplay)
		{
			_totalWarningCount++;
		}
	}

	private void InitWarnings(UnfreezeProfile profile)
	{
		// Shown when the distance after recovery exceeds the limit; e.g. a limit of 10000 and
		// 12000 after shows the warning, with #SIZE set to the formatted limit.
		CreateWarning(WarningReason.LineKM, LocalizationManager.GetTermTranslation(LineKMKey).Replace("#SIZE", AMTools.FormatNumberWithSeparator(profile.lineDistances.limit)), profile.lineDistances.limit < profile.lineDistances.after);
		CreateWarning(WarningReason.Staff, LocalizationManager.GetTermTranslation(StaffKey), profile.workers.before < profile.workers.after);
		string termTranslation = LocalizationManager.GetTermTranslation("MenuRoot/Agenda/Fulfillment");
		string termTranslation2 = LocalizationManager.GetTermTranslation("Popup/StaffGeneralInformationsPopup/MainCatTitle");
		string termTranslation3 = LocalizationManager.GetTermTranslation("MenuRoot/HomePage/Transition/Administration/Recherche");
		string termTranslation4 = LocalizationManager.GetTermTranslation("MenuRoot/HomePage/Transition/Administration/Services");
		List<string> list = new List<string>();
		if (profile.caracHaveChanged.achievement)
		{
			list.Add(termTranslation);
		}
		if (profile.caracHaveChanged.iata)
		{
			list.Add(termTranslation2);
		}
		if (profile.caracHaveChanged.research)
		{
			list.Add(termTranslation3);
		}
		if (profile.caracHaveChanged.services)
		{
			list.Add(termTranslation4);
		}
		string text = "";
		text = string.Join(", ", list.ToArray());
		// The translated names of the changed categories are joined with ", ", and two or more use
		// the multiple template; e.g. research and services changed gives two names joined by a
		// comma. With none, the warning is created but not counted or shown.
		string text2 = ((list.Count > 1) ? LocalizationManager.GetTermTranslation("MicroPopup/SubsidiaryRetrieveConfirmation/ServicesWarningMultiple") : LocalizationManager.GetTermTranslation(ServicesKey));
		text2 = text2.Replace("#STRATEGIES", text);
		CreateWarning(WarningReason.Caracs, text2, list.Count > 0);
	}

	private void InitDetails(UnfreezeProfile profile)
	{
		_cost.text = AMTools.AddCurrencyAndFormat(profile.cost, ":dollars:");
		_gain.text = LocalizationManager.GetTermTranslation("BaseTranslation/CostPerDay").Replace("#VALUE", AMTools.FormatNumberWithSeparator(_hub.income));
		_before.text = AMTools.FormatNumberWithSeparator(profile.lineDistances.before) + LocalizationManager.GetTermTranslation("BaseTranslation/Distance/Short");
		_after.text = AMTools.FormatNumberWithSeparator(profile.lineDistances.after) + LocalizationManager.GetTermTranslation("BaseTranslation/Distance/Short");
		// The after figure takes the negative color when it exceeds before, e.g. 8000 to 9500; an
		// equal or lower figure stays white.
		_after.color = ((profile.lineDistances.before < profile.lineDistances.after) ? AMColors.NegativeNumberColor : Color.white);
	}

	private void InitHub(Hub bfaHub)
	{
		WebTextureHelper.Instantiate(bfaHub.airport.country.flagPath, _flag);
		_hubName.text = bfaHub.airport.iata;
		_airport.text = bfaHub.airport.name;
		_hubAndLineCategoryTextureAdapter.SetCategoryTexture(bfaHub.airport.category);
	}

	protected override void Clean()
	{
		base.Clean();
		// Removes both handlers so a reply that arrives after cleanup does not call into this
		// popup; in C# events, removing a handler that was never added has no effect.
		AM.API.Hubs.OnUnfreezeDetailsFinished -= OnUnfreezeDetailsFinished;
		AM.API.Hubs.OnUnfreezeFinished -= OnUnfreezeFinished;
	}

	public void AcceptUnfreeze()
	{
		_confirmationPopup.Close();
		AM.API.Hubs.OnUnfreezeFinished += OnUnfreezeFinished;
		// Replaces the details retry, so a retry now re-sends the unfreeze request.
		SetRetryAction(StartUnfreezeRequest);
		StartUnfreezeRequest();
	}

	private void OnUnfreezeFinished(BaseMessage response)
	{
		AM.API.Hubs.OnUnfreezeFinished -= OnUnfreezeFinished;
		// On failure the recap stays open with the error shown; on success every popup closes and
		// the delivery overlay opens with the recovery title key.
		if (response.status == 0)
		{
			ErrorPopup.DisplayErrorFromServer(response);
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
		}
		else
		{
			AMPopupManager.CloseAllPopup(true);
			FullScreenLoader.InfiniteLoader.StaticEndLoading();
			HomePage.SideOverlay.WaitingList.OpenDeliveryOverlay("MicroPopup/RewardPopup/HubRecovery/Title");
		}
	}

	private void StartUnfreezeRequest()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		AM.API.Hubs.RequestUnfreeze(_hub.id);
	}

	public void ContinueUnfreeze()
	{
		_confirmationPopup.Close();
		// Shows the first warning still flagged and returns. The popup's button calls back here,
		// so each click shows the next warning until none remain and the price confirmation opens.
		foreach (KeyValuePair<WarningReason, Warning> warning in _warnings)
		{
			if (warning.Value.ShouldDisplay)
			{
				warning.Value.ShouldDisplay = false;
				OpenInformation(warning.Value.Text);
				return;
			}
		}
		OpenConfirmation();
	}

	private void OpenInformation(string text)
	{
		_currentWarningCount++;
		ConfirmationPopup confirmationPopup = _confirmationPopup;
		confirmationPopup.UpdatePopupContentLabel(text);
		// The shared popup keeps its button between steps, so its click list is cleared before the
		// new action is set and the earlier step's callback does not stay attached.
		confirmationPopup.Action1Button.onClick.Clear();
		confirmationPopup.SetAction1(ContinueUnfreeze);
		// With more than one counted warning the title shows progress, e.g. #CUR 2 and #MAX 3 for
		// the second of three; otherwise the plain warning title is used.
		if (_totalWarningCount > 1)
		{
			confirmationPopup.Open(LocalizationManager.GetTermTranslation("MicroPopup/SubsidiaryRetrieveConfirmation/MultipleWarnings").Replace("#CUR", _currentWarningCount.ToString()).Replace("#MAX", _totalWarningCount.ToString()));
		}
		else
		{
			confirmationPopup.Open("BaseTranslation/Warning");
		}
	}

	private void OpenConfirmation()
	{
		ConfirmationPopup confirmationPopup = _confirmationPopup;
		// The name reads "City - Name" when a city is set, else just the airport name. The price
		// comes from the profile stored by the details reply, so that reply must have succeeded.
		string hubName = ((!AMTools.IsNullEmpty(_bfaHub.airport.city)) ? (_bfaHub.airport.city + " - ") : "") + _bfaHub.airport.name;
		confirmationPopup.UpdatePopupContentLabel(LocalizationManager.GetTermTranslation("MicroPopup/SubsidiaryRetrieveConfirmation/Desc").Replace("#HUB", hubName).Replace("#PRICE", AMTools.AddCurrencyAndFormat(_unfreezeProfile.cost, ":dollars:")));
		confirmationPopup.Action1Button.onClick.Clear();
		confirmationPopup.SetAction1(AcceptUnfreeze);
		confirmationPopup.Open("Popup/SubsidiaryDetailsRetrieveRecapPopup/Title");
	}
}
