/*
 * Popup that lists one kind of loan for a bank. InitWithParams reads the bank id and type, shows a
 * loading indicator, subscribes to the loans response and bad-connection events, and requests the
 * loans. OnLoansRequestFinished unsubscribes, removes the indicator and adds one row prefab per
 * loan to the scroll view grid. The static _instance, set in Start, lets UpdateInfos and
 * SeekAndDestroy refresh or remove express rows by loan id.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using I2;


public class BankList : AMPopup
{
	private static BankList		_instance;
	
	[SerializeField]
	private GameObject 	_loanMarketPrefab;
	[SerializeField] 
	private GameObject 	_loanExpressPrefab;

    private string        _bankId;

    private int           _type;
    // Use this for initialization
    void Start()
    {
		_instance = this;
	}

    public override void SetParameters()
    {
        base.SetParameters();
        _loadingContainer = gameObject;
		
		EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate {
			AMPopupManager.ClosePopup ();
		});
		
		EventDelegate.Add(transform.Find("Return").GetComponent<UIEventTrigger>().onClick, delegate {
			AMPopupManager.ClosePopup ();
		});
    }

    public override void InitWithParams(Hashtable hash)
    {
        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1.0f, 11000);
        }
        // hash must hold "bankId" and a boxed int "type"; a missing key or a different boxed type
        // throws before any request is sent.
        _bankId = hash["bankId"].ToString();
        _type = (int)hash["type"];

        base.InitWithParams(hash);

		BugHandler.SetCurrentPosition ("Banque (liste)");
		AM.API.Finance.OnLoansRequestFinished +=  OnLoansRequestFinished;
		AM.API.Finance.RequestLoans(_bankId);
	    AM.API.User.OnBadConnection += HandleOnBadConnection;
    }

	void OnLoansRequestFinished(APIJSON.FINANCES.LoanList loanList)
	{
		 // Both handlers are removed on the first response, so each subscription serves one
		 // request.
		 AM.API.Finance.OnLoansRequestFinished -= OnLoansRequestFinished;
		  AM.API.User.OnBadConnection -= HandleOnBadConnection;
		if (_indicator.gameObject != null)
			Destroy (_indicator.gameObject);
		GameObject container = transform.Find("Scroll View").gameObject;
		APIJSON.FINANCES.StockMarketLoan[] 	stockMarket = null;
		APIJSON.FINANCES.Loan[] 			express		= null;
		GameObject 	pref;
		int 		max = 0;

		if (_type == 1)//Type 1 == loanMarket
		{
			pref 		= _loanMarketPrefab;
			stockMarket = loanList.list.stockMarketLoanList;
			max 		= stockMarket.Length;
			transform.Find("InfosMarket").gameObject.SetActive(true);
		}
		else if (_type == 0)// Type 0 == LoanExpress
		{
			pref 		= _loanExpressPrefab;
			express 	= loanList.list.loanList;
			max 		= express.Length;
			transform.Find("InfosExpress").gameObject.SetActive(true);
			transform.Find("TitleIco").GetComponentInChildren<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankList/TitleIco/Title2");
		}
		else
		{
			print("errur selection type liste");
			return;
		}
		
		for (int i = 0; i < max; i++)
		{
			var go = NGUITools.AddChild(container, pref);
			// Odd indexes show their Bg child, so rows 1, 3 and 5 get the alternating background.
			if (i % 2 != 0)
				go.transform.Find ("Bg").gameObject.SetActive(true);
			if (_type == 1)
				go.GetComponent<BankEmpruntMarcheElement>().Initialisation(stockMarket[i], loanList.scriptDateTime.date);
			else
				go.GetComponent<BankEmpruntExpressElement>().Initialisation(express[i], loanList.scriptDateTime.date, _bankId);
		}
		container.GetComponent<UIGrid>().Reposition();
		// With zero loans the grid stays empty and the Empty child is shown instead.
		if(max == 0)
			transform.Find("Empty").gameObject.SetActive(true);
	}
	
	public override void Close()
	{
		// Plays the popup's exit movement and detaches both handlers, covering a close before any
		// response.
		_instance.GetComponent<PopupMovement>().FromMidleToForward();
		AM.API.Finance.OnLoansRequestFinished -= _instance.OnLoansRequestFinished;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
	}

	private void FindAndUpdate(APIJSON.FINANCES.Repay repay)
	{
		// Each scroll view child whose express row carries the repaid loan's id is re-initialised
		// with the returned loan and server time.
		int id = repay.loan.id;
		GameObject cont = transform.Find("Scroll View").gameObject;
		foreach(Transform _loan in cont.transform)
		{
			if(_loan.GetComponent<BankEmpruntExpressElement>()._id == id)
				_loan.GetComponent<BankEmpruntExpressElement>().Initialisation(repay.loan, repay.scriptDateTime.date, _bankId);
		}
	}
	
	public static void UpdateInfos(APIJSON.FINANCES.Repay repay)
	{
		if(_instance != null)
			_instance.FindAndUpdate(repay);
		else
			Debug.Log("Error - BankList - Trying to access to a Null ref");
	}
	private void FindAndDel(int id)
	{
		GameObject cont = transform.Find("Scroll View").gameObject;
		foreach(Transform _loan in cont.transform)
		{
			if(_loan.GetComponent<BankEmpruntExpressElement>()._id == id)
				Destroy(_loan.gameObject);
		}
		cont.GetComponent<UIGrid>().Reposition();
	}
	
	public static void SeekAndDestroy(int id)
	{
		// Static entry points go through _instance, which stays null until Start has run; until
		// then they only log.
		if(_instance != null)
			_instance.FindAndDel(id);
		else
			Debug.Log("Error - BankList - Trying to access to a Null ref");
	}

	void HandleOnBadConnection ()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		Hashtable hash = new Hashtable();
		// Unless _refresh is set, the hash carries the request name "Loans" and the bank id;
		// otherwise an empty hash is passed.
		if (!_refresh)
		{
			hash.Add("Request", "Loans");
			hash.Add("bankId", _bankId);
		}
		errorHandler.OpenError(hash);
	}
}
