/*
 * Shows a popup with one bank's details: rate, amounts, logo, and buttons that open express-loan,
 * market-loan and loan-list popups. InitWithParams stores the bank and score objects from a
 * Hashtable, and SetParameters then fills labels and wires buttons from them. The logo comes from
 * CacheHandler, either at once or later through its OnTextureCached event. A static instance lets
 * BankInfos push fresh bank data into the open popup, and the localization event re-applies the
 * texts set from script.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using APIJSON.FINANCES;

public class BankDetail : AMPopup
{
	/// <summary>
	/// Set in Start and used by the static BankInfos to reach the live popup.
	/// </summary>
	private static BankDetail _instance;
	/// <summary>
	/// Bank data from InitWithParams, replaced on each ReloadBankInfos call.
	/// </summary>
	private APIJSON.FINANCES.Bank _save;
	/// <summary>
	/// Score data, only copied into fields or passed on to the loan popups.
	/// </summary>
	private AirlineScoresInStockMarket _saveNote;

	[SerializeField] private Transform _express, _marche, _estim, _carac;
	[SerializeField] private Transform carac;
	[SerializeField] private GameObject _texture;
	[SerializeField] private GameObject _topLabel;

	private float _bankRate, _maxRate;
	private int _maxWeek, _minWeek, _weekSelected;
	private long _userPrice;
	private double _userTs;

	private string itemName;

	private float _notePos;
	private string _noteVal;

	private float _purcent;

	void Start()
	{
		_instance = this;
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
	}

	public override void SetParameters()
	{
		base.SetParameters();
		// Copies of the bank's limits and the score, taken from _save and _saveNote, so both must
		// already be set by InitWithParams.
		_bankRate = _save.currentRate;
		_maxRate = _save.maxRate;
		_minWeek = _save.minNumberOfWeek;
		_maxWeek = _save.maxNumberOfWeek;

		_notePos = _saveNote.scorePercent;
		_noteVal = _saveNote.score;

		transform.Find("Top/Title").GetComponent<UILabel>().text = _save.name.ToUpper();
		transform.Find("Top/Title/Label").GetComponent<UILabel>().text = _save.description.ToUpper();

		carac.transform.Find("Taux/Label").GetComponent<UILabel>().text = _save.currentRate.ToString() + "%";
		// The in-progress amount shown is the sum of the appointment loan and the repaid express
		// amount.
		carac.transform.Find("EnCours/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace((_save.currentAppointmentLoan + _save.expressLoansRepaidAmount), false) + " $";
		carac.transform.Find("Min/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.expressLoanMaxAmountAvailable, false) + " $";

		transform.Find("Detail/ValMarket/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.maxStockMarketLoan, false) + " $";

		LoadTexture(_save.logoPath);

		EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate {
			AMPopupManager.ClosePopup();
		});

		// The express button is wired only when an amount is available; otherwise it is greyed out
		// and its collider disabled so it cannot be clicked.
		if (_save.expressLoanMaxAmountAvailable > 0)
		{
			EventDelegate.Add (transform.Find ("Detail/BtnExpress").GetComponent<UIEventTrigger> ().onClick, OpenExpressLoan);
		}
		else
		{
			transform.Find ("Detail/BtnExpress").GetComponent<UIButton> ().SetState (UIButtonColor.State.Disabled, true);
			transform.Find ("Detail/BtnExpress").GetComponent<BoxCollider> ().enabled = false;
		}
		// The market loan button is likewise usable only when the bank's appointment flag is set.
		if (_save.appointmentUnlocked)
		{
			EventDelegate.Add (transform.Find ("Detail/BtnMarche").GetComponent<UIEventTrigger> ().onClick, OpenEmpruntMarche);
		}
		else
		{
			transform.Find ("Detail/BtnMarche").GetComponent<UIButton> ().SetState (UIButtonColor.State.Disabled, true);
			transform.Find ("Detail/BtnMarche").GetComponent<BoxCollider> ().enabled = false;
		}

		EventDelegate.Add (transform.Find ("Detail/BtnListExpress").GetComponent<UIEventTrigger> ().onClick, OpenEmpruntExpressList);
		EventDelegate.Add (transform.Find ("Detail/BtnListMarche").GetComponent<UIEventTrigger> ().onClick, OpenEmpruntMarcheList);
	}

	public void LoadTexture(string url)
	{
		string imageName = url;

		// Builds the cache key from the last two path segments, so the url needs at least one
		// slash. For example, a path ending in dir/logo?x=1 gives dir-logo?x=1, then dir-logo,
		// then dir-logo.png.
		imageName = WWW.UnEscapeURL (imageName);
		string[] split = imageName.Split('/');
		imageName = split [split.Length - 2] + "-" + split [split.Length - 1];
		string[] split2 = imageName.Split ('?');

		// The check looks for png anywhere in the part before the query, not only at the end.
		if (split2[0].Contains ("png"))
			imageName = split2 [0];
		else
			imageName = split2 [0] + ".png";

		itemName = imageName;

		Texture2D tex;
		// On a cache hit the texture is applied now; on a miss the popup subscribes and waits for
		// CheckForBankLogo.
		if (CacheHandler.IsItemExisting(imageName, out tex))
		{
			_texture.GetComponent<UITexture>().mainTexture = tex;
		}
		else
		{
			CacheHandler.OnTextureCached += CheckForBankLogo;
			CacheHandler.AddToCache(url, imageName, false, true);
		}
	}

	public void CheckForBankLogo(string name, Texture2D texture)
	{
		// The event fires for every cached texture, so only the matching key is applied, and the
		// handler unsubscribes after its own logo arrives.
		if (name == itemName)
		{
			_texture.GetComponent<UITexture> ().mainTexture = texture;
			CacheHandler.OnTextureCached -= CheckForBankLogo;
		}
	}

	void OnDestroy()
	{
		// Unsubscribes here as well in case the logo never arrived before the popup was destroyed.
		CacheHandler.OnTextureCached -= CheckForBankLogo;
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}

	public override void InitWithParams(Hashtable hash)
	{
		BugHandler.SetCurrentPosition ("Banque (detail)");
		// The fields are assigned before the base call, so anything that call triggers already
		// sees them.
		_save = hash ["bank"] as APIJSON.FINANCES.Bank;
		_saveNote = hash ["note"] as AirlineScoresInStockMarket;
		base.InitWithParams(hash);
	}

	public void OpenExpressLoan()
	{
		Hashtable hash = new Hashtable ();
		hash.Add ("bank", _save);
		hash.Add ("note", _saveNote);
		// In both the loan and list popups, type 0 goes with the express buttons and type 1 with
		// the market buttons.
		hash.Add ("type", 0);
		AMPopupManager.instance.OpenPopupWithParams("Bank Emprunt", hash, false);
	}

	void OpenEmpruntMarche()
	{
		GuidedTourManager.StopAll ();
		Hashtable hash = new Hashtable ();
		hash.Add ("bank", _save);
		hash.Add ("note", _saveNote);
		hash.Add ("type", 1);
		AMPopupManager.instance.OpenPopupWithParams("Bank Emprunt", hash, false);
	}

	void OpenEmpruntExpressList()
	{
		GuidedTourManager.StopAll ();
		Hashtable hash = new Hashtable ();
		hash.Add ("bankId", _save.id.ToString());
		hash.Add ("type", 0);
		AMPopupManager.instance.OpenPopupWithParams("Bank List", hash, false);
	}

	void OpenEmpruntMarcheList()
	{
		GuidedTourManager.StopAll ();
		Hashtable hash = new Hashtable ();
		hash.Add ("bankId", _save.id.ToString());
		hash.Add ("type", 1);
		AMPopupManager.instance.OpenPopupWithParams("Bank List", hash, false);
	}

	void ReloadBankInfos(APIJSON.FINANCES.Bank bank)
	{
		_save = bank;
		// This local lookup shadows the serialized carac field.
		Transform carac = transform.Find ("Top/Carac");
		carac.transform.Find ("Taux/Label").GetComponent<UILabel> ().text = _save.currentRate.ToString () + "%";
		carac.transform.Find ("EnCours/Label").GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace ((_save.currentAppointmentLoan + _save.expressLoansRepaidAmount), false) + " $";
		carac.transform.Find ("Min/Label").GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (_save.expressLoanMaxAmountAvailable, false) + " $";
		transform.Find ("Detail/ValMarket/Label").GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (_save.maxStockMarketLoan, false) + " $";

		// Re-enables the express button only if it was disabled and money is now available. Adding
		// the click handler only here keeps a second one from being attached when SetParameters
		// already wired it.
		if (_save.expressLoanMaxAmountAvailable > 0 && transform.Find ("Detail/BtnExpress").GetComponent<UIButton> ().state == UIButtonColor.State.Disabled)
		{
			EventDelegate.Add (transform.Find ("Detail/BtnExpress").GetComponent<UIEventTrigger> ().onClick, OpenExpressLoan);
			transform.Find ("Detail/BtnExpress").GetComponent<UIButton> ().SetState (UIButtonColor.State.Normal, true);
			transform.Find ("Detail/BtnExpress").GetComponent<BoxCollider> ().enabled = true;
		}

		// After the labels are refreshed, the new bank data goes on to BankUpdater.
		BankUpdater.BankInfosList (bank);
	}

	public static void BankInfos (APIJSON.FINANCES.Bank bank)
	{
		// Does nothing if no BankDetail has started yet.
		if (_instance != null)
		{
			_instance.ReloadBankInfos (bank);
		}
	}

	public void ReturnToDetail()
	{
		MainRouter.TutoButton.tuto = null;
		// Hides both loan panels with their duration selectors, then restores the top label, title
		// and the Detail view.
		_marche.Find ("Duree/Opened").gameObject.SetActive (false);
		_marche.gameObject.SetActive (false);
		_express.Find ("Duree/Opened").gameObject.SetActive (false);
		_express.gameObject.SetActive (false);
		_topLabel.GetComponent<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupBankDetail/Top/Carac/Min");
		_topLabel.transform.Find ("Label").GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (_save.expressLoanMaxAmountAvailable, false) + " $";
		transform.Find ("TitleIco").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupBankDetail/TitleIco/Title");
		transform.Find ("Detail").gameObject.SetActive (true);
	}

	public override void Close ()
	{
		MainRouter.TutoButton.tuto = null;
	}

	void HandleOnBadLoansConnection ()
	{
		ErrorHandler error = MainRouter.ErrorHandler;
		Hashtable hash = new Hashtable ();
		// Request and bankId are added only when _refresh is false; otherwise the error opens with
		// an empty table.
		if (!this._refresh)
		{
			hash.Add ("Request", "Loans");
			hash.Add ("bankId", this._save.id);
		}
		error.OpenError (hash);
	}

	/// <summary>
	/// These two texts are set from script, not by a localize component, so they must be set again
	/// whenever the language changes.
	/// </summary>
	void LocalizeEvent()
	{
		_topLabel.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupBankDetail/Top/Carac/Min");
		transform.Find ("TitleIco").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupBankDetail/TitleIco/Title");
	}

}
