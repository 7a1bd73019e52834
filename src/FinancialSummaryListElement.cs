/*
 * Fills one list row: the amount formatted with separators plus the ":dollars:" suffix, and the
 * date string as given.
 */
using UnityEngine;

public class FinancialSummaryListElement : MonoBehaviour
{
    public UILabel date;
    public UILabel amount;

    public void Init(double amount, string date)
    {
        this.amount.text = AMTools.FormatNumberWithSeparator(amount) + " :dollars:";
        this.date.text = date;
    }
}
