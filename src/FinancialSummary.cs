/*
 * Builds the financial summary popup from server data. Init subscribes to the global accounting
 * event, shows a full-screen loader and sends the request. When the reply arrives, the Init*
 * methods fill labels and list grids for valuation, structural profit, flight profits, tax payment
 * mode, weekly fees, daily fees and tax calculations. Tax details come from a separate request
 * started by RequestTaxDetails and appear in their own panel. Each request begins the loader and
 * its callback ends it. Clean detaches all three API event handlers, and SelectPanel switches the
 * visible right-hand panel by name.
 */
using UnityEngine;
using I2.Loc;
using System.Linq;

public class FinancialSummary : AMPopupStandard
{
    /// <summary>
    /// Entries matched by name in SelectPanel; any of an entry's three object references may be
    /// null and is then skipped.
    /// </summary>
    public FinancialSummaryPanel[] panels;

    [Header("Valorization")]
    public UILabel valorization;

    [Header("Structural Profit")]
    public UILabel structuralProfit;
    public Helper.GridWithScrollView structuralProfitGrid;
    public GameObject structuralProfitGridElement;

    [Header("Flight Profits")]
    public UILabel flightProfits;
    public Helper.GridWithScrollView flightProfitsGrid;
    public GameObject flightProfitsGridElement;

    [Header("Weekly Fees")]
    public UILabel weeklyFees;
    public UILabel allianceTax;
    public UILabel bankLoans;
    public UILabel rentFees;
    public UILabel lastTax;
    public UILabel salaries;

    public Helper.GridWithScrollView loansGrid;
    public GameObject loansGridElement;

    public Helper.GridWithScrollView salaryGrid;
    public GameObject salaryGridElement;

    [Header("Daily Fees")]
    public UILabel dailyFees;

    public Helper.GridWithScrollView maintenanceGrid;
    public GameObject maintenanceGridElement;

    [Header("Tax Details")]
    public GameObject calculateDetails;
    public GameObject selectDetails;
    public GameObject taxInfoPanel;

    public UILabel taxDetails;
    public UILabel weeklyFlights;
    public UILabel weeklyRentCosts;
    public UILabel weeklySalaryCosts;
    public UILabel weeklyMaintenanceCosts;
    public UILabel taxCredit;
    public UILabel cargoPrime;

    public Helper.GridWithScrollView taxDetailsGrid;
    public GameObject taxDetailsGridElement;

    [Header("Tax Payment")]
    public GameObject taxPayment;
    public UIButton taxOnce;
    public UISprite taxOnceChecker;
    public UIButton taxThrice;
    public UISprite taxThriceChecker;

    public override void Init()
    {
        base.Init();
        // Subscribed before the request so the reply is caught. The handler stays attached until a
        // successful reply, so retries through RequestAccounting reuse it.
        AM.API.Finance.OnGlobalAccountingRequestFinished += OnGlobalAccountingRequestFinished;

        // The popup's retry action sends the same request again, with a fresh loader.
        SetRetryAction(RequestAccounting);

        RequestAccounting();
    }

    private void RequestAccounting()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Finance.RequestGlobalAccounting();
    }

    private static string FormatWithDollars(double value)
    {
        // Appends the dollar icon tag to the separator-formatted number. No sign is added here, so
        // callers that want "+" or "-" prefix it themselves.
        return (AMTools.FormatNumberWithSeparator(value) + " :dollars:");
    }

    /// <summary>
    /// Called when Global Accounting request is over
    /// </summary>
    private void OnGlobalAccountingRequestFinished(APIJSON.FINANCES.SummaryRequest summaryRequest)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        // A zero status counts as failure: the server error is shown and the handler stays
        // subscribed, so the reply to a retry is still received.
        if (summaryRequest.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(summaryRequest);
            return;
        }
        // Detached after success so later accounting events do not run the Init methods again,
        // which only append rows and would duplicate the grids.
        AM.API.Finance.OnGlobalAccountingRequestFinished -= OnGlobalAccountingRequestFinished;
        APIJSON.FINANCES.Summary summary = summaryRequest.summary;


        // Init valorization
        InitValorization(summary);

        // Init structural profit
        InitStructuralProfit(summary);

        // Init flight profits
        InitFlightProfits(summary);

        // Init tax payment
        InitTaxPayment(summary.taxeResearch);

        // Init weekly fees
        InitWeeklyFees(summary);

        // Init daily fees
        InitDailyFees(summary);

        // Init tax calculations
        InitTaxCalculations(summary);
    }

    private void InitFlightProfits(APIJSON.FINANCES.Summary summary)
    {
        // One row per daily entry, labelled with its date in the short "d" format. The header
        // label shows the server's total, not a sum of these rows.
        for (int i = 0; i < summary.flights.daily.Length; i++)
        {
            var access = flightProfitsGrid.AddGameObject<FinancialSummaryListElement>(flightProfitsGridElement);

            access.Key.Init(summary.flights.daily[i].amount, AMTools.GetStringFormatedFromDateWithFormat("d", summary.flights.daily[i].date.GetDateTime()));
        }
        flightProfits.text = FormatWithDollars(summary.flights.total);
    }

    private void InitTaxCalculations(APIJSON.FINANCES.Summary summary)
    {
        // Prefixes depend on the sign. Flights get "+" when zero or positive. Rent and maintenance
        // get "-" when zero or positive. A negative value gets no added prefix. Example: rental
        // 500 shows as "-500 :dollars:".
        weeklyFlights.text = (summary.flights.total >= 0 ? "+" : "") + FormatWithDollars(summary.flights.total);
        weeklyRentCosts.text = (summary.rental >= 0 ? "-" : "") + FormatWithDollars(summary.rental);
        if (AMTools.IsNullEmpty(summary.salary))
        {
            weeklySalaryCosts.text = FormatWithDollars(0);
        }
        else
        {
            // Salary is always prefixed "-" and shows the sum of all entries; amounts 30 and 20
            // give "-50 :dollars:".
            weeklySalaryCosts.text = ("-" + FormatWithDollars(summary.salary.Sum(x => x.amount)));
        }
        if (AMTools.IsNullEmpty(summary.maintenanceCosts))
        {
            weeklyMaintenanceCosts.text = FormatWithDollars(0);
        }
        else
        {
            // Only the first maintenance entry is used, matching the daily fees label.
            weeklyMaintenanceCosts.text = (summary.maintenanceCosts[0].amount >= 0 ? "-" : "") + FormatWithDollars(summary.maintenanceCosts[0].amount);
        }
    }

    private void InitDailyFees(APIJSON.FINANCES.Summary summary)
    {
        // The null check in the loop condition leaves the grid empty when there are no maintenance
        // entries.
        for (int i = 0; summary.maintenanceCosts != null && i < summary.maintenanceCosts.Length; i++)
        {
            var access = maintenanceGrid.AddGameObject<FinancialSummaryListElement>(maintenanceGridElement);

            access.Key.Init(summary.maintenanceCosts[i].amount, AMTools.GetStringFormatedFromDateWithFormat("d", summary.maintenanceCosts[i].date.GetDateTime()));
        }

        // The label shows the first entry's amount, or 0 when the array is null or empty.
        if (AMTools.IsNullEmpty(summary.maintenanceCosts))
        {
            dailyFees.text = FormatWithDollars(0);
        }
        else
        {
            dailyFees.text = FormatWithDollars(summary.maintenanceCosts[0].amount);
        }
    }

    /// <summary>
    /// Called when tax details request
    /// </summary>
    public void RequestTaxDetails()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        // Subscribed per request and removed again in the callback.
        AM.API.Finance.OnTaxesRequestFinished += OnTaxesRequestFinished;
        AM.API.Finance.RequestTaxes();
    }

    /// <summary>
    /// Called when Tax details request is over
    /// </summary>
    private void OnTaxesRequestFinished(APIJSON.FINANCES.TaxesRequest taxesRequest)
    {
        AM.API.Finance.OnTaxesRequestFinished -= OnTaxesRequestFinished;
        // Init tax details panel
        calculateDetails.SetActive(false);
        // Swaps the calculate prompt for the details view before the grid is filled.
        selectDetails.SetActive(true);

        InitTaxDetails(taxesRequest.summaryTaxes);

        // The loader ends only after the grid is built, then the TaxDetails panel is shown.
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        SelectPanel("TaxDetails");
    }

    private void InitTaxDetails(APIJSON.FINANCES.SummaryTaxes summaryTaxes)
    {
        taxDetails.text = FormatWithDollars(summaryTaxes.nextIncomeTax);
        // Colour follows the sign of the next income tax; zero leaves the label's current colour.
        if (summaryTaxes.nextIncomeTax < 0)
        {
            taxDetails.color = AMColors.NegativeNumberColor;
        }
        else if (summaryTaxes.nextIncomeTax > 0)
        {
            taxDetails.color = AMColors.PositiveNumberColor;
        }

        taxCredit.text = FormatWithDollars(summaryTaxes.creditTax);
        // Only a positive credit changes the colour; zero or negative keeps the current one.
        if (summaryTaxes.creditTax > 0)
        {
            taxCredit.color = AMColors.PositiveNumberColor;
        }

        cargoPrime.text = FormatWithDollars(summaryTaxes.cargoBonus);
        if (summaryTaxes.cargoBonus > 0)
        {
            cargoPrime.color = AMColors.PositiveNumberColor;
        }

        // One row per income tax detail record, each row initialised from that record.
        for (int i = 0; i < summaryTaxes.nextIncomeTaxDetails.Length; i++)
        {
            var access = taxDetailsGrid.AddGameObject<FinancialSummaryTaxDetailElement>(taxDetailsGridElement);

            access.Key.Init(summaryTaxes.nextIncomeTaxDetails[i]);
        }
    }

    private void InitWeeklyFees(APIJSON.FINANCES.Summary summary)
    {
        // Totals five weekly charges. Example: alliance tax 100, loans 200, rent 50, income tax 0
        // and salaries 30 + 20 = 50 give 400 :dollars: in weeklyFees.
        double sum = 0;
        allianceTax.text = FormatWithDollars(summary.allianceTax);
        sum += summary.allianceTax;
        bankLoans.text = FormatWithDollars(summary.loan.weeklyAmount);
        sum += summary.loan.weeklyAmount;
        rentFees.text = FormatWithDollars(summary.rental);
        sum += summary.rental;
        lastTax.text = FormatWithDollars(summary.incomeTax);
        sum += summary.incomeTax;
        double salarySum = AMTools.IsNullEmpty(summary.salary) ? 0 : summary.salary.Sum(x => x.amount);
        salaries.text = FormatWithDollars(salarySum);
        sum += salarySum;
        weeklyFees.text = FormatWithDollars(sum);

        // Sorts by bank id, then largest weekly amount first, and stores the result back into
        // summary.loan.list. Example: (bank 2, 500), (bank 1, 100), (bank 1, 300) become (1, 300),
        // (1, 100), (2, 500).
        summary.loan.list = (from x in summary.loan.list
                             orderby x.bank.id, x.weeklyAmount descending
                             select x).ToArray();
        for (int i = 0; i < summary.loan.list.Length; i++)
        {
            var access = loansGrid.AddGameObject<FinancialSummaryListElement>(loansGridElement);

            access.Key.Init(summary.loan.list[i].weeklyAmount, summary.loan.list[i].bank.name);
        }

        // The null check in the condition skips salary rows when the array is null; each row is
        // labelled with its date.
        for (int i = 0; summary.salary != null && i < summary.salary.Length; i++)
        {
            var access = salaryGrid.AddGameObject<FinancialSummaryListElement>(salaryGridElement);

            access.Key.Init(summary.salary[i].amount, AMTools.GetStringFormatedFromDateWithFormat("d", summary.salary[i].date.GetDateTime()));
        }
    }

    private void InitValorization(APIJSON.FINANCES.Summary summary)
    {
        valorization.text = FormatWithDollars(summary.valorization);
    }

    private void InitStructuralProfit(APIJSON.FINANCES.Summary summary)
    {
        // With no structural profit entries, the label and grid keep whatever they already show.
        if (AMTools.IsNullEmpty(summary.structuralProfit))
        {
            return;
        }
        // The label takes the first entry's amount while the grid lists every entry.
        structuralProfit.text = FormatWithDollars(summary.structuralProfit[0].amount);
        foreach (APIJSON.FINANCES.SummaryData f in summary.structuralProfit)
        {
            var access = structuralProfitGrid.AddGameObject<FinancialSummaryListElement>(structuralProfitGridElement);

            access.Key.Init(f.amount, AMTools.GetStringFormatedFromDateWithFormat("d", f.date.GetDateTime()));
        }
    }

    /// <summary>
    /// Init tax payment display
    /// </summary>
    private void InitTaxPayment(APIJSON.FINANCES.TaxeResearch taxeResearch)
    {
        // The whole payment block is hidden unless the research is unlocked.
        taxPayment.SetActive(taxeResearch.isUnlocked);

        if (taxeResearch.isUnlocked)
        {
            // Exactly one checker is visible: weekly payment true shows the thrice checker and
            // hides the once checker, false the reverse.
            taxOnceChecker.alpha = (taxeResearch.taxeWeekPayment ? 0 : 1);
            taxThriceChecker.alpha = (taxeResearch.taxeWeekPayment ? 1 : 0);
        }
    }

    /// <summary>
    /// Check tax payment
    /// </summary>
    public void CheckTaxPayment(bool taxeWeekPayment)
    {
        // Both buttons are disabled and their components switched off until the reply handler
        // turns them back on.
        taxOnce.state = UIButtonColor.State.Disabled;
        taxThrice.state = UIButtonColor.State.Disabled;
        taxOnce.enabled = false;
        taxThrice.enabled = false;
        AM.API.Finance.OnSetPaymentTypeFinished += OnSetPaymentTypeFinished;
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Finance.SetPaymentType(taxeWeekPayment);
    }

    private void OnSetPaymentTypeFinished(APIJSON.FINANCES.PaymentType paymentType)
    {
        taxOnce.state = UIButtonColor.State.Normal;
        taxThrice.state = UIButtonColor.State.Normal;
        taxOnce.enabled = true;
        taxThrice.enabled = true;
        AM.API.Finance.OnSetPaymentTypeFinished -= OnSetPaymentTypeFinished;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // Checkers follow the value returned by the server, not the value that was requested.
        if (paymentType.taxeWeekPayment)
        {
            taxOnceChecker.alpha = 0;
            taxThriceChecker.alpha = 1;
        }
        else
        {
            taxOnceChecker.alpha = 1;
            taxThriceChecker.alpha = 0;
        }
    }

    /// <summary>
    /// Remove event listener
    /// </summary>
    protected override void Clean()
    {
        base.Clean();
        // Removing a handler that is not attached has no effect, so all three are detached
        // whichever requests are pending.
        AM.API.Finance.OnSetPaymentTypeFinished -= OnSetPaymentTypeFinished;
        AM.API.Finance.OnGlobalAccountingRequestFinished -= OnGlobalAccountingRequestFinished;
        AM.API.Finance.OnTaxesRequestFinished -= OnTaxesRequestFinished;
    }

    /// <summary>
    /// UI
    /// </summary>
    public void UpdateGrid(Helper.GridWithScrollView grid)
    {
        // Sorts the rows, moves the view back to its start and refreshes the scroll bar, in that
        // order.
        grid.Sort();
        grid.ResetPosition();
        grid.RefreshScrollBar();
    }

    public void UpdateMaintenanceGrid()
    {
        UpdateGrid(maintenanceGrid);
    }

    public void UpdateLoansGrid()
    {
        UpdateGrid(loansGrid);
    }

    public void UpdateSalaryGrid()
    {
        UpdateGrid(salaryGrid);
    }

    public void UpdateTaxDetailsGrid()
    {
        UpdateGrid(taxDetailsGrid);
    }

    public void OpenStructuralProfit()
    {
        SelectPanel("StructuralProfit");
        UpdateGrid(structuralProfitGrid);
        AM.API.Agenda.RequestAgendaEndedObjectives();
    }

    public void UpdateFlightProfitsGrid()
    {
        UpdateGrid(flightProfitsGrid);
    }

    public void SelectPanel(string panelName)
    {
        // The entry whose name equals panelName gets its right panel and selected object shown and
        // its normal object hidden; every other entry gets the reverse. A name matching no entry
        // hides every right panel.
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i].rightPanel != null)
            {
                panels[i].rightPanel.SetActive(panels[i].name == panelName);
            }
            if (panels[i].selected != null)
            {
                panels[i].selected.SetActive(panels[i].name == panelName);
            }
            if (panels[i].normal != null)
            {
                panels[i].normal.SetActive(panels[i].name != panelName);
            }
        }
    }
}
