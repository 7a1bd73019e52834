/*
 * Fills a detail panel for one owned or leased aircraft and wires its buttons to maintenance
 * checks, selling or returning, and popups for flights, configuration, planning and incidents.
 * SetAircraftDetails stores the profile and a reference time, then fills general details, the
 * report, the configuration and the button actions in that order, and every later handler reads
 * those two stored fields. The check and sell flows subscribe to an API event, send a request
 * behind a loading overlay and register a retry action on the parent popup; each result handler
 * then unsubscribes itself. CleanRequests removes both subscriptions so a caller can detach any
 * handler still waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APIJSON.AIRCRAFTS;
using FullScreenLoader;
using Helper;
using I2.Loc;
using UnityEngine;

[Serializable]
public class AircraftDetail
{
	/// <summary>
	/// The name is cut to this many characters and "..." is then appended, so the label can reach
	/// 39 characters.
	/// </summary>
	private const int MAX_NAME_LENGTH = 36;

	/// <summary>
	/// These thresholds are exclusive upper bounds on the number before "/" in the age mark: below
	/// 2 is Low, below 3 Medium, below 4 High, below 5 Ultra, and anything else Max.
	/// </summary>
	private const int LOW_AGE_MAX = 2;

	private const int MEDIUM_AGE_MAX = 3;

	private const int HIGH_AGE_MAX = 4;

	private const int ULTRA_AGE_MAX = 5;

	/// <summary>
	/// Each factor is the weight of one seat of that class in the unit of the payload. The seat
	/// weights are added to the cargo payload and compared with the model's payload, e.g. 150 eco,
	/// 20 business and 10 first give 15 + 2.5 + 1.5 = 19.
	/// </summary>
	private const float ECO_PAYLOAD_FACTOR = 0.1f;

	private const float BUS_PAYLOAD_FACTOR = 0.125f;

	private const float FIRST_PAYLOAD_FACTOR = 0.15f;

	private AircraftProfile _profile;

	/// <summary>
	/// Both popup properties call HomePopupManager.ConfirmationPopup() on every access rather than
	/// caching a reference.
	/// </summary>
	private TwoChoicesMicroPopup RentOrGiveBackAircraftMicroPopup => HomePopupManager.ConfirmationPopup();

	private TwoChoicesMicroPopup CheckMicroPopup => HomePopupManager.ConfirmationPopup();

	public AMPopup ParentPopup;

	public GameObject DetailObject;

	[Header("General Details")]
	public UILabel NameLabel;

	public UITexture HubFlagTexture;

	public UILabel HubIATALabel;

	public UITexture SkinTexture;

	public UILabel PurchaseDateLabel;

	public UILabel PurchasePriceLabel;

	public UILabel BenefitsLabel;

	public UIGauge UtilizationGauge;

	public UILabel LeaseTime;

	[Header("Report")]
	public UILabel WearLabel;

	public UILabel AgeMarkLabel;

	public UILabel WearRateLabel;

	public UILabel FlightCountLabel;

	public UILabel FlightDurationLabel;

	public UILabel AgeLabel;

	public UILabel ACheckPriceLabel;

	public UILabel DCheckPriceLabel;

	public UIButton ACheckButton;

	public UIButton DCheckButton;

	/// <summary>
	/// Set when a check confirmation opens, and read by OnAircraftRepaired to choose the A or D
	/// label for the delivery overlay.
	/// </summary>
	private bool isCheckA;

	[Header("Configuration")]
	public GaugeDiagram ConfigurationDiagram;

	public GameObject CargoConfigurationObject;

	public UIGauge PayloadGauge;

	public UILabel ROI;

	[Header("Buttons")]
	public UIButton AircraftFlightButton;

	public UIButton ConfigurationOrRentDurationButton;

	public UIButton PlanningButton;

	public UIButton SellOrGiveBackButton;

	public UIButton IncidentsButton;

	/// <summary>
	/// These server error codes are matched in OnAircraftSold so that the in-flight case gets its
	/// own localized message.
	/// </summary>
	private const int CannotSellAircraftInFlightError = 51201;

	private const int CannotGiveBackAircraftInFlightError = 51204;

	/// <summary>
	/// The reference date passed in with the profile; it is used for the remaining lease time and
	/// for the timestamp sent to the flights popup.
	/// </summary>
	private DateTime _time;

	/// <summary>
	/// Must run before any button is pressed, since every handler reads _profile and _time and
	/// SetActions only wires the buttons at the end.
	/// </summary>
	public void SetAircraftDetails(AircraftProfile profile, DateTime dateTime)
	{
		_time = dateTime;
		_profile = profile;
		DetailObject.SetActive(value: true);
		SetGeneralDetails();
		SetReport();
		SetConfiguration();
		SetActions();
	}

	private void SetGeneralDetails()
	{
		SetName(_profile.name, _profile.model);
		SetHub(_profile.hub);
		WebTextureHelper.Instantiate(_profile.skins.picturePath, SkinTexture).Load();
		SetPurchase(_profile.purchasedAt.GetDateTime(), _profile.price);
		SetUtilizationAndResult(_profile.benefits, _profile.utilization);
		// The lease label is written only when the profile has a rental end date string; otherwise
		// the label keeps whatever text it already had.
		if (!AMTools.IsNullEmpty(_profile.rentalEndDate.date))
		{
			SetLeaseTime(_profile.rentalEndDate.GetDateTime());
		}
	}

	private void SetLeaseTime(DateTime rentalEndDate)
	{
		if (LeaseTime != null)
		{
			// The remaining time is measured from midnight of _time, so the time of day in _time
			// does not change the result.
			LeaseTime.text = LocalizationManager.GetTermTranslation("Popup/PopupListeAvions/Entry/Rent/RemainingTime").Replace("#DAY_COUNT#", AMTools.FormatTime(rentalEndDate - _time.Date, forceDay: false));
		}
	}

	private void SetName(string name, Aircraft model)
	{
		// For example, manufacturer "Airbus", model "A320" and name "Blue" give "Airbus A320 /
		// Blue".
		string text = model.manufacturer.name + " " + model.name + " / " + name;
		if (text.Length > MAX_NAME_LENGTH)
		{
			text = text.Substring(0, MAX_NAME_LENGTH) + "...";
		}
		NameLabel.text = text;
	}

	private void SetHub(Hub hub)
	{
		// Only the text before the first '-' in the hub name is shown; a name with no '-' is shown
		// whole.
		HubIATALabel.text = hub.name.Split('-')[0];
		WebTextureHelper.Instantiate(hub.flagPath, HubFlagTexture).Load();
	}

	private void SetPurchase(DateTime purchaseDate, double purchasePrice)
	{
		PurchaseDateLabel.text = AMTools.GetStringFormatedFromDateWithFormat("d", purchaseDate);
		PurchasePriceLabel.text = AMTools.AddCurrencyAndFormat(purchasePrice);
	}

	private void SetUtilizationAndResult(double result, float utilization)
	{
		BenefitsLabel.text = AMTools.AddCurrencyAndFormat(result);
		AMTools.UpdateAircraftUtilizationInformation(UtilizationGauge, Mathf.RoundToInt(utilization));
	}

	private void SetReport()
	{
		SetMaintenance(_profile.wear, _profile.mark, _profile.wearSpeed);
		SetFlightDatas(_profile.flightStats.count, _profile.flightStats.hours, _profile.age);
	}

	private void SetMaintenance(float wear, string ageMark, float wearRate)
	{
		SetWearLabel(wear);
		SetAgeLabel(ageMark);
		WearRateLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupDetailAvion/Report/WearSpeed").Replace("#WEARSPEED#", wearRate.ToString("0.00"));
		SetChecksButtons(_profile.maintenanceCost.A, _profile.maintenanceCost.D);
	}

	private void SetChecksButtons(double aCheckPrice, double dCheckPrice)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append(LocalizationManager.GetTermTranslation("BaseTranslation/CheckA"));
		// French puts a space before the colon, while other languages do not.
		stringBuilder.Append((LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French)) ? " : " : ": ");
		stringBuilder.Append(AMTools.AddCurrencyAndFormat(aCheckPrice));
		ACheckPriceLabel.text = stringBuilder.ToString();
		stringBuilder.Clear();
		stringBuilder.Append(LocalizationManager.GetTermTranslation("BaseTranslation/CheckD"));
		stringBuilder.Append((LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French)) ? " : " : ": ");
		stringBuilder.Append(AMTools.AddCurrencyAndFormat(dCheckPrice));
		DCheckPriceLabel.text = stringBuilder.ToString();
		// Clearing first means that repeated SetAircraftDetails calls replace the handlers instead
		// of stacking them.
		ACheckButton.onClick.Clear();
		DCheckButton.onClick.Clear();
		EventDelegate.Add(ACheckButton.onClick, DisplayACheckConfirmation);
		EventDelegate.Add(DCheckButton.onClick, DisplayDCheckConfirmation);
	}

	private void DisplayACheckConfirmation()
	{
		CheckMicroPopup.SetContent(LocalizationManager.GetTermTranslation("Popup/PopupDetailAvion/Maintenance/CheckA/Description").Replace("#CHECK_PRICE#", AMTools.AddCurrencyAndFormat(_profile.maintenanceCost.A)));
		isCheckA = true;
		DisplayGenericCheckConfirmation("A");
	}

	private void DisplayDCheckConfirmation()
	{
		CheckMicroPopup.SetContent(LocalizationManager.GetTermTranslation("Popup/PopupDetailAvion/Maintenance/CheckD/Description").Replace("#CHECK_PRICE#", AMTools.AddCurrencyAndFormat(_profile.maintenanceCost.D)));
		isCheckA = false;
		DisplayGenericCheckConfirmation("D");
	}

	private void DisplayGenericCheckConfirmation(string checkType)
	{
		// The confirm action captures checkType so the request sends the right check, while the
		// second action only closes the popup.
		CheckMicroPopup.SetAction1(delegate
		{
			PrepareAndExecuteCheck(checkType);
		});
		CheckMicroPopup.SetAction2(CheckMicroPopup.Close);
		CheckMicroPopup.Open((checkType == "A") ? "BaseTranslation/CheckA" : "BaseTranslation/CheckD");
	}

	private void PrepareAndExecuteCheck(string checkType)
	{
		// The subscription is made before the request is sent so the response cannot be missed;
		// the retry action calls ExecuteCheck alone, so a retry does not subscribe again.
		AM.API.Aircrafts.OnAircraftRepaired += OnAircraftRepaired;
		ParentPopup.SetRetryAction(delegate
		{
			ExecuteCheck(checkType);
		});
		ExecuteCheck(checkType);
	}

	private void ExecuteCheck(string checkType)
	{
		InfiniteLoader.StaticBeginLoading();
		AM.API.Aircrafts.RepairAircraft(_profile.id.ToString(), checkType);
	}

	private void OnAircraftRepaired(RepairedAircraft repairedAircraft)
	{
		// A status of 0 marks a failed repair. On failure the server error is shown and the popup
		// closed; on success every popup is closed, the waiting list refreshed and the delivery
		// overlay opened.
		if (repairedAircraft.status == 0)
		{
			ErrorPopup.DisplayErrorFromServer(repairedAircraft);
			CheckMicroPopup.Close();
			InfiniteLoader.StaticEndLoading();
		}
		else
		{
			CheckMicroPopup.Close();
			AMPopupManager.CloseAllPopup(forceFade: true);
			AudioManager.Instance.PlayOneShot("event:/Feedbacks/maintenance_lancement");
			AM.API.WaitingList.RefreshWaitingList();
			HomePage.SideOverlay.WaitingList.OpenDeliveryOverlay(isCheckA ? LocalizationManager.GetTermTranslation("BaseTranslation/CheckA") : LocalizationManager.GetTermTranslation("BaseTranslation/CheckD"));
		}
		// This runs for both outcomes, and it is where the handler removes its own subscription.
		AM.API.Agenda.RequestAgendaEndedObjectives();
		AM.API.Aircrafts.OnAircraftRepaired -= OnAircraftRepaired;
		InfiniteLoader.StaticEndLoading();
	}

	private void SetAgeLabel(string ageMark)
	{
		AgeMarkLabel.text = ageMark;
		// The age mark is parsed with the invariant culture from the part before "/", so "3.5/5"
		// gives 3.5, which falls below 4 and is coloured High. double.Parse throws if that part is
		// not a number.
		double age = double.Parse(ageMark.Split(new string[1] { "/" }, StringSplitOptions.None)[0], System.Globalization.CultureInfo.InvariantCulture);
		if (age < LOW_AGE_MAX)
		{
			AgeMarkLabel.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Low);
		}
		else if (age < MEDIUM_AGE_MAX)
		{
			AgeMarkLabel.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Medium);
		}
		else if (age < HIGH_AGE_MAX)
		{
			AgeMarkLabel.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.High);
		}
		else if (age < ULTRA_AGE_MAX)
		{
			AgeMarkLabel.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Ultra);
		}
		else
		{
			AgeMarkLabel.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Max);
		}
	}

	private void SetWearLabel(float wear)
	{
		// French separates the number from the percent sign with a space.
		if (LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French))
		{
			WearLabel.text = wear.ToString("0.###") + " %";
		}
		else
		{
			WearLabel.text = wear.ToString("0.###") + "%";
		}
		// The wear bands are below 10 Low, below 40 Medium, below 80 High, and 80 or more Ultra; a
		// wear of 45 is therefore High.
		if (wear < 10f)
		{
			WearLabel.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Low);
		}
		else if (wear < 40f)
		{
			WearLabel.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Medium);
		}
		else if (wear < 80f)
		{
			WearLabel.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.High);
		}
		else
		{
			WearLabel.color = MaintenanceColors.GetColorWithSeverity(MaintenanceColors.Severity.Ultra);
		}
	}

	/// <summary>
	/// The age is given in months and split into years and remaining months. For example, 30 gives
	/// floor(2.5) = 2 years and 6 months, 12 gives only "1" year, 5 gives only "5" months, and 0 is
	/// replaced by the "less than a month" text.
	/// </summary>
	private void SetFlightDatas(int flightCount, double flightDuration, double monthAge)
	{
		FlightCountLabel.text = AMTools.FormatNumberWithSeparator(flightCount);
		FlightDurationLabel.text = AMTools.FormatNumberWithSeparator(flightDuration);
		string empty = string.Empty;
		if (monthAge >= 12.0)
		{
			empty = empty + AMTools.FormatNumberWithSeparator(Mathf.FloorToInt((float)monthAge / 12f)) + " " + LocalizationManager.GetTermTranslation("Duration/Year");
		}
		if (monthAge % 12.0 != 0.0)
		{
			// When the month part is not zero and the age is at least 12, the age is always above
			// 12, so the space separates the year and month parts.
			if (monthAge > 12.0)
			{
				empty += " ";
			}
			empty = empty + AMTools.FormatNumberWithSeparator(monthAge % 12.0) + " " + LocalizationManager.GetTermTranslation("Duration/Month");
		}
		if (monthAge == 0.0)
		{
			empty = LocalizationManager.GetTermTranslation("Duration/LessThanAMonth");
		}
		AgeLabel.text = empty;
	}

	private void SetConfiguration()
	{
		SetSeats();
		SetPayload();
		SetROI();
	}

	private void SetSeats()
	{
		// The cargo slot always carries the payload as its gauge value, but its label reads "0"
		// when the airline has no cargo.
		CargoConfigurationObject.SetActive(AirlineInfo.HasCargo);
		KeyValuePair<float, string> item = new KeyValuePair<float, string>((float)_profile.payload, AirlineInfo.HasCargo ? (_profile.payload.ToString("0") + " " + LocalizationManager.GetTermTranslation("BaseTranslation/Tons/Short")) : "0");
		// The diagram gets four slots in a fixed order: eco, business, first and cargo. Each value
		// is a weight computed with the payload factors, and each label is the raw count.
		System.Collections.Generic.List<KeyValuePair<float, string>> list = new System.Collections.Generic.List<KeyValuePair<float, string>>
		{
			new KeyValuePair<float, string>(_profile.seats.eco * ECO_PAYLOAD_FACTOR, _profile.seats.eco.ToString()),
			new KeyValuePair<float, string>(_profile.seats.business * BUS_PAYLOAD_FACTOR, _profile.seats.business.ToString()),
			new KeyValuePair<float, string>(_profile.seats.first * FIRST_PAYLOAD_FACTOR, _profile.seats.first.ToString()),
			item
		};
		ConfigurationDiagram.SetGaugeValues(list);
	}

	private void SetPayload()
	{
		// The ratio is the total seat and cargo weight over the model's payload, and it is shown
		// on the gauge as a percentage with a "load/max" label.
		float load = (float)_profile.seats.eco * ECO_PAYLOAD_FACTOR + (float)_profile.seats.business * BUS_PAYLOAD_FACTOR + (float)_profile.seats.first * FIRST_PAYLOAD_FACTOR + (float)_profile.payload;
		float loadRatio = load / (float)_profile.model.payload;
		string labelText = load.ToString("0.##") + "/" + _profile.model.payload.ToString("0.##");
		PayloadGauge.SetGaugeFill(loadRatio * 100f, labelText);
	}

	private void SetROI()
	{
		ROI.text = Mathf.RoundToInt(_profile.rentability) + "%";
		// Rentability is rounded for the text, and it is coloured red below 100 and green from 100
		// upward.
		ROI.color = ((_profile.rentability < 100f) ? Color.red : Color.green);
	}

	private void SetActions()
	{
		AircraftFlightButton.onClick.Clear();
		EventDelegate.Add(AircraftFlightButton.onClick, OpenAircraftFlights);
		ConfigurationOrRentDurationButton.onClick.Clear();
		EventDelegate.Add(ConfigurationOrRentDurationButton.onClick, OpenAircraftConfigurationAndRentSettings);
		PlanningButton.onClick.Clear();
		EventDelegate.Add(PlanningButton.onClick, OpenAircraftPlanning);
		SellOrGiveBackButton.onClick.Clear();
		EventDelegate.Add(SellOrGiveBackButton.onClick, OpenSellOrGiveConfirmation);
		IncidentsButton.onClick.Clear();
		EventDelegate.Add(IncidentsButton.onClick, DisplayIncidents);
	}

	private void DisplayIncidents()
	{
		System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
		hashtable.Add("aircraftId", _profile.id);
		PopupOpener.HashOpenIncidentsHistoryMyPlane(hashtable);
	}

	private void OpenAircraftFlights()
	{
		System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
		hashtable.Add("aircraft", _profile);
		hashtable.Add("timestamp", AMTools.TimeStamp(_time));
		PopupOpener.HashOpenVolsAircraft(hashtable);
	}

	private void OpenAircraftConfigurationAndRentSettings()
	{
		// A leased aircraft opens the lease reconfiguration popup, and a purchased one opens the
		// purchase reconfiguration popup; both receive the profile under the key "profile".
		if (_profile.isRental)
		{
			System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
			hashtable.Add("profile", _profile);
			PopupOpener.HashOpenAircraftLeaseReconfiguration(hashtable);
		}
		else
		{
			System.Collections.Hashtable hashtable2 = new System.Collections.Hashtable();
			hashtable2.Add("profile", _profile);
			PopupOpener.HashOpenAircraftPurchaseReconfiguration(hashtable2);
		}
	}

	private void OpenAircraftPlanning()
	{
		// The hub is looked up by id in the loaded hub list. If no hub matches, the weak reference
		// holds null.
		WeakReference hubReference = new WeakReference(LoadingHandler.Hubs.hubList.FirstOrDefault((APIJSON.BFA_HUBS.Hub hub) => hub.id == _profile.hub.id));
		APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile data = new APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile(_profile.id, _profile.name, _profile.seats.eco, _profile.seats.business, _profile.seats.first, _profile.payload, hubReference, _profile.model.id);
		System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
		hashtable.Add("aircraft", data);
		PopupOpener.HashOpenPlanningLineSelection(hashtable);
	}

	private void OpenSellOrGiveConfirmation()
	{
		// Both prices are formatted, but a leased aircraft puts the guarantee into #SELL_PRICE#
		// while a purchased one uses the sell price.
		string arg = AMTools.AddCurrencyAndFormat(_profile.sellPrice);
		string arg2 = AMTools.AddCurrencyAndFormat(_profile.guarantee);
		string arg3 = _profile.model.name + " / " + _profile.name;
		if (_profile.isRental)
		{
			RentOrGiveBackAircraftMicroPopup.SetContent(LocalizationManager.GetTermTranslation("MicroPopup/AircraftDetail/GiveBack/Content").Replace("#AIRCRAFT_FULL_NAME#", arg3).Replace("#SELL_PRICE#", arg2));
		}
		else
		{
			RentOrGiveBackAircraftMicroPopup.SetContent(LocalizationManager.GetTermTranslation("MicroPopup/AircraftDetail/Sell/Content").Replace("#AIRCRAFT_FULL_NAME#", arg3).Replace("#SELL_PRICE#", arg));
		}
		RentOrGiveBackAircraftMicroPopup.SetAction1(PrepareAndConfirmSell);
		RentOrGiveBackAircraftMicroPopup.SetAction2(RentOrGiveBackAircraftMicroPopup.Close);
		RentOrGiveBackAircraftMicroPopup.Open(_profile.isRental ? "MicroPopup/AircraftDetail/GiveBack" : "MicroPopup/AircraftDetail/Sell");
	}

	private void PrepareAndConfirmSell()
	{
		// DoNotClose stays true for the length of the sell request and is reset in OnAircraftSold.
		// The retry action re-sends the request without subscribing again.
		AndroidExit.DoNotClose = true;
		AM.API.Aircrafts.OnSellAircraftRequestFinished += OnAircraftSold;
		ParentPopup.SetRetryAction(ConfirmSell);
		ConfirmSell();
	}

	private void ConfirmSell()
	{
		InfiniteLoader.StaticBeginLoading();
		AM.API.Aircrafts.RequestSellAircraft(_profile.id);
	}

	private void OnAircraftSold(SoldAircraft soldaircraft)
	{
		// The overlay, the subscription, the exit flag and the popup are all reset before the
		// status is inspected, so they are cleared on both success and failure.
		InfiniteLoader.StaticEndLoading();
		AM.API.Aircrafts.OnSellAircraftRequestFinished -= OnAircraftSold;
		AndroidExit.DoNotClose = false;
		RentOrGiveBackAircraftMicroPopup.Close();
		if (soldaircraft.status == 0)
		{
			// The two in-flight codes get localized messages; any other error shows the server's
			// own message.
			if (soldaircraft.errorCode == CannotSellAircraftInFlightError)
			{
				ErrorPopup.DisplayErrorWithContent("MicroPopup/AircraftDetail/Sell/Error");
			}
			else if (soldaircraft.errorCode == CannotGiveBackAircraftInFlightError)
			{
				ErrorPopup.DisplayErrorWithContent("MicroPopup/AircraftDetail/GiveBack/Error");
			}
			else
			{
				ErrorPopup.DisplayErrorFromServer(soldaircraft);
			}
		}
		else
		{
			ResourcesUpdater.UpdateResources();
			RewardPopupManager.ShowRewardPopupWithDelay(_profile.isRental ? RewardPopupManager.RewardType.GiveAircraft : RewardPopupManager.RewardType.SellAircraft);
			// After a successful sale, the idle-staff popup opens only when the response reports
			// at least one idle worker.
			if (soldaircraft.iata.idleWorkers > 0)
			{
				OpenExcessStaffPopup(soldaircraft.iata);
			}
			AirlineInfo.RefreshAirlineInfo();
			AMPopupManager.CloseAllPopup(forceFade: true);
		}
	}

	private void OpenExcessStaffPopup(APIJSON.IATA.IATAIdleWorker idleWorkers)
	{
		IdleEmployeesPopup.Open(idleWorkers);
	}

	/// <summary>
	/// Removes both result subscriptions. It can be called whether or not a request is pending,
	/// because removing an absent handler has no effect.
	/// </summary>
	public void CleanRequests()
	{
		AM.API.Aircrafts.OnSellAircraftRequestFinished -= OnAircraftSold;
		AM.API.Aircrafts.OnAircraftRepaired -= OnAircraftRepaired;
	}
}
