using System;
using System.Collections;
using I2.Loc;
// using NewAssets.Script;
// using NewAssets.Script.Windows.Bank.LoanList;
using UnityEngine;

namespace Bank.LoanListNamespace
{
	/// <summary>
	/// Shows a list of all loans
	/// </summary>
	public class MFLoanListCat : AMPopupCat
	{
		/// <summary>
		/// Used to create new LoanEntry
		/// </summary>
		public GameObject LoanPrefab;

		/// <summary>
		/// The Popup shown when there are no
		/// loans to display
		/// </summary>
		public GameObject NoLoansPopup;

		/// <summary>
		/// Text displayed in the Popup when the player
		/// has no loans
		/// </summary>
		public UILabel NoLoansText;

		/// <summary>
		/// The grid containing all entries
		/// </summary>
		public Helper.GridWithScrollView Grid;

		/// <summary>
		/// Used to generate the secondary header
		/// </summary>
		private string _bankName;

		/// <summary>
		/// Display the cat
		/// Hash must be [bankName,loans,serverDateTime]
		/// </summary>
		public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams, bool withLoading = true)
		{
			// Set Hash
			_bankName = catParams["bankName"].ToString();
			CreateList(catParams["loans"] as APIJSON.FINANCES.StockMarketLoan[], (DateTime)catParams["serverDateTime"]);

			// Set Header
			HeaderMenuInfo.HeaderMainCategoryTranslationKey = _bankName;
			HeaderMenuInfo.HeaderTitleTranslationKey = "Popup/PopupBankLoanList/MF/Title";

			return base.Display(parent, catParams);
		}

		private void CreateList(APIJSON.FINANCES.StockMarketLoan[] loans, DateTime serverDateTime)
		{
			// Check for no loans
			if (loans.Length == 0)
			{
				// Show no loans Popup
				NoLoansPopup.SetActive(true);

				// Set the label
				NoLoansText.text = "Popup/PopupBankLoanList/Empty".locRaw().Replace("#BANK", _bankName);
			}
			else
			{
				// Display everything else
				foreach (var loan in loans)
				{
					Grid.AddGameObject<MFLoanEntry>(LoanPrefab).Key.SetLoan(loan, serverDateTime);
				}

				// Reorder the grid by creation date, newest first
				Grid.SetSortingMode(UIGrid.Sorting.Custom);
				Grid.SetCustomSorting(SortLoans);
				Grid.ResetPosition();
				Grid.Sort();
			}
		}

		/// <summary>
		/// Sort the loan holder from the newest to the oldest
		/// Oldest if positive, Newest if negative
		/// </summary>
		/// <returns>-1 if the loan of t1 was created after the loan of t2, 1 if not</returns>
		private static int SortLoans(Transform t1, Transform t2)
		{
			var entryLeft = t1.GetComponent<MFLoanEntry>();
			var entryRight = t2.GetComponent<MFLoanEntry>();

			return  entryLeft.GetLoanCreationDate() > entryRight.GetLoanCreationDate() ? -1 : 1;
		}
	}
}
