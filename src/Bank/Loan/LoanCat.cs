using System.Collections;
using System.Globalization;
using APIJSON;
using APIJSON.FINANCES;
// using Database;
using Helper;
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;

namespace Bank.Loan
{
	/// <summary>
	/// Abstract cat sharing methods and components
	/// for a Market Finance or an Express Loan
	/// </summary>
	public abstract class LoanCat : AMPopupCat
	{
		[Header("Logo")]
		public UITexture LogoUITexture;

		[Header("Bank Info")]
		public UILabel MinimumLoanLabel;
		public UILabel MaximumLoanLabel;
		public UILabel InterestRateLabel;
		public UILabel CurrentLoanLabel;

		[Header("Amount")]
		public BetterUISlider NeededAmountSlider;
		[FormerlySerializedAs("NeedAmountInput")]
		public UIInput NeededAmountInput;

		[Header("Duration")]
		public UILabel SelectedDurationLabel;
		public UIPopupListCustom DurationList;

		// Loan estimation data
		protected APIJSON.FINANCES.Bank _bank;
		protected int _weekDuration;
		protected long _choosedLoanAmount;

		private const int PRECISE_AMOUNT_VARIATION = 100000;

		// Has to be initialized in the sub-method
		protected long _minLoanAmount;
		protected long _maxLoanAmount;

		[Header("Button")]
		public Button EstimateButton;

		/// <summary>
		/// Calls SetData on PopupCat loading
		/// </summary>
		public override void SetParams()
		{
			base.SetParams();

			SetData();
		}

		public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
		{
			_bank = catParams["bank"] as APIJSON.FINANCES.Bank;

			HeaderMenuInfo.HeaderMainCategoryTranslationKey = _bank.name;

			return base.Display(parent, catParams);
		}

		/// <summary>
		/// Set Bank logo + infos
		/// </summary>
		protected virtual void SetData()
		{
			SetBankLogo();
			SetBankInfos();
			SetAmountInput();
			SetDurationList();

			EventDelegate.Add(EstimateButton.uiButton.onClick, EstimateLoan);
		}

		private void SetBankLogo()
		{
			WebTextureHelper.Instantiate(
				_bank.logoPath,
				LogoUITexture
			).Load();
		}

		private void SetBankInfos()
		{
			MinimumLoanLabel.text = _minLoanAmount.AddCurrencyAndFormat();
			MaximumLoanLabel.text = _maxLoanAmount.AddCurrencyAndFormat();
			FormatAndSetCurrentInterestRate();

			CurrentLoanLabel.text = (_bank.currentAppointmentLoan + _bank.expressLoansRepaidAmount).AddCurrencyAndFormat();
		}

		/// <summary>
		/// Format the currentInterestRate float and updates the label
		/// </summary>
		private void FormatAndSetCurrentInterestRate()
		{
			InterestRateLabel.text = _bank.currentRate.ToString(LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French) ? "0.## " : "0.##",
				CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference())) + "%";
		}
		protected virtual void SetBaseAmount()
		{
			NeededAmountSlider.Set(0f);
		}

		#region Amount

		private void SetAmountInput()
		{
			// Events
			EventDelegate.Add(NeededAmountSlider.onChange, SliderAmountChanged);
			EventDelegate.Add(NeededAmountInput.onChange, OnNeededAmountInputChanged);

			// Let the slider adapt itself too
			EventDelegate.Add(NeededAmountInput.onSubmit, ForceMinValue);
		}

		private void OnNeededAmountInputChanged()
		{
			// Update amount
			_choosedLoanAmount = NeededAmountInput.value.IsNullEmpty() ? 0 : long.TryParse(NeededAmountInput.value, NumberStyles.AllowThousands, CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference()), out var amount) ? amount : _minLoanAmount;

			NeededAmountInput.value = _choosedLoanAmount.FormatNumberWithSeparator();

			ClampLoanAmountAndSetSlider();
		}

		private void ForceMinValue()
		{
			if (_choosedLoanAmount < _minLoanAmount)
			{
				NeededAmountInput.value = _minLoanAmount.FormatNumberWithSeparator();
			}

			OnNeededAmountInputChanged();
		}

		/// <summary>
		/// Clamps the _choosedLoanAmount between the bounds, change the value in the input and sets the slider to the right value
		/// </summary>
		private void ClampLoanAmountAndSetSlider()
		{
			_choosedLoanAmount = _choosedLoanAmount.LongClamp(_minLoanAmount, _maxLoanAmount);
			var x = (float) (_choosedLoanAmount - _minLoanAmount) / (_maxLoanAmount - _minLoanAmount);
			NeededAmountSlider.Set(x, false);
		}

		/// <summary>
		/// Everytime the slider update, change needed amount
		/// </summary>
		private void SliderAmountChanged()
		{
			// Cast it in long
			_choosedLoanAmount = ((long) (_minLoanAmount + (_maxLoanAmount - _minLoanAmount) * NeededAmountSlider.PercentageValue)).LongClamp(_minLoanAmount, _maxLoanAmount);
			NeededAmountInput.value = _choosedLoanAmount.FormatNumberWithSeparator();
		}

		#endregion

		#region Duration

		private void SetDurationList()
		{
			for (int i = _bank.minNumberOfWeek; i <= _bank.maxNumberOfWeek; i++)
			{
				DurationList.AddItem(i + " " + "WeekDays/Weeks".locRaw(), i);
			}

			// Add event
			EventDelegate.Add(DurationList.onChange, OnLoanDurationChange);

			// Set the starting point
			DurationList.Set(_bank.minNumberOfWeek + " " + "WeekDays/Weeks".locRaw());
			_weekDuration = _bank.minNumberOfWeek;
		}

		/// <summary>
		/// Write the chosen duration in string and int
		/// </summary>
		protected virtual void OnLoanDurationChange()
		{
			_weekDuration = (int) DurationList.data;

			Debug.Log("Selected duration:" + _weekDuration);

			SelectedDurationLabel.text = DurationList.value;
		}

		#endregion

		protected abstract void EstimateLoan();
	}
}
