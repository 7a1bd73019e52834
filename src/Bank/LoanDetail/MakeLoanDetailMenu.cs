/*
 * Shows the summary of a loan offer built by ExpressLoanCat or MFLoanCat and sends the contract
 * request when the player confirms. InitWithParams unboxes the hashtable into fields and formats
 * the rate once, then fills the header, logo, description, figures and confirm button in that
 * order. The loan-type string chooses between the express and market titles and requests. Both
 * completion events lead to one handler; on success it refreshes resources, agenda objectives and
 * the waiting list, closes all popups and opens a delivery overlay.
 */
using System;
using System.Collections;
using APIJSON;
using APIJSON.FINANCES;
// using Database;
using Helper;
using I2.Loc;
// using NewAssets.Script;
// using NewAssets.Script.Windows.Bank.LoanList;
using UnityEngine;
using LocalizationManager = I2.Loc.LocalizationManager;

namespace Bank.LoanDetail
{
	/// <summary>
	/// Shows a detailed description of the loan
	/// </summary>
	public class MakeLoanDetailMenu : AMPopupStandard
	{
		[Header("Logo")]
		public UITexture BankLogoUiTexture;

		[Header("Description")]
		public UILabel LoanDescriptionLabel;

		[Header("Figures")]
		public UILabel AskedLoanAmountLabel;
		public UILabel HebdoInterestRateLabel;
		public UILabel LoanChargeLabel;
		public UILabel LoanTotalCostLabel;
		public UILabel HebdoPaymentsLabel;
		public GameObject StructuralFundsParent;
		public UILabel StructuralFundsLabel;

		[Header("Buttons")]
		public Button ConfirmButton;

		// Called Hash
		private APIJSON.FINANCES.Bank _bank;
		private long _choosedAmount;
		private float _interestRate;
		private string _prettyInterestRate;
		private int _durationWeek;
		private long _loanCharges;
		private long _totalLoanCost;
		private long _weeklyPayments;
		private string _loanType;

		/// <summary>
		/// Read only for market loans; otherwise it keeps its default of 0.
		/// </summary>
		private long _choosedSPAmount;

		/// <summary>
		/// 9 parameters IDs are : bank, choosedAmount, interestRate, durationWeek, loanCharges, totalCost, weeklyPayments, loanType, [choosedSPAmount]
		/// </summary>
		public override void InitWithParams(Hashtable hash)
		{
			// Hash
			base.InitWithParams(hash);

			_bank = hash["bank"] as APIJSON.FINANCES.Bank;
			// Unboxing needs the exact boxed type, so a value added under a different numeric type
			// throws InvalidCastException. Both loan cats add long, float and int to match.
			_choosedAmount = (long)hash["choosedAmount"];
			_interestRate = (float)hash["interestRate"];
			// Must follow the _interestRate read, because it formats that field.
			SetPrettyInterestRate();
			_durationWeek = (int)hash["durationWeek"];
			_loanCharges = (long)hash["loanCharges"];
			_totalLoanCost = (long)hash["totalCost"];
			_weeklyPayments = (long)hash["weeklyPayments"];
			_loanType = hash["loanType"].ToString();

			// Exclusive MF IDs
			if (_loanType == "market")
			{
				// Only market hashes carry this key, so reading it for an express loan would fail.
				_choosedSPAmount = (long)hash["choosedSPAmount"];
				StructuralFundsParent.SetActive(true);
			}

			SetData();
		}

		private void SetPrettyInterestRate()
		{
			// Example: 4.5 gives "4.5 %" in French and "4.5%" otherwise.
			_prettyInterestRate = LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French) ? $"{_interestRate:0.##} %" : $"{_interestRate:0.##}%";
		}

		private void SetData()
		{
			SetHeader();
			SetLogo();
			SetDescription();
			SetFigures();
			SetConfirmButton();
		}

		private void SetHeader()
		{

			HeaderMenuInfo.Header.SetMainCategory(_bank.name);

			// Any type other than "express" gets the MF title.
			HeaderMenuInfo.Header.SetTitle(_loanType == "express" ? "Popup/PopupLoanDetail/Loan/Express/Title".locRaw() : "Popup/PopupLoanDetail/Loan/MF/Title".locRaw());
		}

		private void SetLogo()
		{
			WebTextureHelper.Instantiate(
				_bank.logoPath,
				BankLogoUiTexture
			).Load();
		}

		private void SetDescription()
		{
			LoanDescriptionLabel.text = "Popup/PopupLoanDetail/Loan/Description".locRaw().Replace("#RATE#", _prettyInterestRate);
		}

		private void SetFigures()
		{
			AskedLoanAmountLabel.text = _choosedAmount.AddCurrencyAndFormat();
			HebdoInterestRateLabel.text = _prettyInterestRate;
			LoanChargeLabel.text = _loanCharges.AddCurrencyAndFormat();
			LoanTotalCostLabel.text = _totalLoanCost.AddCurrencyAndFormat();
			HebdoPaymentsLabel.text = _weeklyPayments.AddCurrencyAndFormat();
			StructuralFundsLabel.text = _choosedSPAmount.AddCurrencyAndFormat();
		}

		private void SetConfirmButton()
		{
			// The same rule applies here: anything other than "express" goes through the market
			// request.
			if (_loanType == "express")
				ConfirmButton.AddEvent(DoExpressLoan);
			else
				ConfirmButton.AddEvent(DoMFLoan);
		}

		private void DoMFLoan()
		{
			// One subscription is added per press and removed in OnLoanContractConfirmed.
			AM.API.Finance.OnSendMarketLoanFinished += OnLoanContractConfirmed;

			// Action for retry
			SetRetryAction(SendMFLoan);

			SendMFLoan();
		}

		private void SendMFLoan()
		{
			FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
			// The market contract resends the displayed rate and the structural profit, while the
			// express contract sends only the bank, amount and duration.
			AM.API.Finance.SendMarketLoan(_bank.id.ToString(), _choosedAmount, _durationWeek, _interestRate, _choosedSPAmount);
		}

		private void DoExpressLoan()
		{
			AM.API.Finance.OnSendExpressLoanFinished += OnLoanContractConfirmed;

			// Action for retry
			SetRetryAction(SendExpressLoan);

			SendExpressLoan();
		}

		private void SendExpressLoan()
		{
			FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
			AM.API.Finance.SendExpressLoan(_bank.id.ToString(), _choosedAmount, _durationWeek);
		}

		private void OnLoanContractConfirmed(LoanList loanList)
		{
			// Unsubscribe
			AM.API.Finance.OnSendExpressLoanFinished -= OnLoanContractConfirmed;
			AM.API.Finance.OnSendMarketLoanFinished -= OnLoanContractConfirmed;

			// Check for error
			if (loanList.status == 0)
			{
				// On error the loader is closed here and the popup stays open.
				ErrorPopup.DisplayErrorFromServer(loanList);
				FullScreenLoader.InfiniteLoader.StaticEndLoading();

				// Nothing left to do
				return;
			}

			// Update resources
			ResourcesUpdater.UpdateResources();
			// After a successful contract, the agenda objectives and waiting list are requested
			// again.
			AM.API.Agenda.RequestAgendaObjectiveList();
			AM.API.WaitingList.RefreshWaitingList();

			// Close the popup
			AMPopupManager.CloseAllPopup(true);

			// End notification
			HomePage.SideOverlay.WaitingList.OpenDeliveryOverlay(_loanType == "express"
				? "Popup/PopupBankDetail/ExpressLoan/Name".locRaw()
				: "Popup/PopupBankDetail/MFLoan/Name".locRaw());
		}
	}
}
