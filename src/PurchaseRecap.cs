// Base of the purchase recaps ("Hub Purchase Recap", "Line Creation Buy Recap"), written from its two subclasses:
// shows the airport, its category, prices and audit, buys it after a confirmation and pays for its external audit.
using System.Collections;
using APIJSON.BFA_HUBS;
using APIJSON.BFA_LINE;
using APIJSON.GLOBAL;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Every label and both button handlers are filled in one pass of InitWithParams, which reads the
/// airport, prices and audit state only through the abstract getters, so a subclass must have all
/// of that data ready by the time GetInfoFromHash returns.
/// </summary>
public abstract class PurchaseRecap : AMPopupStandard
{
	[Header("Recap")]
	[SerializeField] private UILabel _titleLabel;
	[SerializeField] private UILabel _airportNameLabel;
	[SerializeField] private UITexture _flagTexture;
	[SerializeField] private UILabel _categoryLabel;
	[SerializeField] private HubAndLineCategoryTextureAdapter _categoryTexture;
	[SerializeField] private UILabel _descriptionLabel;

	[Header("Prices")]
	[SerializeField] private UILabel _rawPriceLabel;
	[SerializeField] private UILabel _subsidiesLabel;
	[SerializeField] private UILabel _finalPriceLabel;
	[SerializeField] protected UILabel _taxLabel;
	[SerializeField] private UIButton _purchaseButton;

	[Header("Audit")]
	[SerializeField] private GameObject _auditLockedContainer;
	[SerializeField] private GameObject _auditUnlockedContainer;
	[SerializeField] private UILabel _auditPriceLabel;
	[SerializeField] private UIButton _auditButton;
	[SerializeField] private GameObject _cargoContainer;

	/// <summary>
	/// One shared confirmation popup from HomePopupManager serves both the purchase and the audit
	/// confirmation, so each opener clears both button handlers before setting its own.
	/// </summary>
	protected ConfirmationPopup _confirmationPopup;

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		_confirmationPopup = HomePopupManager.ConfirmationPopup();
		// This must run before any getter below, because the getters read the hub or line that the
		// subclass takes from the hash here.
		GetInfoFromHash(hash);

		_titleLabel.text = GetRecapTitle();
		_airportNameLabel.text = GetAirportName();
		_categoryLabel.text = GetCategory().ToString();
		_categoryTexture.SetCategoryTexture(GetCategory());
		_descriptionLabel.text = GetDescriptionLabel();
		_rawPriceLabel.text = AMTools.AddCurrencyAndFormat(GetRawPrice(), ":dollars:");
		// The subsidy value is printed as it is with a percent sign, so 15 shows "15%" and 12.5
		// shows "12.5%".
		_subsidiesLabel.text = GetSubsidies() + "%";
		_finalPriceLabel.text = AMTools.AddCurrencyAndFormat(GetFinalPrice(), ":dollars:");
		InitAuditInfo();

		// Each list is cleared before the handler is added, so calling InitWithParams again does
		// not leave two handlers that would open the confirmation twice.
		_purchaseButton.onClick.Clear();
		EventDelegate.Add(_purchaseButton.onClick, OpenPurchaseConfirmation);
		_auditButton.onClick.Clear();
		EventDelegate.Add(_auditButton.onClick, OpenAuditConfirmation);
	}

	// The hash holds the country of the airport (its flag); subclasses take their hub or line from it.
	protected virtual void GetInfoFromHash(Hashtable hash)
	{
		APIJSON.COUNTRY.Country country = hash["country"] as APIJSON.COUNTRY.Country;
		// The flag is loaded only when the hash holds a country with a non-empty flag path;
		// otherwise the flag texture is left as it was.
		if (country != null && !string.IsNullOrEmpty(country.flagPath))
			Helper.WebTextureHelper.Instantiate(country.flagPath, _flagTexture).Load(0.25f, true, this);
	}

	protected abstract string GetRecapTitle();
	protected abstract string GetAirportName();
	protected abstract int GetCategory();
	protected abstract float GetRawPrice();
	protected abstract float GetSubsidies();
	protected abstract double GetFinalPrice();
	protected abstract double GetAuditPrice();
	protected abstract bool AuditIsPaid();
	protected abstract void SetAuditElements();
	protected abstract string GetDescriptionLabel();
	protected abstract string GetPurchaseConfirmationTitleKey();
	protected abstract string GetPurchaseConfirmationDescriptionKey();
	protected abstract void RegisterPurchaseAction();
	protected abstract void Purchase();
	protected abstract void RegisterAuditCallback();
	protected abstract void SendAudit();
	protected abstract void UnregisterAuditCallback();
	protected abstract void UpdateLocalElement(BaseMessage auditResult);

	// A paid audit shows its results, otherwise its price and the button that buys it.
	protected virtual void InitAuditInfo()
	{
		// Exactly one of the two containers is active: the unlocked one with the audit results
		// when the audit is paid, otherwise the locked one with its price.
		bool paid = AuditIsPaid();
		_auditLockedContainer.SetActive(!paid);
		_auditUnlockedContainer.SetActive(paid);
		if (paid)
			SetAuditElements();
		else
			_auditPriceLabel.text = AMTools.AddCurrencyAndFormat(GetAuditPrice(), ":dollars:");
	}

	protected void HideCargoContainer()
	{
		_cargoContainer.SetActive(false);
	}

	private void OpenPurchaseConfirmation()
	{
		_confirmationPopup.UpdatePopupContentLabelWithKey(GetPurchaseConfirmationDescriptionKey());
		// Both buttons are cleared because the audit confirmation may have left its own handlers
		// on this shared popup.
		_confirmationPopup.Action1Button.onClick.Clear();
		_confirmationPopup.Action2Button.onClick.Clear();
		_confirmationPopup.SetAction1(ConfirmPurchase);
		_confirmationPopup.SetAction2(_confirmationPopup.Close);
		_confirmationPopup.Open(GetPurchaseConfirmationTitleKey());
	}

	private void ConfirmPurchase()
	{
		AndroidExit.DoNotClose = true;
		FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		// The answer handler is registered before the request goes out, and the retry action only
		// resends Purchase, so a retry does not register the handler a second time.
		RegisterPurchaseAction();
		SetRetryAction(Purchase);
		Purchase();
	}

	private void OpenAuditConfirmation()
	{
		_confirmationPopup.UpdatePopupContentLabel(LocalizationManager.GetTermTranslation("MicroPopup/AuditConfirmation/Description")
			.Replace("#PRICE#", AMTools.AddCurrencyAndFormat(GetAuditPrice(), ":dollars:")));
		_confirmationPopup.Action1Button.onClick.Clear();
		_confirmationPopup.Action2Button.onClick.Clear();
		_confirmationPopup.SetAction1(RequestAudit);
		_confirmationPopup.SetAction2(_confirmationPopup.Close);
		_confirmationPopup.Open("BaseTranslation/Audit");
	}

	private void RequestAudit()
	{
		// Unlike the purchase path, this closes the confirmation itself before the full-screen
		// loader starts.
		_confirmationPopup.Close();
		FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		RegisterAuditCallback();
		SetRetryAction(SendAudit);
		SendAudit();
	}

	// Takes both audit answers (a hub's ExternalAuditHubResult, a line's ExternalAuditLineResult).
	protected void OnAuditRequestFinished(BaseMessage auditResult)
	{
		// The callback is removed and the loader ended on both outcomes, so one answer is handled
		// once and the screen is never left blocked.
		UnregisterAuditCallback();
		FullScreenLoader.InfiniteLoader.StaticEndLoading();
		// A status of 0 is a refusal: the server's error is shown and the audit display stays
		// locked.
		if (auditResult.status == 0)
		{
			ErrorPopup.DisplayErrorFromServer(auditResult);
			return;
		}
		// UpdateLocalElement stores the result first, so InitAuditInfo then sees AuditIsPaid as
		// true and switches to the results container.
		UpdateLocalElement(auditResult);
		InitAuditInfo();
		ResourcesUpdater.UpdateResources();
	}

	// The reward popup's "buy an aircraft" for the new hub (or the new line from it).
	protected static void GoToBuyPlanePopup(APIJSON.BFA_HUBS.Hub hub, Route route = null)
	{
		RewardPopupManager.CloseTwoButtonsReward();
		AirlineInfo.RefreshAirlineInfo();
		Hashtable param = new Hashtable();
		// The route key is only present when a route is given; otherwise the purchase popup
		// receives just the hub and the "buy" type.
		if (route != null)
			param.Add("route", route);
		param.Add("hub", hub);
		param.Add("type", "buy");
		PopupOpener.HashOpenAircraftPurchaseTransitionPopup(param);
	}

	protected override void Clean()
	{
		base.Clean();
		// Removing the audit callback on clean keeps an answer that arrives late from reaching a
		// popup that has already closed.
		UnregisterAuditCallback();
	}
}
