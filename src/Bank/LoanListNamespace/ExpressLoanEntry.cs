/*
 * Shows one express loan as a row in a list. SetLoan stores the loan, logo path and bank name,
 * fills the four labels from the loan, and wires the select button. A tap packs those three stored
 * values into a hashtable and opens the loan detail popup with them. GetLoanID exposes the loan id
 * so the list can sort its rows.
 */
using System.Collections;
using System.Globalization;
using APIJSON.FINANCES;
using Helper;
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;

namespace Bank.LoanListNamespace {
    public class ExpressLoanEntry : MonoBehaviour {
        private APIJSON.FINANCES.Loan _loan;
        private string _logoPicturePath;
        private string _bankName;
        
        public UILabel LoanNameLabel;
        public UILabel RepayAmountLabel;
        public UILabel InterestRateLabel;
        public UILabel DueDateLabel;
        
        public Button SelectButton;

        /// <summary>
        /// Must be called before the row is tapped or sorted, because DisplayDetails and GetLoanID
        /// both read _loan.
        /// </summary>
        public void SetLoan(APIJSON.FINANCES.Loan loan, string logoPicturePath, string bankName) {
            _loan = loan;
            _logoPicturePath = logoPicturePath;
            _bankName = bankName;
            
            SetLoanLabel();
            SetRepayAmount();
            SetInterestRate();
            SetDueDate();
            
            SelectButton.AddEvent(DisplayDetails);
        }

        /// <summary>
        /// The keys "loan", "logoPicturePath" and "bankName" are the same ones
        /// RepayLoanMenu.InitWithParams reads from its hashtable.
        /// </summary>
        private void DisplayDetails() {
            var parameters = new Hashtable();
            parameters.Add("loan", _loan);
            parameters.Add("logoPicturePath", _logoPicturePath);
            parameters.Add("bankName", _bankName);
            PopupOpener.HashOpenBankMadeLoanDetail(parameters, false, false, true, true);
        }

        public long GetLoanID() {
            return _loan.id;    
        }

        private void SetLoanLabel() {
            // The translated name carries a "#LOAN_ID#" placeholder that is replaced by the
            // numeric loan id.
            LoanNameLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupBankLoanList/ItemLoan/Name").Replace("#LOAN_ID#", _loan.id.ToString());
        }

        private void SetRepayAmount() {
            RepayAmountLabel.text = AMTools.AddCurrencyAndFormat(_loan.toRepayAmount);
        }

        private void SetInterestRate() {
            // French puts a space before the colon and before the percent sign; other languages
            // get none.
            string rate = LocalizationManager.GetTermTranslation("BaseTranslation/Bank/InterestRate");
            if (LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French))
                rate += " :";
            else
                rate += ":";
            // "0.##" drops trailing zeros and keeps at most two decimals, e.g. 3.456 becomes
            // "3.46" and 3 becomes "3", and the user's culture picks the decimal separator (a
            // comma for French).
            rate += _loan.rate.ToString("0.##", CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference()));
            if (LocalizationManager.CurrentLanguage == LanguageEnum.ToString(LanguageEnum.Language.French))
                rate += " %";
            else
                rate += "%";
            InterestRateLabel.text = rate;
        }

        private void SetDueDate() {
            // Shows the loan's issued date, not a computed due date, in the "g" pattern (short
            // date plus short time).
            DueDateLabel.text = AMTools.GetStringFormatedFromDateWithFormat("g", _loan.issuedDate.GetDateTime());
        }
    }
}
