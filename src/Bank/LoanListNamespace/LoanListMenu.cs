/*
 * Requests a bank's loans from the finance API and opens the matching list category.
 * InitWithParams reads the loan type, bank name, logo path and bank id, subscribes to the
 * loans-finished event, registers the request as the retry action and sends it. The handler
 * unsubscribes itself, then either shows the server error and closes the popup, or switches to the
 * express or MF category with the loans in a hashtable.
 */
using System.Collections;
using static AM; // AM is the API root class
using APIJSON;
using APIJSON.FINANCES;
using I2.Loc;

namespace Bank.LoanListNamespace {
    public class LoanListMenu : AMPopupWithCat {
        private LoanList _loanList;
        private string _loanType;
        private string _bankName;
        private string _logoPicturePath;
        private string _id;

        public override void InitWithParams(Hashtable hash) {
            base.InitWithParams(hash);
            _loanType = hash["loanType"].ToString();
            _bankName = hash["bankName"].ToString();
            _logoPicturePath = hash["logoPicturePath"].ToString();
            _id = hash["bankID"].ToString();

            // The subscription has to be in place before RequestLoans so the response is not
            // missed.
            API.Finance.OnLoansRequestFinished += OnLoanListGot;
            SetRetryAction(RequestLoans);
            RequestLoans();
        }

        private void RequestLoans() {
            FullScreenLoader.InfiniteLoader.StaticBeginLoading();
            // The full-screen loader started here stays up until OnLoanListGot ends it in either
            // branch.
            API.Finance.RequestLoans(_id);
        }

        private void OnLoanListGot(LoanList loanList) {
            API.Finance.OnLoansRequestFinished -= OnLoanListGot;
            if (loanList.status == (int) APIErrorCode.STATUS_ERR) {
                FullScreenLoader.InfiniteLoader.StaticEndLoading();
                ErrorPopup.DisplayErrorFromServer(loanList);
                // Closing the error popup also closes this popup, since there is no list to show.
                ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            } else {
                _loanList = loanList;
                var hash = new Hashtable{{"bankName", _bankName}};
                // Only the exact string "express" picks the express list; any other loan type goes
                // to the MF list, which also gets the server's in-game time.
                if (_loanType == "express") {
                    hash.Add("loans", _loanList.list.loanList);
                    hash.Add("logoPicturePath", _logoPicturePath);
                    SwitchCatExplicit("ExpressLoanList", true, hash);
                } else {
                    hash.Add("loans", _loanList.list.stockMarketLoanList);
                    hash.Add("serverDateTime", loanList.GetInGameDateTime());
                    SwitchCatExplicit("MFLoanList", true, hash);
                }
                FullScreenLoader.InfiniteLoader.StaticEndLoading();
            }
        }
    }
}
