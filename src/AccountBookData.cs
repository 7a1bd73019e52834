/*
 * Turns an accounting book result into display data: localized charge and product totals, row
 * labels, one list of daily amounts per row, and a running balance. Init must run after
 * construction. It derives the totals from the raw lines first. It then filters the translations
 * and walks the translation and accounting arrays by position. With no balance row, the balance
 * series is rebuilt from the current dollar amount and the daily debit and credit sums.
 */
using APIJSON.FINANCES;
using I2.Loc;
using System.Collections.Generic;
using System.Linq;

public class AccountBookData 
{
    #region Constants
    private const string ChargesKey = "outcomeTotal";
    private const string ProductsKey = "incomingTotal";
    private const string BalanceKey = "finances.dailyCumul";
    private const string DebitSumKey = "finances.debitSum";
    private const string CreditSumKey = "finances.creditSum";
    private const string ChargesTransKey = "Popup/PopupAccountBook/Resultats/Charges";
    private const string ProductTransKey = "Popup/PopupAccountBook/Resultats/Produits"; 
    #endregion Constants

    public RequestParameters Parameters { get; }
    public string Charges { get; private set; }
    public string Products { get; private set; }
    public List<string> Translations { get; private set; }
    public List<long> Balances { get; private set; }
    public List<List<long>> Values { get; private set; } 

    public struct RequestParameters
    {
        public string typeAccounting { get; }
        public string periodAccounting { get; }

        public RequestParameters (string type, string period)
        {
            typeAccounting = type;
            periodAccounting = period;
        }
    }

    public AccountBookData (string type, string period)
    {
        Parameters = new RequestParameters(type, period);
    }

    /// <summary>
    /// Order matters: the totals are read before the translation filter overwrites
    /// result.translation.
    /// </summary>
    public void Init(AccountingBookResult result)
    {
        AccountingOverPeriod[] accountings = result.accounting;
        InitChargeAndProduct(accountings);
        ProcessTranslationAndValueArray(result);
    }

    private void ProcessTranslationAndValueArray(AccountingBookResult result)
    {
        AccountingTranslation[] translationArray = result.translation;
        // result.translation itself is replaced, so the passed result keeps no charge or product
        // labels afterwards.
        translationArray = RemoveChargesAndProductsTranslations(result);

        Translations = new List<string>();
        // Stays -1 when no translation carries the balance key, which triggers the rebuild at the
        // end; if the key repeats, the last position wins.
        int balanceIndex = -1;
        Balances = new List<long>();
        for (int index = 0; index < translationArray.Length; index++)
        {
            string key = translationArray[index].key;
            string translation = translationArray[index].translation;
            if (key.Equals(BalanceKey))
            {
                balanceIndex = index;
            }
            else
            {
                Translations.Add(translation);
            }
        }

        AccountingOverPeriod[] valueArray = result.accounting;
        Values = new List<List<long>>();
        long[] creditSum = null;
        long[] debitSum = null;
        // index is compared with balanceIndex taken from the filtered translations, so the two
        // arrays are read as parallel. Lines with null or empty values add no row, so Values can
        // hold fewer rows than Translations has labels.
        for (int index = 0; index < valueArray.Length; index++)
        {
            long[] values = valueArray[index].values;
            if (!values.IsNullEmpty())
            {
                if (index == balanceIndex)
                {
                    for (int dayIndex = 0; dayIndex < values.Length; dayIndex++)
                    {
                        Balances.Add(values[dayIndex]);
                    }
                }
                else
                {
                    Values.Add(new List<long>());
                    List<long> lineValues = Values[Values.Count - 1];
                    for (int dayIndex = 0; dayIndex < values.Length; dayIndex++)
                    {
                        lineValues.Add(values[dayIndex]);
                    }
                }
                // The sums are captured even when they also became a visible row, for the fallback
                // balance.
                if (valueArray[index].key.Equals(DebitSumKey))
                {
                    debitSum = values;
                }
                if (valueArray[index].key.Equals(CreditSumKey))
                {
                    creditSum = values;
                }
            }
        }

        if (balanceIndex == -1)
        {
            Balances = GetBalanceFromDebitAndCredit(creditSum, debitSum, true);
        }
    }

    private void InitChargeAndProduct(AccountingOverPeriod[] accounting)
    {
        // Precomputed amounts are used only when both totals exist; otherwise the daily debit and
        // credit sums are added up, and First throws if either line is absent.
        if (accounting.Any(line => line.key.Equals(ChargesKey)) && accounting.Any(line => line.key.Equals(ProductsKey)))
        {
            SetCharges(accounting.First(x => x.key.Equals(ChargesKey)).amount);
            SetProducts(accounting.First(x => x.key.Equals(ProductsKey)).amount);
        }
        else
        {
            long[] debitSum = accounting.First(x => x.key.Equals(DebitSumKey)).values;
            if (debitSum.IsNullEmpty())
            {
                // An empty string, not a zero amount, marks a missing series.
                Charges = "";
            }
            else
            {
                // Negated sum: daily debits of -100 and -30 give 130.
                SetCharges(-debitSum.Sum());
            }
            long[] creditSum = accounting.First(x => x.key.Equals(CreditSumKey)).values;
            if (creditSum.IsNullEmpty())
            {
                Products = "";
            }
            else
            {
                SetProducts(creditSum.Sum());
            }
        }
    }

    private AccountingTranslation[] RemoveChargesAndProductsTranslations(AccountingBookResult result)
    {
        result.translation = result.translation
            .Where(translation => translation.key != ProductsKey && translation.key != ChargesKey)
            .ToArray();
        return result.translation;
    }

    private void SetProducts(long value)
    {
        // The localized term, a space, then the amount formatted with the dollar tag; SetCharges
        // does the same for charges.
        Products = LocalizationManager.GetTermTranslation(ProductTransKey) + " " + value.AddCurrencyAndFormat(":dollars:", false, false);
    }
    
    private void SetCharges(long value)
    {
        Charges = LocalizationManager.GetTermTranslation(ChargesTransKey) + " " + value.AddCurrencyAndFormat(":dollars:", false, false);
    }

    /// <summary>
    /// The first entry is the current dollar amount and each next entry subtracts one more day's
    /// credit plus debit. With 1000 dollars, credits 200, 50, 10 and debits -100, -30, -5, the
    /// result is 1000, 900, 880. The last day is never subtracted, so the list is as long as
    /// creditSum. The result is an empty list unless isHistory is set and both sums are non-empty.
    /// </summary>
    private List<long> GetBalanceFromDebitAndCredit (long[] creditSum, long[] debitSum, bool isHistory)
    {
        List<long> balances = new List<long>();
        if (isHistory && !creditSum.IsNullEmpty() && !debitSum.IsNullEmpty())
        {
            long valueSubstract = (long)ResourcesUpdater.dollars;
            balances.Add(valueSubstract);
            for (int index = 0; index < creditSum.Length - 1; index++)
            {
                long total = creditSum[index] + debitSum[index];
                valueSubstract -= total;
                balances.Add(valueSubstract);
            }
        }
        return balances;
    }
}
