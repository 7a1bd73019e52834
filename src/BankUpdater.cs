/*
 * Shows a popup that lists banks. Init spawns a loading indicator, subscribes to the finance
 * bank-list event and the bad-connection event, then requests the list. When the reply arrives,
 * both handlers are unsubscribed, the indicator is removed, and one child element per bank is
 * added to the grid, which is then repositioned. Static methods reach the stored instance to
 * update an entry by id or to open the detail popup. Close removes the indicator, clears the list
 * and drops the subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON;
using UnityEngine;

public class BankUpdater : AMPopup
{
	private void Start() {
		// Static methods and Close reach this object through _instance, so it must be set before
		// they run.
		BankUpdater._instance = this;
		this.banksList = new List<GameObject>();
	}

	public override void SetParameters() {
		base.SetParameters();
		this._loadingContainer = base.gameObject;
		EventDelegate.Add(base.transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate
		{
			AMPopupManager.ClosePopup();
		});
	}

	public override void Init() {
		base.Init();
		if (this._indicator == null) {
			this._indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, base.gameObject, 1f, 11000);
		}
		BugHandler.SetCurrentPosition("Banque (Liste des banques)");
		this._loading = true;
		AM.API.Finance.OnBankRequestFinished += this.OnBankRequestFinished;
		AM.API.Finance.RequestBank();
		this._refresh = false;
		AM.API.User.OnBadConnection += this.HandleOnBadConnection;
	}

	private void OnBankRequestFinished(global::APIJSON.FINANCES.BankList banks) {
		// Unsubscribing first stops a later reply from adding a second set of elements to the
		// grid.
		AM.API.Finance.OnBankRequestFinished -= BankUpdater._instance.OnBankRequestFinished;
		AM.API.User.OnBadConnection -= BankUpdater._instance.HandleOnBadConnection;
		if (this._indicator != null) {
			AMTools.DestroyIndicator(this._indicator.transform.parent.gameObject);
		}
		// A status of zero or less counts as failure: the grid stays empty, but _loading is still
		// cleared below.
		if (banks.status <= 0) {
			Debug.Log("Bug Bank Updater");
		} else {
			global::APIJSON.FINANCES.Bank[] list = banks.list;
			this._notePlayer = banks.airlineScoresInStockMarket;
			foreach (global::APIJSON.FINANCES.Bank bank in list) {
				GameObject gameObject = NGUITools.AddChild(this._bankGrid, this._bankPrefab);
				gameObject.GetComponent<BankElement>().Initialisation(bank);
				this.banksList.Add(gameObject);
			}
			this._bankGrid.GetComponent<UIGrid>().Reposition();
		}
		this._loading = false;
	}

	private void HandleOnBadConnection() {
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		Hashtable hashtable = new Hashtable();
		// Init sets _refresh to false, so a failing first load passes Request = AllBanks to the
		// error handler.
		if (!this._refresh) {
			hashtable.Add("Request", "AllBanks");
		}
		errorHandler.OpenError(hashtable);
	}

	private void UpdateBankInList(global::APIJSON.FINANCES.Bank bank) {
		// Every grid child is checked, so all elements with a matching id are updated, and none if
		// no id matches.
		foreach (object obj in this._bankGrid.transform) {
			Transform transform = (Transform)obj;
			if (transform.GetComponent<BankElement>()._id == bank.id) {
				transform.GetComponent<BankElement>().UpdateInfos(bank);
			}
		}
	}

	public static void BankInfosList(global::APIJSON.FINANCES.Bank bank) {
		if (BankUpdater._instance != null) {
			BankUpdater._instance.UpdateBankInList(bank);
			return;
		}
		Debug.Log("Error - BankDetail - Trying to access to a Null ref");
	}

	public override void Close() {
		if (BankUpdater._instance._indicator != null) {
			AMTools.DestroyIndicator(BankUpdater._instance._indicator.transform.parent.gameObject);
		}
		BankUpdater._instance.banksList.Clear();
		AM.API.Finance.OnBankRequestFinished -= BankUpdater._instance.OnBankRequestFinished;
		AM.API.User.OnBadConnection -= BankUpdater._instance.HandleOnBadConnection;
	}

	public static void Hide(global::APIJSON.FINANCES.Bank save) {
		Hashtable hashtable = new Hashtable();
		hashtable.Add("bank", save);
		// The scores saved from the last successful reply are sent to the detail popup together
		// with the chosen bank.
		hashtable.Add("note", BankUpdater._instance._notePlayer);
		AMPopupManager.instance.OpenPopupWithParams("Bank Detail", hashtable, false);
	}

	private static BankUpdater _instance;

	[SerializeField]
	private GameObject _bankGrid;

	[SerializeField]
	private GameObject _bankPrefab;

	private global::APIJSON.FINANCES.AirlineScoresInStockMarket _notePlayer;

	public List<GameObject> banksList;
}
