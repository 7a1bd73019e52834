/*
 * Fills one tax-bracket row from a NextIncomeTaxDetails entry: the min and max bounds and the
 * airline tax get separator formatting and the ":dollars:" suffix, while the percentage is shown
 * unformatted with " %".
 */
using UnityEngine;

public class FinancialSummaryTaxDetailElement : MonoBehaviour
{
    public UILabel from;
    public UILabel to;
    public UILabel taxPercent;
    public UILabel amount;

    public void Init(APIJSON.FINANCES.NextIncomeTaxDetails taxDetails)
    {
        from.text = AMTools.FormatNumberWithSeparator(taxDetails.min) + " :dollars:";
        to.text = AMTools.FormatNumberWithSeparator(taxDetails.max) + " :dollars:";
        taxPercent.text = taxDetails.percentage + " %";
        amount.text = AMTools.FormatNumberWithSeparator(taxDetails.airlineTax) + " :dollars:";
    }
}
