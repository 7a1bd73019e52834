/*
 * Finance payloads sent by the server: a tax summary, an express-loan estimate, the weekly tax
 * payment setting, a cash flow over three days, and an accounting book with its labels. Each
 * answer type derives from GLOBAL.BaseMessage and so carries the common status. The nested classes
 * only hold figures filled by field name from the JSON; no code here computes or checks them.
 */
using System;
using APIJSON.ACCOUNT.SPONSORSHIP;
// using APIJSON.ACCOUNT.WORKSHOP;
using APIJSON.AGENDA;
using APIJSON.ALERTS;
using APIJSON.ALLIANCE;
using APIJSON.EVENT;
using APIJSON.FLIGHT;
using APIJSON.GLOBAL;
using APIJSON.GIFTS;
using APIJSON.MESSAGES;
using APIJSON.USER;
// using File = Global.File;

namespace APIJSON.FINANCES
{
    [Serializable]
    public class Category
    {
        public long id;
        public string name;
    }

    [Serializable]
    public class TaxeResearch
    {
        public bool isUnlocked;
        public bool taxeWeekPayment;
    }
    
    #region TaxesRequest

    [Serializable]
    public class TaxesRequest : GLOBAL.BaseMessage
    {
        public SummaryTaxes summaryTaxes;
    }

    [Serializable]
    public class SummaryTaxes
    {
        public double creditTax;
        public double cargoBonus;
        public double nextIncomeTax;
        public NextIncomeTaxDetails[] nextIncomeTaxDetails;
    }

    #endregion TaxesRequest

    #region ExpressLoanEstimation

    [Serializable]
    public class ExpressLoanEstimation : GLOBAL.BaseMessage
    {
        public ExpressLoanEstimationLoan loan;
    }

    [Serializable]
    public class ExpressLoanEstimationLoan
    {
        public float loanRate;
        public bool isVeryInDebt;
    }

    #endregion ExpressLoanEstimation

    #region PaymentType

    [Serializable]
    public class PaymentType : GLOBAL.BaseMessage
    {
        public bool taxeWeekPayment;
    }

    #endregion PaymentType

    #region CashFlowResult

    [Serializable]
    public class CashFlowResult : GLOBAL.BaseMessage
    {
        public CashFlowDays cashFlow;
    }

    [Serializable]
    public class CashFlowDays
    {
        /// <summary>
        /// The three days are separate named fields rather than an array, so each must appear under
        /// its own key in the JSON.
        /// </summary>
        public CashFlowDay yesterday;
        public CashFlowDay today;
        public CashFlowDay tomorrow;
    }

    [Serializable]
    public class CashFlowDay
    {
        /// <summary>
        /// Every amount is a long, which holds sums beyond the int range. total arrives with the
        /// other figures and is not derived from them here.
        /// </summary>
        public long ca;
        public long flightCost;
        public long marketing;
        public long loan;
        public long sellBuy;
        public long other;
        public long total;
    }

    #endregion CashFlowResult

    #region AccountingBook2WeeksResult

    [Serializable]
    public class AccountingBookResult : GLOBAL.BaseMessage
    {
        /// <summary>
        /// Rows and translations share a key field, which is the only link between a figure and its
        /// label; nothing here matches them up.
        /// </summary>
        public AccountingOverPeriod[] accounting;
        public AccountingTranslation[] translation;
    }

    [Serializable]
    public class AccountingOverPeriod
    {
        public string key;
        /// <summary>
        /// values is a series and amount a single figure; no code here relates the two.
        /// </summary>
        public long[] values;
        public long amount;
    }

    [Serializable]
    public class AccountingTranslation
    {
        public string key;
        public string translation;
    }

    #endregion AccountingBook2WeeksResult
}
