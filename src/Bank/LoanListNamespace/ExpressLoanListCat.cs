/*
 * Fills the express-loan category of the loan list popup. Display reads the logo path, bank name
 * and loan array from the category parameters, then builds the list before setting the header and
 * handing off to the base display. With no loans, it shows a panel naming the bank; otherwise it
 * adds one ExpressLoanEntry per loan and sorts the grid so the highest loan id comes first.
 */
using System;
using System.Collections;
using APIJSON.FINANCES;
using Helper;
using I2.Loc;
using UnityEngine;

namespace Bank.LoanListNamespace {
    public class ExpressLoanListCat : AMPopupCat {
        public GameObject LoanPrefab;
        public GameObject NoLoansPopup;
        public UILabel NoLoansText;
        public GridWithScrollView Grid;
        private string _logoPicturePath;
        private string _bankName;

        public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true) {
            // Each of "logoPicturePath", "bankName" and "loans" must be present; a missing key
            // makes ToString or Length throw.
            _logoPicturePath = catParams["logoPicturePath"].ToString();
            _bankName = catParams["bankName"].ToString();
            CreateList(catParams["loans"] as APIJSON.FINANCES.Loan[]);
            // The bank name is used as the header's translation key as it stands.
            HeaderMenuInfo.HeaderMainCategoryTranslationKey = _bankName;
            HeaderMenuInfo.HeaderTitleTranslationKey = "Popup/PopupBankLoanList/Express/Title";
            return base.Display(parent, catParams);
        }

        private void CreateList(APIJSON.FINANCES.Loan[] loans) {
            if (loans.Length == 0) {
                NoLoansPopup.SetActive(true);
                // The empty-list text uses a "#BANK" placeholder, replaced by the bank name.
                NoLoansText.text = LocalizationManager.GetTermTranslation("Popup/PopupBankLoanList/Empty").Replace("#BANK", _bankName);
            } else {
                foreach (APIJSON.FINANCES.Loan loan in loans) {
                    var entry = Grid.AddGameObject<ExpressLoanEntry>(LoanPrefab);
                    entry.Key.SetLoan(loan, _logoPicturePath, _bankName);
                }

                // Every entry is added before sorting, so the custom sorter sees all rows.
                Grid.SetSortingMode(UIGrid.Sorting.Custom);
                Grid.SetCustomSorting(SortLoans);
                Grid.ResetPosition();
                Grid.Sort();
            }
        }

        private static int SortLoans(Transform t1, Transform t2) {
            var obj1 = t1.GetComponent<ExpressLoanEntry>();
            var obj2 = t2.GetComponent<ExpressLoanEntry>();
            // Returns 1 when the first id is smaller, which puts larger ids first: with ids 5 and
            // 9, 9 is placed above 5.
            return (obj1.GetLoanID() < obj2.GetLoanID()) ? 1 : -1;
        }
    }
}
