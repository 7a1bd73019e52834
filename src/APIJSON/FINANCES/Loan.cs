/*
 * Serializable reply classes for the finance screens, grouped in four forms. The financial form
 * lists banks with rate ranges and loan limits, the player's loans and stock-market loans, and a
 * repayment reply. The resources form gives currency balances, and the summary form breaks results
 * into totals and dated SummaryData series. The stock-market form prices a requested loan, and
 * Loan refers to its bank only through the small BankInfos record.
 */
using APIJSON.AIRLINE;
using APIJSON.GLOBAL;

namespace APIJSON.FINANCES
{
    /* FINANCIAL FORM */

    [System.Serializable]
    public class BankList : BaseMessage
    {
        public Bank[] list;
        public AirlineScoresInStockMarket airlineScoresInStockMarket;
    }

    [System.Serializable]
    public class LoanList : BaseMessage
    {
        /// <summary>
        /// list is a LoanData object, not an array; it holds the Loan entries and the stock-market
        /// loans in two separate arrays.
        /// </summary>
        public LoanData list;
    }

    [System.Serializable]
    public class LoanData
    {
        public Loan[] loanList;
        public StockMarketLoan[] stockMarketLoanList;
    }

    [System.Serializable]
    public class Repay : BaseMessage
    {
        /// <summary>
        /// Carries both the bank and the loan record in one reply.
        /// </summary>
        public Bank bank;
        public Loan loan;
    }

    [System.Serializable]
    public class Loan
    {
        public int amount;
        public float interest;
        public float rate;
        public int repaidAmount;
        public int toRepayAmount;
        public int nbRemainingWeeks;
        public int weeklyAmount;
        public DateTime issuedDate;
        public DateTime endDate;
        public bool canBeRepaid;
        public DateTime limitRepayDate;
        public BankInfos bank;
        /// <summary>
        /// Starts at -1 rather than 0, so a Loan with no id assigned can be told apart from a real
        /// one.
        /// </summary>
        public int id = -1;
    }

    [System.Serializable]
    public class BankInfos
    {
        public int id;
        public string name;
    }

    [System.Serializable]
    public class Bank
    {
        public int id;
        public string name;
        public string logoPath;
        public bool isUnlocked;
        public bool isClient;
        public string description;
        public float progressCurrentRate;
        public float currentRate;
        public float minRate;
        public float maxRate;
        /// <summary>
        /// Express loan limits come as three ints: the available maximum, the real maximum and the
        /// minimum allowed amount.
        /// </summary>
        public int expressLoanMaxAmountAvailable;
        public int expressLoanMaxAmountReal;
        public int expressLoanMinAmountAllowed;
        public bool appointmentUnlocked;
        public int maxStockMarketLoan;
        public int currentAppointmentLoan;
        public int expressLoansRepaidAmount;
        /// <summary>
        /// minNumberOfWeek and maxNumberOfWeek give the allowed range of week counts for this bank.
        /// </summary>
        public int minNumberOfWeek;
        public int maxNumberOfWeek;
    }

    [System.Serializable]
    public class AirlineScoresInStockMarket
    {
        public string score;
        public float scorePercent;
        public ScoreStep scoreStep;
    }

    [System.Serializable]
    public class StockMarketLoan
    {
        public DateTime createdAt;
        public int amount;
        public float estimatedStructuralProfit;
        public float reachedStructuralProfit;
        public bool isValidated;
        /// <summary>
        /// remainingTime uses the wrapped DateTime type, like the dates around it.
        /// </summary>
        public DateTime remainingTime;
        public DateTime endDate;
    }

    [System.Serializable]
    public class ScoreStep
    {
        public float percent;
        public string minStep;
        public string maxStep;
    }

    /* RESOURCES FORM */

    [System.Serializable]
    public class ResourcesRequest : BaseMessage
    {
        public Resources ressources;
    }

    [System.Serializable]
    public class Resources
    {
        public double dollar;
        public double researchDollars;
        public double amCoins;
        public double travelCards;
    }


    /* SUMMARY FORM */

    [System.Serializable]
    public class SummaryRequest : BaseMessage
    {
        public Summary summary;
    }

    [System.Serializable]
    public class Summary
    {
        public double allianceTax;
        /// <summary>
        /// Flight here is FINANCES.Flight, a total plus a daily SummaryData series, not the
        /// schedule class in APIJSON.AIRCRAFTS.
        /// </summary>
        public Flight flights;
        public double incomeTax;
        public SummaryLoan loan;
        public double rental;
        /// <summary>
        /// structuralProfit, salary and maintenanceCosts are series of dated amounts, not single
        /// totals.
        /// </summary>
        public SummaryData[] structuralProfit;
        public double valorization;
        public SummaryData[] salary;
        public double creditTax;
        public double cargoBonus;
        public double nextIncomeTax;
        /// <summary>
        /// Each entry holds a min, max, percentage and airlineTax, sent next to the single
        /// nextIncomeTax figure.
        /// </summary>
        public NextIncomeTaxDetails[] nextIncomeTaxDetails;
        public TaxeResearch taxeResearch;
        public SummaryData[] maintenanceCosts;
    }

    [System.Serializable]
    public class Flight
    {
        public double total;
        public SummaryData[] daily;
    }

    [System.Serializable]
    public class NextIncomeTaxDetails
    {
        public double max;
        public double percentage;
        public double min;
        public double airlineTax;
    }

    [System.Serializable]
    public class SummaryLoan
    {
        public double weeklyAmount;
        public SummaryLoanList[] list;
    }

    [System.Serializable]
    public class SummaryLoanList
    {
        public int id;
        public double amount;
        public double interest;
        public double repayAmount;
        public double weeklyAmount;
        public SummaryBank bank;
    }

    [System.Serializable]
    public class SummaryBank
    {
        public int id;
        public string name;
    }

    [System.Serializable]
    public class SummaryData
    {
        public DateTime date;
        public double amount;
    }

    [System.Serializable]
    public class StatementPeriode : BaseMessage
    {
        /// <summary>
        /// Statements come with the categories list, and each Statement repeats its category id,
        /// name and type inline.
        /// </summary>
        public Statement[] statements;
        public Category[] categories;
    }

    [System.Serializable]
    public class Statement
    {
        public long id;
        public int amount;
        /// <summary>
        /// date is a plain string here, unlike the DateTime fields elsewhere, and amount is an int.
        /// </summary>
        public string date;
        public string name;
        public string categoryname;
        public string categorytype;
        public long categoryid;
    }

    /* STOCK MARKET */

    [System.Serializable]
    public class StockMarketLoanRequest : BaseMessage
    {
        public StockMarketLoanData data;
    }

    [System.Serializable]
    public class StockMarketLoanData
    {
        /// <summary>
        /// Rate splits the rate into a base, a duration variation and a score variation, with total
        /// sent alongside.
        /// </summary>
        public Rate rate;
        public double requestedAmount;
        public double financialCharges;
        public double loanTotalCost;
        public double weeklyAmount;
    }

    [System.Serializable]
    public class Rate
    {
        public double baseRate;
        public double durationVariation;
        public double scoreVariation;
        public double total;
    }
}
