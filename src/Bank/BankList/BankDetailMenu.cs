// "Bank Detail": the bank chosen in the bank list (BankEntry.OpenBankDetail hands it "bank" and "score"). Its buttons open
// that bank's loan menu on the express or the stock-market loan (MakeALoanMenu, "Bank Emprunt", by category) and the list of
// the loans taken there of either kind (LoanListMenu, "Bank Loan List"), with the parameters that those screens read.
using System.Collections;
using APIJSON.FINANCES;

namespace Bank.BankList
{
    public class BankDetailMenu : AMPopupStandard
    {
        public UIButton ExpressLoanButton;
        public UIButton MFLoanButton;
        public UIButton ExpressLoanListButton;
        public UIButton MFLoanListButton;

        APIJSON.FINANCES.Bank _bank;
        AirlineScoresInStockMarket _score;

        public override void InitWithParams(Hashtable hash)
        {
            base.InitWithParams(hash);
            _bank = hash["bank"] as APIJSON.FINANCES.Bank;
            _score = hash["score"] as AirlineScoresInStockMarket;
            HeaderMenuInfo.Header.SetMainCategory(_bank.name);

            EventDelegate.Add(ExpressLoanButton.onClick, OpenExpressLoan);
            EventDelegate.Add(MFLoanButton.onClick, OpenMFLoan);
            EventDelegate.Add(ExpressLoanListButton.onClick, OpenExpressLoanList);
            EventDelegate.Add(MFLoanListButton.onClick, OpenMFLoanList);
        }

        void OpenExpressLoan() { OpenLoan("ExpressLoan"); }

        void OpenMFLoan() { OpenLoan("MFLoan"); }

        void OpenLoan(string catName)
        {
            PopupOpener.HashOpenBankEmprunt(new Hashtable { { "catName", catName }, { "bank", _bank }, { "stockMarketScore", _score } });
        }

        void OpenExpressLoanList() { OpenLoanList("express"); }

        void OpenMFLoanList() { OpenLoanList("market"); }

        void OpenLoanList(string loanType)
        {
            PopupOpener.HashOpenBankLoanList(new Hashtable
            {
                { "loanType", loanType }, { "bankName", _bank.name }, { "logoPicturePath", _bank.logoPath }, { "bankID", _bank.id }
            });
        }
    }
}
