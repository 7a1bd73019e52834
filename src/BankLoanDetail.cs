/*
 * Shows one bank loan's figures in a popup and lets the player repay it early, either by typing an
 * amount or by choosing how many of the remaining weeks to settle. InitWithParams stores the bank
 * id and the loan, and SetParameters fills the detail labels and wires the buttons from that loan.
 * Both repayment paths subscribe to the finance and bad-connection events, open the overlay and
 * send the request. OnSendRepayExpressLoanFinished unsubscribes and then either refreshes the view
 * from the returned loan or closes the popup. One overlay, _panel, is reused for the loading,
 * error, success and notice states.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;

public class BankLoanDetail : AMPopup
{
	/// <summary>
	/// Set to the most recently started popup in Start.
	/// </summary>
	private static BankLoanDetail			_instance;
	
	[SerializeField]
	private  GameObject 					_weekPref;
	
	/// <summary>
	/// Loan on display; SetParameters reads it, and a successful partial repayment replaces it with
	/// the loan returned by the server.
	/// </summary>
	private APIJSON.FINANCES.Loan	    	_save	 		= null;
	[SerializeField] 
	private Transform 						_details;
	[SerializeField] 
	private Transform 						_remboursement;
	[SerializeField] 
	private Transform 						_panel;
    
	private System.DateTime         		_begin;
	private System.DateTime         		_end;
	private System.DateTime         		_actualy;
	/// <summary>
	/// Remaining weeks; it is the length of the week list, and choosing it means repaying
	/// everything.
	/// </summary>
	private int 							_nbr;
	
	private double 							_weeklyAmount;
	/// <summary>
	/// Amount parsed from the Price input; it is 0 when parsing fails or when the whole balance is
	/// repaid.
	/// </summary>
	private double 							_money;
	/// <summary>
	/// Weeks chosen in the list; OpenRemboursement resets it to _nbr.
	/// </summary>
	private int 							_dayReduce;
    private string                          _bankId;
    /// <summary>
    /// Payment type sent to the server ("amount", "duration" or "all"); HandleOnBadConnection
    /// reuses it to rebuild the request.
    /// </summary>
    private string                          _choice;

    /// <summary>
    /// True from OpenNopPanel until DisablePanel runs.
    /// </summary>
    private bool                            _isNopActivated;

    void Start()
    {
        _instance = this;
        // OnDestroy removes this subscription.
        LocalizationManager.OnLocalizeEvent += LocalizeEvent;
    }

    public override void SetParameters()
    {
        base.SetParameters();
		
		// These fields and labels are all derived from _save, so InitWithParams must have run
		// first.
		_nbr 				 = _save.nbRemainingWeeks;
		_weeklyAmount 		 = _save.weeklyAmount;
		var total 			 = (_save.amount + _save.interest);
		
		_details.Find("Carac/Somme/Label").			GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.amount, false, false) + " $";
		_details.Find("Carac/Taux/Label").			GetComponent<UILabel>().text = _save.rate + "%";
		_details.Find("Carac/Charges/Label").		GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.interest, false, false) + " $";
		_details.Find("Carac/Total/Label").			GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(total, false, false) + " $";
		_details.Find("Carac2/Rembourser/Label").	GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.repaidAmount, false, false) + " $";
		_details.Find("Carac2/Reste/Label").		GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.toRepayAmount, false, false) + " $";
		_details.Find("Carac2/Hebdo/Label").		GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.weeklyAmount, false, false) + " $";
		_details.Find("Carac2/Date/Label").			GetComponent<UILabel>().text = AMTools.GetStringFormatedFromDate(AMTools.GetDateTime(_save.endDate.date));
		// A loan that cannot be repaid yet opens the notice panel with its limit date instead of
		// the repayment view.
		if(_save.canBeRepaid == false)
            EventDelegate.Add(_details.Find("BtnRembourser").GetComponent<UIEventTrigger>().onClick, OpenNopPanel);
        else
		    EventDelegate.Add(_details.Find("BtnRembourser").GetComponent<UIEventTrigger>().onClick, OpenRemboursement);

		// At first, both Close and Return close the popup; OpenRemboursement rebinds Return.
		EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate 
		{
			AMPopupManager.ClosePopup();
		});
		
		EventDelegate.Add(transform.Find("Return").GetComponent<UIEventTrigger>().onClick, delegate 
		{
			AMPopupManager.ClosePopup();
		});
		
		EventDelegate.Add(_remboursement.Find("BtnPartie").GetComponent<UIEventTrigger>().onClick, RepayPartical);
		EventDelegate.Add(_remboursement.Find("BtnEcheances").GetComponent<UIEventTrigger>().onClick, ReduceEcheance);

		EventDelegate.Add(_panel.Find("Nop/OK").GetComponent<UIEventTrigger>().onClick, CloseThisPanel);
		
    }

    public override void InitWithParams(Hashtable hash)
    {
        // Both keys must be present in the hashtable, since SetParameters relies on _save.
        _bankId 		 = hash["bankId"].ToString();
        _save     		 = (hash["loan"] as APIJSON.FINANCES.Loan);

        base.InitWithParams(hash);
		BugHandler.SetCurrentPosition ("Banque (loan detail)");
    }
	
	void OpenRemboursement()
	{
		_details.gameObject.SetActive(false);
		_remboursement.gameObject.SetActive(true);
        transform.Find("Return/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankLoanDetail/Return/Label1");
		// The old handler is cleared first, so Return only goes back to the details and no longer
		// closes the popup.
		transform.Find("Return").GetComponent<UIEventTrigger>().onClick.Clear();
		EventDelegate.Add(transform.Find("Return").GetComponent<UIEventTrigger>().onClick, ReturnToDetail);
		
		// With _nbr 3, a weekly amount of 100 and 280 left to repay, the rows read 100 $, 200 $
		// and 280 $; the last row shows the whole remaining balance.
		for(int i = 1; i <= _nbr ; i++)
		{
			var week = NGUITools.AddChild(_remboursement.Find("Reduction/Opened/ScrollView").gameObject, _weekPref);
			if(i == _nbr)
				week.GetComponent<UILabel>().text = i + " " + ScriptLocalization.Get("Popup/PopupBankLoanDetail/BankLoanDetail/Week") + " - " + AMTools.FormatNumberWithSpace(_save.toRepayAmount, false, false) + " $";
			else
				week.GetComponent<UILabel>().text = i + " " + ScriptLocalization.Get("Popup/PopupBankLoanDetail/BankLoanDetail/Week") + " - " + AMTools.FormatNumberWithSpace((i * _save.weeklyAmount), false, false) + " $";
            // HD screens use doubled label, collider and stripe sizes.
            week.GetComponent<UILabel>().width = (AMTools.isHD == true ? 600 : 300);
            week.GetComponent<BoxCollider>().size = new Vector3((AMTools.isHD == true ? 620 : 310), (AMTools.isHD == true ? 150 : 75), 1.0f);
            week.GetComponent<BoxCollider>().center = new Vector3((AMTools.isHD == true ? 310 : 155), 0, 0);
            // Even rows get a visible background stripe.
            if (i % 2 == 0)
            {
                week.transform.Find("Background").gameObject.SetActive(true);
                week.transform.Find("Background").GetComponent<UISprite>().width = ( AMTools.isHD == true ? 1000 : 500);
            }
			// The handler is bound by method name, and parameter 0 carries i, so each row passes
			// its own week count to ChooseAWeek.
			EventDelegate del = new EventDelegate(this, "ChooseAWeek");
			del.parameters[0].value = i;
			EventDelegate.Add(week.GetComponent<UIEventTrigger>().onClick, del);
		}
		_remboursement.Find("Reduction/Closed/SELECTION").GetComponent<UILabel>().text = _nbr + " "+ ScriptLocalization.Get("Popup/PopupBankLoanDetail/BankLoanDetail/Week") + " - " + AMTools.FormatNumberWithSpace(_save.toRepayAmount, false, false) + " $";
		// The default selection is every week, which ReduceEcheance sends as "all".
		_dayReduce = _nbr;
		_remboursement.Find("Reste").GetComponent<UILabel>().text 		= AMTools.FormatNumberWithSpace(_save.toRepayAmount, false, false) + " $";
		// The slider shows repaid over still-to-repay; for example, 200 repaid and 800 left gives
		// 0.25.
		_remboursement.Find("Purcent").GetComponent<UISlider>().value 	= (float)_save.repaidAmount / (float)_save.toRepayAmount;
		_remboursement.Find("Purcent").GetComponent<UISlider>().ForceUpdate();
	}
	
	void ChooseAWeek(int val)
	{
		// Closes the dropdown and prices the choice as val times the weekly amount, for example 2
		// × 150 = 300 $. This holds even for the last week, unlike the list's last row.
		_dayReduce = val;
		_remboursement.Find("Reduction/Opened").gameObject.SetActive(false);
		_remboursement.Find("Reduction/Closed/SELECTION").GetComponent<UILabel>().text = val + " " + ScriptLocalization.Get("Popup/PopupBankLoanDetail/BankLoanDetail/Week")+ " - " + AMTools.FormatNumberWithSpace((val * _weeklyAmount), false, false) + " $";
	}
	
	void PriceParticalChange()
	{
		string number = _remboursement.Find("Price").GetComponent<UIInput>().value;
		// Removes the space separators that FormatNumberWithSpace adds, so "1 500" parses as 1500;
		// unparsable text becomes 0.
		number = number.Replace(" ", string.Empty);
		if(!double.TryParse(number, out _money))
			_money = 0;
		print(_money);
	}
	
	void RepayPartical()
	{
		PriceParticalChange();
		_choice = "amount";
		// An amount exactly equal to the balance is sent as "all" with an amount of 0.
		if(_money == _save.toRepayAmount)
		{
			_money = 0;
			_choice = "all";
		}
		OpenWaitingPanel();
		// The handler is subscribed before sending so the response is caught. It is removed in the
		// result handler, in SwitchReturnBtn and in Close.
		AM.API.Finance.OnSendRepayExpressLoanFinished += OnSendRepayExpressLoanFinished;
		AM.API.Finance.SendRepayExpressLoan(_bankId, _save.id.ToString(), _choice, _money, 0);
		AM.API.User.OnBadConnection += HandleOnBadConnection;
	}
	
	void ReduceEcheance()
	{
		_choice = "duration";
		// Choosing every remaining week is sent as "all" with a duration of 0.
		if(_dayReduce == _nbr)
		{
			_dayReduce = 0;
			_choice = "all";
		}
		print(_dayReduce);
		OpenWaitingPanel();
		AM.API.Finance.OnSendRepayExpressLoanFinished += OnSendRepayExpressLoanFinished;
		AM.API.Finance.SendRepayExpressLoan(_bankId, _save.id.ToString(), _choice, 0, _dayReduce);
		AM.API.User.OnBadConnection += HandleOnBadConnection;
	}
	
	void OnSendRepayExpressLoanFinished(APIJSON.FINANCES.Repay repay)
	{
		AM.API.Finance.OnSendRepayExpressLoanFinished -= OnSendRepayExpressLoanFinished;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		// A status of 0 or below counts as a refusal: the server message is shown, and the overlay
		// closes after 0.4 s plus the tween.
		if(repay.status <= 0)
		{
			_panel.Find("Error").GetComponent<UILabel>().text = repay.message;
			_panel.Find("Error").gameObject.SetActive(true);
			StartCoroutine(ClosePanel());
			print("Tu ne peux rembourser");
		}
		else
		{
			_panel.Find("Valider").gameObject.SetActive(true);
		BankDetail.BankInfos(repay.bank);
		print("Loan:" + repay.loan);
			// A returned loan with an id other than -1 is still open, so labels and state are
			// refreshed from it. Otherwise the loan is removed from BankList and the popup closes
			// after one second.
			if(repay.loan != null && repay.loan.id != -1)
			{
				APIJSON.FINANCES.Loan _loanUpdate = repay.loan;
				print("Loan Repay:" + _loanUpdate.id);
				_nbr 				 = _loanUpdate.nbRemainingWeeks;
				_weeklyAmount 		 = _loanUpdate.weeklyAmount;
				var total 			 = (_loanUpdate.amount + _loanUpdate.interest);
				
				_details.Find("Carac/Somme/Label").			GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_loanUpdate.amount, false, false) + " $";
				_details.Find("Carac/Taux/Label").			GetComponent<UILabel>().text = _loanUpdate.rate + "%";
				_details.Find("Carac/Charges/Label").		GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_loanUpdate.interest, false, false) + " $";
				_details.Find("Carac/Total/Label").			GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(total, false, false) + " $";
				_details.Find("Carac2/Rembourser/Label").	GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_loanUpdate.repaidAmount, false, false) + " $";
				_details.Find("Carac2/Reste/Label").		GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_loanUpdate.toRepayAmount, false, false) + " $";
				_details.Find("Carac2/Hebdo/Label").		GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_loanUpdate.weeklyAmount, false, false) + " $";
				_details.Find("Carac2/Date/Label").			GetComponent<UILabel>().text = AMTools.GetStringFormatedFromDate(AMTools.GetDateTime(_loanUpdate.endDate.date));
				
				// Later requests and ReturnToDetail use the updated loan.
				_save = _loanUpdate;
				StartCoroutine(ClosePanel());
				BankList.UpdateInfos(repay);
				// ReturnToDetail destroys the old week rows, so the next OpenRemboursement
				// rebuilds them from the new _nbr.
				ReturnToDetail();
			}
			else
			{
				BankList.SeekAndDestroy(_save.id);
				StartCoroutine(ValideClosePanel());
			}
		}
	}
	
	void OpenWaitingPanel()
	{
		_panel.gameObject.SetActive(true);
		_panel.Find("Loading").gameObject.SetActive(true);
		_panel.GetComponent<TweenScale>().PlayForward();	
	}
	
	void OpenNopPanel()
	{
		_panel.gameObject.SetActive(true);
		_panel.Find("Nop").gameObject.SetActive(true);
		_panel.GetComponent<TweenScale>().PlayForward();
        // LocalizeEvent rebuilds this same text when the language changes.
        _panel.Find("Nop/Status").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankLoanDetail/Nop/Status") + AMTools.GetStringFormatedFromDate(AMTools.GetDateTime(_save.limitRepayDate.date)); 
        _isNopActivated = true;
	}
	
	void CloseThisPanel()
	{
		_panel.GetComponent<TweenScale>().PlayReverse();
		// Hiding waits for the tween's duration so the reverse scale animation can finish first.
		StartCoroutine(DisablePanel(_panel.GetComponent<UITweener>().duration));
	}
	
	IEnumerator ValideClosePanel()
	{
		// Leaves the success state visible for one second before the popup closes.
		yield return new WaitForSeconds(1.0f);
		AMPopupManager.ClosePopup();
	}

	IEnumerator ClosePanel()
	{
		// Leaves the result visible for 0.4 s before the overlay shrinks.
		yield return new WaitForSeconds(0.4f);
		_panel.GetComponent<TweenScale>().PlayReverse();
		StartCoroutine(DisablePanel(_panel.GetComponent<UITweener>().duration));
	}
	
	IEnumerator DisablePanel(float time)
	{
		yield return new WaitForSeconds(time);
        // Resets every overlay child, so the next open shows only the child it activates.
        _isNopActivated = false;
		_panel.Find("Nop").gameObject.SetActive(false);
		_panel.Find("Error").gameObject.SetActive(false);
		_panel.Find("Valider").gameObject.SetActive(false);
		_panel.Find("Loading").gameObject.SetActive(false);
		_panel.Find("Buy").gameObject.SetActive(false);
		_panel.gameObject.SetActive(false);
	}
	
	void ReturnToDetail()
	{
		// Removes the rows that OpenRemboursement added; Unity destroys them at the end of the
		// frame.
		foreach(Transform weeks in _remboursement.Find("Reduction/Opened/ScrollView"))
		{
			Destroy(weeks.gameObject);
		}
		_remboursement.gameObject.SetActive(false);
		_details.gameObject.SetActive(true);
		StartCoroutine(SwitchReturnBtn());
	}

	IEnumerator SwitchReturnBtn()
	{
		// Drops any pending subscription, then after 0.2 s restores Return's label and its
		// close-the-popup behaviour.
		AM.API.Finance.OnSendRepayExpressLoanFinished -= OnSendRepayExpressLoanFinished;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		yield return new WaitForSeconds(0.2f);
		transform.Find("Return/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankLoanDetail/Return/Label2");
		transform.Find("Return").GetComponent<UIEventTrigger>().onClick.Clear();
		EventDelegate.Add(transform.Find("Return").GetComponent<UIEventTrigger>().onClick, delegate 
		{
			AMPopupManager.ClosePopup();
		});
	}

	public override void Close()
	{
		// Unsubscribes so a late response or connection error does not reach this popup after it
		// closes.
		AM.API.Finance.OnSendRepayExpressLoanFinished -= OnSendRepayExpressLoanFinished;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;	
	}

	void HandleOnBadConnection ()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		Hashtable hash = new Hashtable();
		// When _refresh is false, the last request is rebuilt for the error handler: the amount is
		// sent only for "amount" and the duration only for "duration". Otherwise an empty table is
		// passed.
		if (!_refresh)
		{
			hash.Add("Request", "ExpressLoanRepay");
			hash.Add("bankId", _bankId);
			hash.Add("loanId", _save.id);
			hash.Add("paymentType", _choice);
			hash.Add("amount", _choice == "amount" ? _money : 0);
			hash.Add("duration", _choice == "duration" ? _dayReduce : 0);
		}
		errorHandler.OpenError(hash);
	}

	void LocalizeEvent()
	{
		 _panel.Find("Nop/Status").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankLoanDetail/Nop/Status") + AMTools.GetStringFormatedFromDate(AMTools.GetDateTime(_save.limitRepayDate.date)); 
	}

	void OnDestroy()
	{
		// Matches the subscription made in Start.
		LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}
}
