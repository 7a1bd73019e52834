using System;
using System.Collections;
using System.Globalization;
using APIJSON.FINANCES;
// using Database;
using I2.Loc;
using UnityEngine;

namespace Bank.Loan
{
	/// <summary>
	/// Cat for an Express Loan
	/// </summary>
	public class ExpressLoanCat : LoanCat
	{
		[Header("Interest Rate")]
		public UILabel NewInterestRateLabel;

		// New interest rate
		private float _interestRate;

		/// <summary>
		/// Sets the min and max amount as well as the interest rate
		/// </summary>
		protected override void SetData()
		{
			_minLoanAmount = _bank.expressLoanMinAmountAllowed;
			_maxLoanAmount = _bank.expressLoanMaxAmountAvailable;
			base.SetData();

			// Update Interest Rate
			UpdateInterestRate();
		}

		protected override void OnLoanDurationChange()
		{
			base.OnLoanDurationChange();

			// Update Interest Rate
			UpdateInterestRate();
		}

		/// <summary>
		/// Send an Express Loan estimation request
		/// </summary>
		protected override void EstimateLoan()
		{
			// Action for retry
			parent.SetRetryAction(RequestLoan);

			RequestLoan();
		}

		/// <summary>
		/// Run the Web API Call
		/// </summary>
		private void RequestLoan()
		{
			AM.API.Finance.OnSendExpressLoanEstimationFinished += OnEstimationProcessed;

			ExpressLoanEstimation();
		}

		private void ExpressLoanEstimation()
		{
			// Activate loader
			FullScreenLoader.InfiniteLoader.StaticBeginLoading("");

			AM.API.Finance.ExpressLoanEstimation(_bank.id.ToString(), _choosedLoanAmount, _weekDuration);
		}

		/// <summary>
		/// Process the result of the web request
		/// </summary>
		private void OnEstimationProcessed(ExpressLoanEstimation loanEstimation)
		{
			// Unsubscribe from web request
			AM.API.Finance.OnSendExpressLoanEstimationFinished -= OnEstimationProcessed;

			// Hide loader
			FullScreenLoader.InfiniteLoader.StaticEndLoading();

			// Check for error
			if (loanEstimation.status == 0)
			{
				ErrorPopup.DisplayErrorFromServer(loanEstimation);
				FullScreenLoader.InfiniteLoader.StaticEndLoading();

				// Nothing left to do
				return;
			}

			// Else we can move on
			var loanCharges = (long)(loanEstimation.loan.loanRate/100f * _choosedLoanAmount);
			var totalLoanCost = _choosedLoanAmount + loanCharges;
			var weeklyPayments = (totalLoanCost) / _weekDuration;

			var hash = new Hashtable();

			hash.Add("bank", _bank);
			hash.Add("choosedAmount", _choosedLoanAmount);
			hash.Add("interestRate", loanEstimation.loan.loanRate);
			hash.Add("durationWeek", _weekDuration);
			hash.Add("loanCharges", loanCharges);
			hash.Add("totalCost", totalLoanCost);
			hash.Add("weeklyPayments", weeklyPayments);
			hash.Add("loanType", "express");

			PopupOpener.HashOpenBankMakeLoanDetail(hash);
		}

		/// <summary>
		/// Update the interest rate based on the current duration
		/// </summary>
		private void UpdateInterestRate()
		{
			_interestRate = _bank.currentRate + _bank.maxRate/2f / (_bank.maxNumberOfWeek - _bank.minNumberOfWeek) * (_weekDuration - _bank.minNumberOfWeek);

			FormatAndSetNewInterestRate();
		}

		/// <summary>
		/// Format the _interestRate float and updates the label
		/// </summary>
		private void FormatAndSetNewInterestRate()
		{
			NewInterestRateLabel.text = _interestRate.ToString(LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French) ? "0.## " : "0.##",
				CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference())) + "%";
		}
	}
}
