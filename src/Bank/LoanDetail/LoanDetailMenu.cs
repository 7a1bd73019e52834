/*
 * Fills a read-only view of an existing loan from a hashtable and offers repayment only when the
 * loan allows it. The total shown is the amount plus the interest. Pressing repay forwards the
 * same three hash entries, the loan, logo path and bank name, to the repay popup.
 */
using System.Collections;
using APIJSON.FINANCES;
using Bank.Loan;
using Bank.MakeLoan;
using I2.Loc;
// using NewAssets.Script;
// using NewAssets.Script.Windows.Bank.LoanList;
using UnityEngine;

namespace Bank.LoanDetail
{
	/// <summary>
	/// Shows a detailed Loan
	/// </summary>
	public class LoanDetailMenu : AMPopupStandard
	{
		// Picture
		public UITexture BankLogoUITexture;

		// Labels
		public UILabel LoanedAmountLabel;
		public UILabel InterestRateLabel;
		public UILabel ChargesLabel;
		public UILabel TotalLoanLabel;
		public UILabel AlreadyRepayedLabel;
		public UILabel ToRepayLabel;
		public UILabel HebdoRepayLabel;
		public UILabel LoanEndDateLabel;
		public UILabel CantRepayLabel;

		// Buttons
		public Helper.Button RepayButton;
		public GameObject RepayButtonInactive;

		// Hash
		private APIJSON.FINANCES.Loan _loan;
		private string _logoPicturePath;

		// For next menu
		private string _bankName;

		/// <summary>
		/// Parameters Hash must be composed of loan=Loan, logoPicturePath=string, bankName=string
		/// </summary>
		public override void InitWithParams(Hashtable hash)
		{
			base.InitWithParams(hash);

			// All three entries are read before SetData, which uses them.
			_loan = hash["loan"] as APIJSON.FINANCES.Loan;
			_logoPicturePath = hash["logoPicturePath"].ToString();
			_bankName = hash["bankName"].ToString();

			SetData();

			// The header uses the loan's own bank name. _bankName is only passed on to the repay
			// popup.
			HeaderMenuInfo.Header.SetMainCategory(_loan.bank.name);
		}

		private void SetData()
		{
			// Logo
			Helper.WebTextureHelper.Instantiate(
				_logoPicturePath,
				BankLogoUITexture
			).Load();

			// Labels
			LoanedAmountLabel.text = _loan.amount.AddCurrencyAndFormat();
			SetInterestRate();
			ChargesLabel.text = _loan.interest.AddCurrencyAndFormat();
			// Example: an amount of 1,000,000 with interest of 80,000 shows 1,080,000.
			TotalLoanLabel.text = (_loan.amount + _loan.interest).AddCurrencyAndFormat();
			AlreadyRepayedLabel.text = _loan.repaidAmount.AddCurrencyAndFormat();
			ToRepayLabel.text = _loan.toRepayAmount.AddCurrencyAndFormat();
			HebdoRepayLabel.text = _loan.weeklyAmount.AddCurrencyAndFormat();

			// End date
			LoanEndDateLabel.text = "g".GetStringFormatedFromDateWithFormat(_loan.endDate.GetDateTime());

			SetRepayButton();
		}

		private void SetRepayButton()
		{
			// Can repay
			if (_loan.canBeRepaid)
			{
				CantRepayLabel.gameObject.SetActive(false);

				RepayButton.uiButton.gameObject.SetActive(true);
				RepayButtonInactive.SetActive(false);

				RepayButton.AddEvent(RepayLoan);
			}
			else
			{
				// Show why
				CantRepayLabel.gameObject.SetActive(true);
				// When the loan cannot be repaid, #DATE# is replaced by limitRepayDate in the "g"
				// format, and the inactive placeholder button takes the real button's place.
				CantRepayLabel.text =
					"Popup/PopupMadeLoanDetail/CantRepay".locRaw()
						.Replace("#DATE#", "g".GetStringFormatedFromDateWithFormat(_loan.limitRepayDate.GetDateTime()));

				RepayButton.uiButton.gameObject.SetActive(false);
				RepayButtonInactive.SetActive(true);
			}
		}

		private void RepayLoan()
		{
			var hash = new Hashtable();

			hash.Add("loan", _loan);
			hash.Add("logoPicturePath", _logoPicturePath);
			hash.Add("bankName", _bankName);

			PopupOpener.HashOpenBankLoanRepay(hash);
		}

		private void SetInterestRate()
		{
			// French puts a space before the percent sign: a rate of 7.456 shows as "7.46 %" in
			// French and "7.46%" otherwise.
			InterestRateLabel.text = LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French) ? $"{_loan.rate:0.##} %" : $"{_loan.rate:0.##}%";
		}
	}
}
