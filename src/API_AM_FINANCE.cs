/*
 * Talks to the game server's finance endpoints for the current player: cash flow, resources and
 * coins, accounting, summary, banks, loans, statements and taxes. Each public call stamps a start
 * time, builds a URL from API_AM_Info.BASE_URL and the player id, and hands a GET or POST to
 * API_Request together with a handler. On success the handler parses the body (JsonUtility for
 * typed results, LitJson for accounting), raises the matching event and reports the elapsed time
 * through AM.SendEvent. On failure it reports through AM.RequestFailed. When the response is
 * unauthorized, it asks AM.API.User.Refresh to re-issue the same call, rebuilding the arguments
 * from the parameters the request carried.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using UnityEngine.Networking;
using LitJson;
using APIJSON.FINANCES;

public class API_AM_FINANCE : MonoBehaviour
{
    public delegate void OnCashFlowRequestFinishedHandler(string json);
    public event OnCashFlowRequestFinishedHandler OnCashFlowRequestFinished;
    /// <summary>
    /// Time.time at the moment the latest cash-flow request was sent; a second call before the
    /// first answer arrives overwrites it, so the reported duration is measured from the newer
    /// call.
    /// </summary>
    private float requestStartTimeCashFlow;

    public void RequestCashFlow()
    {
        RequestCashFlowRoutine();
    }

    /// <summary>
    /// Despite the Routine name this is a plain method, not a coroutine: it builds the URL and
    /// creates the request at once, and the answer comes back later through HandleCashFlowDelegate.
    /// </summary>
    public void RequestCashFlowRoutine()
    {
        requestStartTimeCashFlow = Time.time;

        // Unlike the other endpoints here, the player id comes after the resource path, e.g. id
        // "p1" gives BASE_URL + "/finance/cashFlow/p1?access_token=" before CheckAccessToken is
        // applied.
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/finance/cashFlow/" + API_AM_Info._id_player + "?access_token=");
        Debug.Log(url);
        // The request object is only constructed and never read again; the handler passed in is
        // what receives the response.
        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Get(url), this, HandleCashFlowDelegate);
    }

    /// <summary>
    /// On success the raw JSON string is forwarded unparsed to subscribers; on failure subscribers
    /// get no callback at all.
    /// </summary>
    void HandleCashFlowDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {
            CashFlowRequestFinished(response.responseMessage);
            // The duration is seconds of game time since the request was sent, e.g. sent at 12.5
            // and answered at 13.2 reports 0.7.
            AM.SendEvent("CashFlow", Time.time - requestStartTimeCashFlow);
        }
        else
        {
            Debug.Log("Error in RequestCashFlowRoutine:" + response.responseMessage);
            AM.RequestFailed("CashFlow", response.responseMessage);

            if (response.isUnauthorized())
            {
                // The retry goes through the public RequestCashFlow, so it takes a fresh start
                // time and builds a new URL after the refresh.
                AM.API.User.Refresh(() => { this.RequestCashFlow(); });
				return;
            }
        }
            
    }

    void CashFlowRequestFinished(string json)
    {
        // The null check keeps a call with no subscribers from throwing a NullReferenceException.
        if (OnCashFlowRequestFinished != null)
            OnCashFlowRequestFinished.Invoke(json);
    }
    public delegate void OnResourcesRequestFinishedHandler(ResourcesRequest resourcesRequest);
    public event OnResourcesRequestFinishedHandler OnResourcesRequestFinished;
    /// <summary>
    /// Start time shared by the resources and AM coins requests, so when both are in flight each
    /// reported duration runs from whichever started last.
    /// </summary>
    private float requestStartResources;
    public void RequestResources()
    {
        RequestResourcesRoutine();
    }

    public void RequestAMCoins()
    {
        RequestAMCoinsRoutine();
    }

    public void RequestResourcesRoutine()
    {
        requestStartResources = Time.time;

        // The endpoint path is spelled "ressources" and comes after the player id, e.g. BASE_URL +
        // "/p1/airline/ressources?access_token=".
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/airline/ressources?access_token=");
        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Get(url), this, HandleResourcesDelegate);
    }

    void HandleResourcesDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {

            // JsonUtility fills the public fields of ResourcesRequest from matching JSON keys; any
            // key absent from the body leaves that field at its default value.
            ResourcesRequest json = JsonUtility.FromJson<ResourcesRequest>(response.responseMessage);
            ResourcesRequestFinished(json);
            AM.SendEvent("Resources", Time.time - requestStartResources);
        }
        else
        {
            Debug.Log("Error in RequestResourcesRoutine:" + response.responseMessage);
            AM.RequestFailed("Resources", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => { this.RequestResources(); });
				return;
            }
        }    
    }

    /// <summary>
    /// Reuses requestStartResources and reports both success and failure under the "Resources"
    /// name, so AM coins timings are not told apart from resources timings.
    /// </summary>
    private void RequestAMCoinsRoutine()
    {
        requestStartResources = Time.time;

        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/airline/amcoins?access_token=");
        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Get(url), this, HandleAMCoinsDelegate);
    }

    /// <summary>
    /// On success the body is not parsed and no event is raised; only the timing is sent. The
    /// unauthorized retry calls the private routine directly.
    /// </summary>
    void HandleAMCoinsDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {
             AM.SendEvent("Resources", Time.time - requestStartResources);
        }
        else
        {
            Debug.Log("Error in RequestAMCoinsRoutine:" + response.responseMessage);
            AM.RequestFailed("Resources", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => { this.RequestAMCoinsRoutine(); });
				return;
            }
        }
    }

    /// <summary>
    /// The four resource values are written into ResourcesUpdater's static fields only when no
    /// ResourcesUpdater object is found in the scene; subscribers are notified in either case.
    /// </summary>
    void ResourcesRequestFinished( ResourcesRequest resourcesRequest)
    {
        if (GameObject.FindObjectOfType<ResourcesUpdater>() == null)
        {
            ResourcesUpdater.amCoins = resourcesRequest.ressources.amCoins;
            ResourcesUpdater.travelCards = resourcesRequest.ressources.travelCards;
            ResourcesUpdater.dollars = resourcesRequest.ressources.dollar;
            ResourcesUpdater.researchDollars = resourcesRequest.ressources.researchDollars;
        }
        if (OnResourcesRequestFinished != null)
            OnResourcesRequestFinished.Invoke(resourcesRequest);
    }
    public delegate void OnAccountingFinishedHandler(JsonData json, string jsonString);
    public event OnAccountingFinishedHandler OnAccountingRequestFinished;
    private float requestStartAccounting;
    /// <summary>
    /// With the defaults, RequestAccounting() asks for BASE_URL +
    /// "/p1/finance/accounting/history?period=daily&amp;access_token=", where p1 is the player id.
    /// </summary>
    public void RequestAccounting(string type = "history", string period="daily")
    {
       RequestAccountingRoutine(type,period);
    }

    private void RequestAccountingRoutine(string type = "history", string period="daily")
    {
        requestStartAccounting = Time.time;

        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/accounting/" + type + "?period=" + period +  "&access_token=");
        Debug.Log("Accounting:" + url);
        // Type and period travel with the request so the unauthorized retry can repeat the exact
        // same query.
        Hashtable ht = new Hashtable();
        ht.Add("type", type);
        ht.Add("period", period);

        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Get(url), this, HandleAccountingDelegate,ht);
    }

	void HandleAccountingDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.STATE.OK)
		{
			// The body is parsed with LitJson into a JsonData tree rather than a typed class; both
			// the tree and the original string are handed to subscribers.
			JsonReader reader = new JsonReader(response.responseMessage);
			JsonData json = JsonMapper.ToObject(reader);
			AccountingRequestFinished(json,response.responseMessage);
			AM.SendEvent("Accounting", Time.time - requestStartAccounting);
		}
		else
		{
			Debug.Log("Error in RequestAccountingRoutine:" + response.responseMessage);
            AM.RequestFailed("Accounting", response.responseMessage);

            if (response.isUnauthorized())
            {
                // Both values were stored as strings, so ToString returns them unchanged for the
                // repeated call.
                AM.API.User.Refresh(() => { this.RequestAccounting(passedParams["type"].ToString(), passedParams["period"].ToString()); });
				return;
            }
        }
	}

    void AccountingRequestFinished(JsonData json, string jsonString)
    {
        if (OnAccountingRequestFinished != null)
            OnAccountingRequestFinished.Invoke(json, jsonString);
    }

    public delegate void OnGlobalAccountingFinishedHandler(SummaryRequest summaryRequest);
    public event OnGlobalAccountingFinishedHandler OnGlobalAccountingRequestFinished;
    /// <summary>
    /// Start time for the summary request, read back when its answer arrives.
    /// </summary>
    private float requestStartGlobalAccounting;
    public void RequestGlobalAccounting()
    {
        RequestGlobalAccountingRoutine();
    }

    private void RequestGlobalAccountingRoutine()
    {
        requestStartGlobalAccounting = Time.time;

        // The summary endpoint takes no arguments beyond the player id.
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/summary?access_token=");
        Debug.Log("GlobalAccounting:" + url);


        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Get(url), this, HandleGlobalAccountingDelegate);
    }

    void HandleGlobalAccountingDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {
            Debug.Log(response.responseMessage);


            // The summary body is mapped onto SummaryRequest; unmatched keys are ignored and
            // missing ones stay at their defaults.
            SummaryRequest json = JsonUtility.FromJson<SummaryRequest>(response.responseMessage);
            GlobalAccountingRequestFinished(json);
            AM.SendEvent("GlobalAccounting", Time.time - requestStartGlobalAccounting);
        }
        else
        {
            Debug.Log("Error in RequestGlobalAccountingRoutine:" + response.responseMessage);
            AM.RequestFailed("GlobalAccounting", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => { this.RequestGlobalAccounting(); });
				return;
            }
        }
    }

    void GlobalAccountingRequestFinished(SummaryRequest summaryRequest)
    {
        if (OnGlobalAccountingRequestFinished != null)
            OnGlobalAccountingRequestFinished.Invoke(summaryRequest);
    }

    public delegate void OnBankFinishedHandler(APIJSON.FINANCES.BankList banks);
    public event OnBankFinishedHandler OnBankRequestFinished;
    /// <summary>
    /// Start time for the bank-list request, used only to compute the duration sent to
    /// AM.SendEvent.
    /// </summary>
    private float requestStartBank;
    public void RequestBank()
    {
        RequestBankRoutine();
    }

    private void RequestBankRoutine()
    {
        requestStartBank = Time.time;

        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/bank?access_token=");
        Debug.Log("Bank: " + url);

        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Get(url), this, HandleBankDelegate);
    }

    void HandleBankDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {
            Debug.Log(response.responseMessage);

            // The body is mapped onto a BankList object and handed to subscribers as a whole.
            APIJSON.FINANCES.BankList json = JsonUtility.FromJson<APIJSON.FINANCES.BankList>(response.responseMessage); ;
            BankRequestFinished(json);
            AM.SendEvent("Bank", Time.time - requestStartBank);
        }
        else
        {
            Debug.Log("Error in RequestBankRoutine:" + response.responseMessage);
            AM.RequestFailed("Bank", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => { this.RequestBank(); });
				return;
            }
        }
    }

    void BankRequestFinished(APIJSON.FINANCES.BankList banks)
    {
        if (OnBankRequestFinished != null)
            OnBankRequestFinished.Invoke(banks);

    }

    // Express Loan

    public delegate void OnExpressLoanFinishedHandler(LoanList loanList);
    public event OnExpressLoanFinishedHandler OnSendExpressLoanFinished;
    private float sendStartExpressLoan;
    /// <summary>
    /// Asks the server to grant an express loan from the given bank; the result is the updated loan
    /// list.
    /// </summary>
    public void SendExpressLoan(string id, long amount, int duration)
    {
        SendExpressLoanRoutine(id, amount, duration);
    }
    private void SendExpressLoanRoutine(string id, long amount, int duration)
    {
        sendStartExpressLoan = Time.time;

        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/bank/expressLoan?access_token=");
        Debug.Log("Bank: " + url);

        // The same Hashtable serves as the POST form and as the request's passed parameters, so
        // every value is stored as a string that the retry parses back.
        Hashtable postHeader = new Hashtable();
        postHeader.Add("bankId", id);
        postHeader.Add("amount", amount.ToString());
        postHeader.Add("duration", duration.ToString());

        // AM.CreateFormLegacy turns the hashtable into the POST body; the bank id is sent as a
        // form field here, not in the URL.
        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Post(url, AM.CreateFormLegacy (postHeader)), this, HandleExpressLoanDelegate,postHeader);
    }

    void HandleExpressLoanDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {
            LoanList json = JsonUtility.FromJson<LoanList>(response.responseMessage);
            SendExpressLoanFinished(json);
            AM.SendEvent("ExpressLoan", Time.time - sendStartExpressLoan);
        }
        else
        {
            Debug.Log("Error in SendExpressLoanRoutine:" + response.responseMessage);
            // Unlike the GET failures, the failure report also receives the submitted form values.
            AM.RequestFailed("ExpressLoan", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                // Values round-trip through strings, e.g. amount 250000 is stored as "250000" and
                // long.Parse turns it back into 250000 for the new call.
                AM.API.User.Refresh(() => { this.SendExpressLoan(passedParams["bankId"].ToString(), long.Parse(passedParams["amount"].ToString()), int.Parse(passedParams["duration"].ToString())); });
				return;
            }
        }
    }

    void SendExpressLoanFinished(LoanList loanList)
    {
        if (OnSendExpressLoanFinished != null)
            OnSendExpressLoanFinished.Invoke(loanList);
    }

    // Market Loan

    public delegate void OnMarketLoanEstimationFinishedHandler(StockMarketLoanRequest stockMarketLoan);
    public event OnMarketLoanEstimationFinishedHandler OnSendMarketLoanEstimationFinished;
    private float sendStartMarketLoanEstimation;
    /// <summary>
    /// Asks for an estimate of a stock-market loan; the ts argument is sent under the name
    /// estimatedStructuralProfit.
    /// </summary>
    public void SendMarketLoanEstimation(string id, long amount, int duration, float growthRate, double ts)
    {
        SendMarketLoanEstimationRoutine(id, amount, duration, growthRate, ts);
    }
    private void SendMarketLoanEstimationRoutine(string id, long amount, int duration, float growthRate, double ts)
    {
        sendStartMarketLoanEstimation = Time.time;

        // The bank id goes into the URL path for the estimate, so it is kept out of the form body.
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/bank/" + id + "/stockMarketLoan?access_token=");
        Debug.Log("MarketLoanEstimation: " + url);

        // Holds only the four fields that are posted as the form.
        Hashtable postHeaderBeforeSorted = new Hashtable();
        postHeaderBeforeSorted.Add("amount", amount.ToString());
        postHeaderBeforeSorted.Add("duration", duration.ToString());
        // InvariantCulture keeps a dot as the decimal separator whatever the device locale, e.g.
        // 0.05 is sent as "0.05" rather than "0,05".
        postHeaderBeforeSorted.Add("growthRate", growthRate.ToString(CultureInfo.InvariantCulture));
        postHeaderBeforeSorted.Add("estimatedStructuralProfit", ts.ToString(CultureInfo.InvariantCulture));

        // A copy with bankId added is what travels with the request, so the retry can rebuild the
        // URL without that key leaking into the posted form.
        var postHeader = new Hashtable(postHeaderBeforeSorted);
        postHeader.Add("bankId", id);

        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Post(url, AM.CreateFormLegacy (postHeaderBeforeSorted)), this, HandleMarketLoanEstimationDelegate,postHeader);
    }

    void HandleMarketLoanEstimationDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {
            StockMarketLoanRequest json = JsonUtility.FromJson<StockMarketLoanRequest>(response.responseMessage);
            SendMarketLoanEstimationFinished(json);
            AM.SendEvent("MarketLoanEstimation", Time.time - sendStartMarketLoanEstimation);
        }
        else
        {
            Debug.Log("Error in SendMarketLoanEstimationRoutine:" + response.responseMessage);
            AM.RequestFailed("MarketLoanEstimation", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                // Parsing with InvariantCulture mirrors how the values were written, so growthRate
                // and the profit come back exactly as first sent.
                AM.API.User.Refresh(() => { this.SendMarketLoanEstimation(passedParams["bankId"].ToString(), long.Parse(passedParams["amount"].ToString()), int.Parse(passedParams["duration"].ToString()), float.Parse(passedParams["growthRate"].ToString(), CultureInfo.InvariantCulture), double.Parse(passedParams["estimatedStructuralProfit"].ToString(), CultureInfo.InvariantCulture)); });
				return;
            }
        }
    }

    void SendMarketLoanEstimationFinished(StockMarketLoanRequest stockMarketLoan)
    {
        if (OnSendMarketLoanEstimationFinished != null)
            OnSendMarketLoanEstimationFinished.Invoke(stockMarketLoan);
    }

    public delegate void OnMarketLoanFinishedHandler(LoanList loanList);
    public event OnMarketLoanFinishedHandler OnSendMarketLoanFinished;
    private float sendStartMarketLoan;

    /// <summary>
    /// Takes out the market loan itself; unlike the estimate, the bank id is sent in the form and
    /// the URL has no bank segment.
    /// </summary>
    public void SendMarketLoan(string id, long amount, int duration, float growthRate, double ts)
    {
        SendMarketLoanRoutine(id, amount, duration, growthRate, ts);
    }
    private void SendMarketLoanRoutine(string id, long amount, int duration, float growthRate, double ts)
    {
        sendStartMarketLoan = Time.time;

        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/bank/stockMarketLoan?access_token=");
        Debug.Log("MarketLoan: " + url);

        Hashtable postHeader = new Hashtable();
        postHeader.Add("bankId", id);
        postHeader.Add("amount", amount.ToString());
        postHeader.Add("duration", duration.ToString());
        postHeader.Add("growthRate", growthRate.ToString(CultureInfo.InvariantCulture));
        postHeader.Add("estimatedStructuralProfit", ts.ToString(CultureInfo.InvariantCulture));

        // The form hashtable doubles as the passed parameters for the retry.
        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Post(url, AM.CreateFormLegacy(postHeader)), this, HandleMarketLoanDelegate, postHeader);
    }

    void HandleMarketLoanDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {
            LoanList json = JsonUtility.FromJson<LoanList>(response.responseMessage);
            SendMarketLoanFinished(json);
            AM.SendEvent("MarketLoan", Time.time - sendStartMarketLoan);
        }
        else
        {
            Debug.Log("Error in SendMarketLoanRoutine:" + response.responseMessage);
            // Unlike the estimate, this failure report is not given the submitted values.
            AM.RequestFailed("MarketLoan", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => { this.SendMarketLoan(passedParams["bankId"].ToString(), long.Parse(passedParams["amount"].ToString()), int.Parse(passedParams["duration"].ToString()), float.Parse(passedParams["growthRate"].ToString(), CultureInfo.InvariantCulture), double.Parse(passedParams["estimatedStructuralProfit"].ToString(), CultureInfo.InvariantCulture)); });
				return;
            }
        }
    }

    void SendMarketLoanFinished(LoanList loanList)
    {
        if (OnSendMarketLoanFinished != null)
            OnSendMarketLoanFinished.Invoke(loanList);
    }



    // Loans

    public delegate void OnLoansFinishedHandler(LoanList loanList);
    public event OnLoansFinishedHandler OnLoansRequestFinished;
    private float requestStartLoans;
    /// <summary>
    /// Requests the loans held with one bank; the bank id is placed in the URL path.
    /// </summary>
    public void RequestLoans(string id)
    {
        RequestLoansRoutine(id);
    }

    private void RequestLoansRoutine(string id)
    {
        requestStartLoans = Time.time;

        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/bank/" + id + "/loan?access_token=");
        Debug.Log(url);
        Hashtable ht = new Hashtable();
        // Only the bank id is kept for the retry, under the key "id".
        ht.Add("id", id);

        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Get(url), this, HandleLoansDelegate,ht);
    }

    void HandleLoansDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {
            Debug.Log(response.responseMessage);

            LoanList json = JsonUtility.FromJson<LoanList>(response.responseMessage); ;
            LoansRequestFinished(json);
            AM.SendEvent("Loans", Time.time - requestStartLoans);
        }
        else
        {
			Debug.Log("Error in RequestLoansRoutine:" + response.responseMessage);
            AM.RequestFailed("Loans", response.responseMessage);

            if (response.isUnauthorized())
            {
				AM.API.User.Refresh (() => { this.RequestLoans (passedParams ["id"].ToString()); });
				return;
			}
        }
    }
    void LoansRequestFinished(LoanList loanList)
    {
        if (OnLoansRequestFinished != null)
            OnLoansRequestFinished.Invoke(loanList);
    }

    public delegate void OnRepayExpressLoanFinishedHandler(Repay repay);
    public event OnRepayExpressLoanFinishedHandler OnSendRepayExpressLoanFinished;
    private float sendStartRepayExpressLoan;
    /// <summary>
    /// Sends a repayment for one express loan; type is sent as the paymentType field.
    /// </summary>
    public void SendRepayExpressLoan(string bankId, string loanId, string type, double amount, int duration)
    {
        SendRepayExpressLoanRoutine(bankId, loanId, type, amount, duration);
    }
    private void SendRepayExpressLoanRoutine(string bankId, string loanId, string type, double amount, int duration)
    {
        sendStartRepayExpressLoan = Time.time;

        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/bank/expressLoan/repay?access_token=");
        Debug.Log("RepayExpressLoan: " + url);

        Hashtable postHeader = new Hashtable();
        postHeader.Add("bankId", bankId);
        postHeader.Add("loanId", loanId);
        postHeader.Add("paymentType", type);
        // amount is a double written with the current culture, and the retry parses it back with
        // double.Parse in that same culture.
        postHeader.Add("amount", amount.ToString());
        postHeader.Add("duration", duration.ToString());

        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Post(url, AM.CreateFormLegacy(postHeader)), this, HandleRepayExpressLoanDelegate,postHeader);
    }
    void HandleRepayExpressLoanDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {
            // A successful repayment also asks the agenda API for ended agenda events before the
            // result is parsed and subscribers are notified.
            AM.API.Agenda.RequestEndedAgendaEvents();

            Repay json = JsonUtility.FromJson<Repay>(response.responseMessage);
            SendRepayExpressLoanFinished(json);
            AM.SendEvent("RepayExpressLoan", Time.time - sendStartRepayExpressLoan);
        }
        else
        {
            Debug.Log("Error in SendRepayExpressLoanRoutine:" + response.responseMessage);
            AM.RequestFailed("RepayExpressLoan", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                // All five values are rebuilt from their string forms for the repeated repayment.
                AM.API.User.Refresh(() => { this.SendRepayExpressLoan(passedParams["bankId"].ToString(), passedParams["loanId"].ToString(), passedParams["paymentType"].ToString(), double.Parse(passedParams["amount"].ToString()), int.Parse(passedParams["duration"].ToString())); });
				return;
            }
        }
    }

    void SendRepayExpressLoanFinished(Repay repay)
    {
        if (OnSendRepayExpressLoanFinished != null)
            OnSendRepayExpressLoanFinished.Invoke(repay);
    }

    public delegate void OnFinanceStatementFinishedHandler(StatementPeriode statementPeriode);
    public event OnFinanceStatementFinishedHandler OnFinanceStatementFinished;
    private float requestStartStatement;

    /// <summary>
    /// areFlightsGrouped is a string placed into the URL as is, and page selects one page of the
    /// statement.
    /// </summary>
    public void RequestStatement(string period, string areFlightsGrouped, int page)
    {
        RequestStatementRoutine(period, areFlightsGrouped, page);
    }

    private void RequestStatementRoutine(string period, string areFlightsGrouped, int page)
    {
        requestStartStatement = Time.time;

        // For example period "weekly", areFlightsGrouped "true" and page 2 give BASE_URL +
        // "/p1/finance/statements/weekly/true/2?access_token=".
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/statements/"
         + period + "/" + areFlightsGrouped + "/" + page + "?access_token=");
        Debug.Log("Request Statement: " + url);

        Hashtable ht = new Hashtable();
        ht.Add ("period", period);
        ht.Add ("areFlightsGrouped", areFlightsGrouped);
        // page is stored as a boxed int, which is why the retry can unbox it with a plain (int)
        // cast; storing any other numeric type would make that cast throw.
        ht.Add ("page", page);

        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Get(url), this, HandleStatementDelegate,ht);
    }

    void HandleStatementDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.STATE.OK)
        {
            Debug.Log(response.responseMessage);

            StatementPeriode json = JsonUtility.FromJson<StatementPeriode>(response.responseMessage);
            FinanceStatementFinished(json);
            // Timing and failures for statements are reported under the name "Tresorerie".
            AM.SendEvent("Tresorerie", Time.time - requestStartStatement);
        }
        else
        {
            Debug.Log("Error in RequestStatementRoutine:" + response.responseMessage);
            AM.RequestFailed("Tresorerie", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => { this.RequestStatement(passedParams["period"].ToString(), passedParams["areFlightsGrouped"].ToString(), (int)passedParams["page"]); });
				return;
            }
        }
    }

    void FinanceStatementFinished(StatementPeriode statementPeriode)
    {
        if (OnFinanceStatementFinished != null)
            OnFinanceStatementFinished.Invoke(statementPeriode);
    }

	/// <summary>
	/// The three requests below use inline handlers instead of the named handler-and-finish pairs
	/// above, and raise these events directly.
	/// </summary>
	public delegate void OnTaxesRequestFinishedHandler(APIJSON.FINANCES.TaxesRequest taxesRequest);
	public event OnTaxesRequestFinishedHandler OnTaxesRequestFinished;
	public delegate void OnSetPaymentTypeFinishedHandler(APIJSON.FINANCES.PaymentType paymentType);
	public event OnSetPaymentTypeFinishedHandler OnSetPaymentTypeFinished;
	public delegate void OnSendExpressLoanEstimationFinishedHandler(APIJSON.FINANCES.ExpressLoanEstimation loanEstimation);
	public event OnSendExpressLoanEstimationFinishedHandler OnSendExpressLoanEstimationFinished;

	/// <summary>
	/// The start time is a local captured by the handler, so overlapping calls each measure their
	/// own duration instead of sharing a field.
	/// </summary>
	public void RequestTaxes()
	{
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/taxes" + "?access_token=");
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.FINANCES.TaxesRequest result = JsonUtility.FromJson<APIJSON.FINANCES.TaxesRequest>(response.responseMessage);
				if (OnTaxesRequestFinished != null) OnTaxesRequestFinished(result);
				AM.SendEvent("Taxes", Time.time - start);
			}
			else
			{
				AM.RequestFailed("Taxes", response.responseMessage);
				// The retry calls RequestTaxes again, which takes a fresh start time and URL.
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestTaxes());
			}
		});
	}

	// weekPayment: the taxes are paid each week (else once)
	public void SetPaymentType(bool weekPayment)
	{
		// Time.time at send, captured by the handler below to compute the duration reported on
		// success.
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/taxes/paymentType" + "?access_token=");
		// The flag is posted as a number, true as 1 and false as 0.
		Hashtable form = new Hashtable { { "weekPayment", weekPayment ? 1 : 0 } };
		new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(form)), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.FINANCES.PaymentType result = JsonUtility.FromJson<APIJSON.FINANCES.PaymentType>(response.responseMessage);
				if (OnSetPaymentTypeFinished != null) OnSetPaymentTypeFinished(result);
				AM.SendEvent("SetPaymentType", Time.time - start);
			}
			else
			{
				AM.RequestFailed("SetPaymentType", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => SetPaymentType(weekPayment));
			}
		});
	}

	/// <summary>
	/// Estimates an express loan from the given bank before it is taken; the weeks argument is
	/// posted as the duration field.
	/// </summary>
	public void ExpressLoanEstimation(string bankId, long amount, int weeks)
	{
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/finance/bank/" + bankId + "/expressLoan/estimation" + "?access_token=");
		// Unlike SendExpressLoan, amount and duration go into the form as a boxed long and int
		// rather than strings; the retry reuses the captured arguments, so nothing is parsed back.
		Hashtable form = new Hashtable { { "amount", amount }, { "duration", weeks } };
		new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(form)), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.FINANCES.ExpressLoanEstimation result = JsonUtility.FromJson<APIJSON.FINANCES.ExpressLoanEstimation>(response.responseMessage);
				if (OnSendExpressLoanEstimationFinished != null) OnSendExpressLoanEstimationFinished(result);
				AM.SendEvent("ExpressLoanEstimation", Time.time - start);
			}
			else
			{
				AM.RequestFailed("ExpressLoanEstimation", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => ExpressLoanEstimation(bankId, amount, weeks));
			}
		});
	}
}
