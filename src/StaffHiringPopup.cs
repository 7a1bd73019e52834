/*
 * Lets the player hire some of their agency workers. InitWithParams takes staff data and a recruit
 * course from the hashtable, then fills the agency, recruit and hiring panels and sets up the
 * slider and button. Moving the slider recomputes how many to hire and the cost, using the first
 * course's training cost. Clicking hire checks dollars, then opens a confirmation popup whose
 * first action sends the hire request. The result handler unsubscribes itself and shows either a
 * server error or a reward popup.
 */
using System.Collections;
using APIJSON.IATA;
using I2.Loc;
using UnityEngine;

public class StaffHiringPopup : AMPopupStandard
{
	#region Inspector

	private const string DailySalaryTranslationKey = "BaseTranslation/CostPerDay";

	private const string HiringRewardDescriptionTranslationKey =
		"Popup/StaffHiringPopup/Reward/Description";

	private const string ConfirmationPopupTitleKey = "Popup/StaffHiringPopup/ConfirmationPopup/Title";

	private const string ConfirmationPopupDescriptionKey =
		"Popup/StaffHiringPopup/ConfirmationPopup/Description";

	private const string StaffRewardFooterKey = "Popup/StaffHiringPopup/Reward/Footer";


	private const string Dollar = ":dollars:";



	[Header("Agency Workers")] [SerializeField]
	private UILabel _agencyWorkerNumberLabel;

	[SerializeField] private UILabel _agencyWorkerSalaryLabel;
	[SerializeField] private UIStateSwitcher _agencyWorkerStateSwitcher;

	[Header("Recruits")]
	[SerializeField] private UILabel _recruitsNumberLabel;

	[SerializeField] private UILabel _recruitsSalaryLabel;

	[Header("Hiring")]
	[SerializeField] private UILabel _hiredStaffNumberLabel;

	[SerializeField] private UILabel _hiringCostLabel;
	[SerializeField] private UILabel _noMoreAgencyWorkerLabel;
	[SerializeField] private UIButton _hiringButton;
	[SerializeField] private UIElementToggler _hiringButtonToggler;

	[Header("Slider")]
	[SerializeField] private BetterUISlider _slider;

	[SerializeField] private Collider _sliderThumbCollider;
	[SerializeField] private UISliderButton _plusButton;
	[SerializeField] private UISliderButton _minusButton;

	[Header("Confirmation Popup")]
	[SerializeField] private ConfirmationPopup _confirmationPopup;

	#endregion

	#region Data

	private const int SliderMinStepValue = 1;

	private IATAStaff _staffData;
	private global::APIJSON.IATA.IATALevel _iataRecruitsCourse;


	private long _hiringCost;
	private int _hiringNumber;

	/// <summary>
	/// Hiring needs at least one agency worker; this gates the button listener, slider colliders,
	/// panel state and the "no more" label.
	/// </summary>
	private bool CanHire => NAgencyWorkers > 0;
	private long NAgencyWorkers => _staffData.iataTotalAgencyWorkers;

	#endregion

	#region Logic

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		// A missing key gives null and a wrong type throws on the cast; _staffData must be set
		// before InitPanels reads NAgencyWorkers.
		_staffData = (IATAStaff)hash["staffData"];
		_iataRecruitsCourse = (global::APIJSON.IATA.IATALevel)hash["staffRecruitCourse"];

		InitPanels();
	}

	private void InitPanels()
	{
		InitAgencyWorkersPanel();
		InitRecruitsPanel();
		InitHirePanel();
		InitSlider();
		InitHiringButton();
	}

	private void InitHiringButton()
	{
		// Clearing first stops repeated initialisation from stacking listeners; with no agency
		// workers the button gets no listener at all.
		_hiringButton.onClick.Clear();
		if (CanHire)
		{
			EventDelegate.Add(_hiringButton.onClick, OnHireButtonClicked);
		}

		UpdateHiringButton();
	}


	private void InitSlider()
	{
		_slider.Set(0, true);
		_sliderThumbCollider.enabled = CanHire;
		_slider.GetComponent<Collider>().enabled = CanHire;
		// Plus and minus buttons move the slider by one worker out of NAgencyWorkers.
		_plusButton.SetMinStepNotPercentage(SliderMinStepValue, NAgencyWorkers);
		_minusButton.SetMinStepNotPercentage(SliderMinStepValue, NAgencyWorkers);
		if (!CanHire)
		{
			// Waits one frame, through the coroutine's yield, before disabling the plus button.
			StartCoroutine(DisableSliderPlusButton());
		}
	}

	private void InitAgencyWorkersPanel()
	{
		_agencyWorkerNumberLabel.text = AMTools.FormatNumberWithSeparator(NAgencyWorkers);
		_agencyWorkerSalaryLabel.text = LocalizationManager.GetTermTranslation(DailySalaryTranslationKey)
			.Replace("#VALUE",
				AMTools.FormatNumberWithSeparator(_staffData.totalSalaryAgencyWorkers));

		_agencyWorkerStateSwitcher.SetState(CanHire ? UIStateSwitcher.State.Default : UIStateSwitcher.State.Low);
	}

	private void InitRecruitsPanel()
	{
		_recruitsNumberLabel.text = AMTools.FormatNumberWithSeparator(_staffData.iataTotalWorkers);

		_recruitsSalaryLabel.text = LocalizationManager.GetTermTranslation(DailySalaryTranslationKey)
			.Replace("#VALUE",
				AMTools.FormatNumberWithSeparator(_staffData.totalSalaryPerDay - _staffData.totalSalaryAgencyWorkers));
	}

	private void InitHirePanel()
	{
		_noMoreAgencyWorkerLabel.gameObject.SetActive(!CanHire);
	}

	public void OnSliderValueChanged()
	{
		// The slider fraction times the pool is truncated, e.g. 0.5 of 7 workers gives 3. At a
		// training cost of 200, those 3 cost 600.
		_hiringNumber = (int)(_slider.PercentageValue * NAgencyWorkers);
		_hiringCost = (long)(_hiringNumber * _iataRecruitsCourse.courses[0].trainingCost);

		UpdateHiringInfo();
		UpdateHiringButton();
	}

	private void UpdateHiringInfo()
	{
		_hiredStaffNumberLabel.text = AMTools.FormatNumberWithSeparator(_hiringNumber);
		_hiringCostLabel.text = AMTools.AddCurrencyAndFormat(_hiringCost, Dollar);
	}

	private void UpdateHiringButton()
	{
		// Enabled only when hiring is possible and at least one worker is selected.
		_hiringButtonToggler.Enable(CanHire && _hiringNumber > 0);
	}

	private IEnumerator DisableSliderPlusButton()
	{
		yield return null;
		_plusButton.Enable(false);
	}

	private void OnHireButtonClicked()
	{
		// When short of dollars, the overlay gets the shortfall and no confirmation opens. For
		// example, cost 600 with 450 dollars asks for 150.
		if (_hiringCost > ResourcesUpdater.dollars)
		{
			MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.Dollars,
				(long)(_hiringCost - ResourcesUpdater.dollars));
			return;
		}

		string description = LocalizationManager.GetTranslation(ConfirmationPopupDescriptionKey)
			.Replace("#NRECRUITS", AMTools.FormatNumberWithSeparator(_hiringNumber))
			.Replace("#COST", AMTools.AddCurrencyAndFormat(_hiringCost, Dollar));

		OpenConfirmationPopup(LocalizationManager.GetTranslation(ConfirmationPopupTitleKey), description, Hire);
	}

	private void OpenConfirmationPopup(string title, string content, EventDelegate.Callback action)
	{
		_confirmationPopup.Open(title);
		_confirmationPopup.ContentUILabel.text = content;
		// Both buttons are cleared before new actions are set, so reopening the shared
		// confirmation popup does not stack old callbacks.
		_confirmationPopup.Action1Button.onClick.Clear();
		_confirmationPopup.SetAction1(action);
		_confirmationPopup.Action2Button.onClick.Clear();
		_confirmationPopup.SetAction2(_confirmationPopup.Close);
	}

	#endregion

	#region Callbacks

	private void Hire() => StartHiringRequest();

	#endregion

	#region Requests

	private void StartHiringRequest()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		// The handler is subscribed before the request is sent so the result is not missed;
		// OnHireFinished removes it again.
		AM.API.IATA.OnHireRequestFinished += OnHireFinished;
		AM.API.IATA.RequestHire(_hiringNumber);
		// A retry reruns the whole request, which subscribes the handler again after the previous
		// result removed it.
		SetRetryAction(StartHiringRequest);
	}

	public void OnHireFinished(HireResult hireResult)
	{
		AM.API.IATA.OnHireRequestFinished -= OnHireFinished;
		// Status 0 is treated as failure. Closing the error popup also closes the current popup.
		if (hireResult.status == 0)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
			ErrorPopup.DisplayErrorFromServer(hireResult);
			ErrorPopup.Instance.AddCloseAction(AMPopupManager.ClosePopup);
		}
		else
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
			string desc = LocalizationManager.GetTranslation(HiringRewardDescriptionTranslationKey)
				.Replace("#VALUE", hireResult.resumeOfAction.totalWorkersToHire.ToString());
			string footer = LocalizationManager.GetTermTranslation(StaffRewardFooterKey);
			// The reward popup's second callback closes the reward and reopens the staff
			// information popup.
			RewardPopupManager.ShowRewardPopupWithDelay(RewardPopupManager.RewardType.Hiring,
				RewardPopupManager.CloseSmallReward, CloseRewardAndGoToStaffHomePage, description: desc,
				footerButtonText: footer);
			// After a successful hire, the dollar balance and agenda objectives are refreshed from
			// the server.
			ResourcesUpdater.UpdateResources();
			AM.API.Agenda.RequestAgendaEndedObjectives();
		}
	}
	private void CloseRewardAndGoToStaffHomePage()
	{
		RewardPopupManager.CloseSmallReward();
		PopupOpener.OpenStaffGeneralInformations(false, true);
	}

	#endregion

	#region Utils

	private void CleanRequestListeners()
	{
		// Removing an unsubscribed handler does nothing, so Clean can call this whether or not a
		// request is pending.
		AM.API.IATA.OnHireRequestFinished -= OnHireFinished;
	}

	#endregion

	protected override void Clean()
	{
		base.Clean();
		CleanRequestListeners();
	}
}
