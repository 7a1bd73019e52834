/*
 * Popup that extends base initialization with one step.
 */
using System.Collections;

namespace Bank.MakeLoan
{
	public class MakeALoanMenu : AMPopupWithCat
	{
		public override void InitWithParams(Hashtable hash)
		{
			base.InitWithParams(hash);

			// Runs after base setup, with the same parameters.
			SwitchCat(hash);
		}
	}
}
