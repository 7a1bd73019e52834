/*
 * Each of the seven labels gets one CashFlowDay field, formatted with its currency, from the one
 * CashFlowDay that CashFlow hands to each column.
 */
using APIJSON.FINANCES;
using UnityEngine;

namespace HomePage.SideOverlay
{
	// One day's column of the cash-flow page.
	public class CashFlowColumn : MonoBehaviour
	{
		public UILabel TurnoverLabel;
		public UILabel FlightCostLabel;
		public UILabel MarketingLabel;
		public UILabel LoanLabel;
		public UILabel SellBuyLabel;
		public UILabel OtherLabel;
		public UILabel TotalLabel;

		/// <summary>
		/// The total label shows the server's total field as sent. It is not summed from the six
		/// other amounts here.
		/// </summary>
		public void Init(CashFlowDay day)
		{
			TurnoverLabel.text = day.ca.AddCurrencyAndFormat();
			FlightCostLabel.text = day.flightCost.AddCurrencyAndFormat();
			MarketingLabel.text = day.marketing.AddCurrencyAndFormat();
			LoanLabel.text = day.loan.AddCurrencyAndFormat();
			SellBuyLabel.text = day.sellBuy.AddCurrencyAndFormat();
			OtherLabel.text = day.other.AddCurrencyAndFormat();
			TotalLabel.text = day.total.AddCurrencyAndFormat();
		}
	}
}
