/*
 * Fills the accounting popup with either history or forecast figures for a daily, weekly or
 * monthly period. Init and RefreshAccounting clear the generated rows and start a coroutine that
 * shows random placeholder amounts. They then either request data from the finance API or, for a
 * forecast whose cache entry is still valid, parse the cached JSON and call
 * OnAccountingRequestFinished directly. That handler relabels the header columns, builds label
 * rows from the response's translation object and figure rows from its accounting object, and
 * caches forecast responses. It then clears the loading flag that IsLoading exposes to the filter
 * buttons and unsubscribes itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class LivreComptableUpdater : AMPopup
{
	/// <summary>
	/// Label row prefab: one instance per kept entry of the response's translation object, parented
	/// to table.
	/// </summary>
	[SerializeField]
	private GameObject linePrefab;
	/// <summary>
	/// True from the start of a load until OnAccountingRequestFinished ends; RefreshAccounting and
	/// the filter buttons do nothing while it is set.
	/// </summary>
	private bool loading;
	/// <summary>
	/// "history" selects past columns; any other value is handled as a forecast and may be served
	/// from the cache.
	/// </summary>
	private string typeAccounting = "history";
	private string periodAccounting = "daily";
	[SerializeField]
	private GameObject prefabLineAccounting;
	[SerializeField]
	private GameObject prefabFigureAccouting;

	[SerializeField]
	private GameObject table;
	[SerializeField]
	private GameObject figuresTable;
	[SerializeField]
	private GameObject figuresContainer;

	/// <summary>
	/// Position of incomingTotal in the translation list, compared with positions in the accounting
	/// list so that row fills the header SoldeLabel cells in forecast mode. -1 matches no row, and
	/// the value carries over to the next response when incomingTotal is not found.
	/// </summary>
	private int _soldeIndex = -1;

	[SerializeField]
	private GameObject charges;
	[SerializeField]
	private GameObject produits;
	[SerializeField]
	private Transform entete;
	[SerializeField]
	private GameObject _title;

	/// <summary>
	/// Passed to CacheLivreComptable.AddPrevision: true when an entry for the period existed, valid
	/// or expired, and false when none existed or the type is history.
	/// </summary>
	private bool alreadyCached;

	/// <summary>
	/// Generated figure rows and label rows, destroyed by UnPopulate before each rebuild.
	/// </summary>
	private List<GameObject> figures;
	private List<GameObject> intitule;
    /// <summary>
    /// Positions of the debitSum and creditSum keys in the translation list, recorded while label
    /// rows are built.
    /// </summary>
    private int indexDep;
    private int indexRec;

	/// <summary>
	/// Makes this GameObject the loading container and wires the click of the child named Close,
	/// which must carry a UIEventTrigger, to AMPopupManager.ClosePopup.
	/// </summary>
	public override void SetParameters ()
	{
		base.SetParameters ();
		_loadingContainer = gameObject;
		EventDelegate.Add (this.transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate() {
			AMPopupManager.ClosePopup();
		});
	}

	// Use this for initialization
	public override void Init ()
	{
		// Spawns the indicator only if none exists. UnPopulate then clears rows from a previous
		// opening; both lists are null on the first one, which UnPopulate allows.
		base.Init ();
		if (_indicator == null) {
			_indicator = AMTools.SpawnLoadingPrefab (this.PrefabLoading, this.gameObject, 1.0f, 11000);
		}

		UnPopulate ();
		BugHandler.SetCurrentPosition ("Livre comptable");

		AM.SendEvent ("OpenAccounting", -1.0f);

		// Subscribed before a path is chosen; in the valid-cache path the handler runs directly
		// and its own unsubscribe removes this subscription.
		loading = true;
		AM.API.Finance.OnAccountingRequestFinished += OnAccountingRequestFinished;
		// Created after UnPopulate, so every opening starts with empty lists.
		figures = new List<GameObject> ();
		intitule = new List<GameObject> ();

		if (this.typeAccounting != "history") {
			if (CacheLivreComptable.DoesCacheExist (periodAccounting)) {
				if (CacheLivreComptable.IsCacheStillValid (periodAccounting)) {
					alreadyCached = true;
					// The cache holds escaped JSON. It is unescaped for parsing, while the stored
					// string itself is passed on as jsonString.
					JsonReader reader = new JsonReader (AMTools.UnEscapeCharacters (CacheLivreComptable.GetPrevisionFigures (periodAccounting)));
					JsonData node = JsonMapper.ToObject (reader);
					OnAccountingRequestFinished (node, CacheLivreComptable.GetPrevisionFigures (periodAccounting));
				} else {
					// The entry has expired: it is still marked as cached so AddPrevision knows an
					// entry for this period exists, but the data is fetched again.
					alreadyCached = true;
					AM.API.Finance.RequestAccounting (this.typeAccounting, this.periodAccounting);
				}
			} else {
				alreadyCached = false;
				AM.API.Finance.RequestAccounting (this.typeAccounting, this.periodAccounting);
			}
		} else {
			alreadyCached = false;
			AM.API.Finance.RequestAccounting (this.typeAccounting, this.periodAccounting);
		}
		AM.API.User.OnBadConnection += HandleOnBadConnection;
		// Started by name so OnAccountingRequestFinished can stop it with
		// StopCoroutine("AnimateNumbers").
		StartCoroutine ("AnimateNumbers");
	}
	
	/// <summary>
	/// Reports the failed accounting request to the error handler with the type and period current
	/// at the time of the failure.
	/// </summary>
	void HandleOnBadConnection ()
	{
		ErrorHandler eh = MainRouter.ErrorHandler;
		Hashtable ht = new Hashtable ();
		ht.Add ("Request", "Accounting");
		ht.Add ("typeAccounting", this.typeAccounting);
		ht.Add ("periodAccounting", this.periodAccounting);
		eh.OpenError (ht);
	}

	/// <summary>
	/// Removes the indicator's parent and both subscriptions, and resets type and period so the
	/// next opening starts on daily history.
	/// </summary>
	public override void Close ()
	{
		if (_indicator != null) {
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
		AM.API.Finance.OnAccountingRequestFinished -= OnAccountingRequestFinished;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		this.typeAccounting = "history";
		this.periodAccounting = "daily";
	}

	/// <summary>
	/// Ignored entirely while a load runs. The analytics event name joins both values, so forecast
	/// and weekly give Accountingforecastweekly. Rows are destroyed and headers relabelled at once,
	/// placeholders start, and a new indicator is spawned over figuresTable.
	/// </summary>
	public void RefreshAccounting(string typeAccounting, string period)
	{
		if (!loading) {
			this.typeAccounting = typeAccounting;
			this.periodAccounting = period;

			AM.SendEvent ("Accounting" + this.typeAccounting + this.periodAccounting, -1.0f);
			loading = true;
			UnPopulate ();
			ProcessColumn ();
			StartCoroutine ("AnimateNumbers");
			_indicator = AMTools.SpawnLoadingPrefab (this.PrefabLoading, figuresTable, 1.0f, 11000);

			// Unlike Init, the handler is subscribed only on the paths that wait for the API,
			// because OnAccountingRequestFinished unsubscribes at the end of each load.
			if (this.typeAccounting != "history") {
				if (CacheLivreComptable.DoesCacheExist (periodAccounting)) {
					if (CacheLivreComptable.IsCacheStillValid (periodAccounting)) {

						alreadyCached = true;
						JsonReader reader = new JsonReader (AMTools.UnEscapeCharacters (CacheLivreComptable.GetPrevisionFigures (periodAccounting)));
						JsonData node = JsonMapper.ToObject (reader);
						// Runs synchronously: the table is rebuilt and loading cleared before
						// RefreshAccounting returns.
						OnAccountingRequestFinished (node, CacheLivreComptable.GetPrevisionFigures (periodAccounting));
					} else {
						AM.API.Finance.OnAccountingRequestFinished += OnAccountingRequestFinished;
						alreadyCached = true;
						AM.API.Finance.RequestAccounting (this.typeAccounting, this.periodAccounting);
					}
				} else {
					AM.API.Finance.OnAccountingRequestFinished += OnAccountingRequestFinished;
					alreadyCached = false;
					AM.API.Finance.RequestAccounting (this.typeAccounting, this.periodAccounting);
				}
			} else {
				AM.API.Finance.OnAccountingRequestFinished += OnAccountingRequestFinished;
				alreadyCached = false;
				AM.API.Finance.RequestAccounting (this.typeAccounting, this.periodAccounting);
			}
		}
	}

	/// <summary>
	/// Sets the date and caption of each header child of entete; child names must parse as integers
	/// or Convert.ToInt32 throws. History columns count back from the in-game date with column 6 as
	/// the current period: weekly column 4 gives -(6-4)*7 = -14 days and the caption Weekly2
	/// followed by -2. Forecast columns count forward with column 0 as the current period: monthly
	/// column 3 gives +3 months and the caption Monthly2+3.
	/// </summary>
	private void ProcessColumn()
	{
		foreach (Transform tmpTransform in entete) {
			DateTime now = APIJSON.USER.AuthenticatedUser.Instance.GetInGameDateTime ();
			string format = string.Empty;
			// French puts the day first; every other language puts the month first.
			if (I2.Loc.LocalizationManager.CurrentLanguage == "French") {
				format = "dd/MM/yyyy";
			} else {
				format = "MM/dd/yyyy";
			}
			if (this.typeAccounting == "history") {
				if (periodAccounting == "daily") {
					UILabel date = tmpTransform.Find ("Date").GetComponent<UILabel> ();
					DateTime temp = now.AddDays (-(6 - Convert.ToInt32 (tmpTransform.name)));
					date.text = temp.ToString (format);
				} else if (periodAccounting == "weekly") {
					UILabel date = tmpTransform.Find ("Date").GetComponent<UILabel> ();
					DateTime temp = now.AddDays (-(6 - Convert.ToInt32 (tmpTransform.name)) * 7);
					date.text = temp.ToString (format);

				} else if (periodAccounting == "monthly") {
					UILabel date = tmpTransform.Find ("Date").GetComponent<UILabel> ();
					DateTime temp = now.AddMonths (-(6 - Convert.ToInt32 (tmpTransform.name)));
					date.text = temp.ToString (format);
				}
			} else {
				if (periodAccounting == "daily") {
					UILabel date = tmpTransform.Find ("Date").GetComponent<UILabel> ();
					DateTime temp = now.AddDays (Convert.ToInt32 (tmpTransform.name));
					date.text = temp.ToString (format);
				} else if (periodAccounting == "weekly") {
					UILabel date = tmpTransform.Find ("Date").GetComponent<UILabel> ();
					DateTime temp = now.AddDays (Convert.ToInt32 (tmpTransform.name) * 7);
					date.text = temp.ToString (format);
				} else if (periodAccounting == "monthly") {
					UILabel date = tmpTransform.Find ("Date").GetComponent<UILabel> ();
					DateTime temp = now.AddMonths (Convert.ToInt32 (tmpTransform.name));
					date.text = temp.ToString (format);
				}
			}

			if (this.typeAccounting == "history") {
				if (this.periodAccounting == "daily") {
					if (tmpTransform.name == "6") {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Daily1");
					} else {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Daily2") + "-" + (6 - int.Parse (tmpTransform.name));
					}
				} else if (this.periodAccounting == "weekly") {
					if (tmpTransform.name == "6") {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Weekly1");
					} else {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Weekly2") + "-" + (6 - int.Parse (tmpTransform.name));
					}
				} else if (this.periodAccounting == "monthly") {
					if (tmpTransform.name == "6") {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Monthly1");
					} else {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Monthly2") + "-" + (6 - int.Parse (tmpTransform.name));
					}
				}
			} else {
				if (this.periodAccounting == "daily") {
					if (tmpTransform.name == "0") {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Daily1");
					} else {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Daily2") + "+" + (int.Parse (tmpTransform.name));
					}
				} else if (this.periodAccounting == "weekly") {
					if (tmpTransform.name == "0") {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Weekly1");
					} else {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Weekly2") + "+" + (int.Parse (tmpTransform.name));
					}
				} else if (this.periodAccounting == "monthly") {
					if (tmpTransform.name == "0") {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Monthly1");
					} else {
						tmpTransform.Find ("Label").GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Entete/Monthly2") + "+" + (int.Parse (tmpTransform.name));
					}
				}
			}
		}
	}

	/// <summary>
	/// DestroyImmediate removes the rows at once, so grids repositioned later in the same frame no
	/// longer count them; Destroy would defer removal to the end of the frame.
	/// </summary>
	private void UnPopulate ()
	{
		Debug.Log ("Destroying procedural objects from Accounting");
		if (intitule != null) {
			for (int i = 0; i < intitule.Count; i++) {
				DestroyImmediate(intitule[i]);
			}
			intitule.Clear ();
		}
		if (figures != null) {
			for (int i = 0; i < figures.Count; i++) {
				DestroyImmediate(figures[i]);
			}
			figures.Clear ();
		}
	}

	private void OnAccountingRequestFinished (JsonData node, string jsonString)
	{
		// Headers are relabelled here as well because Init does not call ProcessColumn before data
		// arrives.
		ProcessColumn ();
		// Stops the random placeholders before the real totals are written.
		this.StopCoroutine ("AnimateNumbers");
		if (node ["accounting"] ["outcomeTotal"] != null) {
			// Tries a long cast first and falls back to int when it throws InvalidCastException,
			// so totals parsed as either numeric type are shown; the same pattern is used for
			// every figure below.
			try {
				charges.GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((long)node ["accounting"] ["outcomeTotal"]), false, false) + " $";
			} catch (InvalidCastException) {
				charges.GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((int)node ["accounting"] ["outcomeTotal"]), false, false) + " $";
			}
			try {
				produits.GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((long)node ["accounting"] ["incomingTotal"]), false, false) + " $";
			} catch (InvalidCastException) {
				produits.GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((int)node ["accounting"] ["incomingTotal"]), false, false) + " $";
			}
		}
		_title.GetComponent<UILabel> ().text = (this.typeAccounting == "history") ? I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Sprite/Title") : I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Sprite/Title2");
		JsonData root = node;
		Debug.Log (node.ToJson ());
		// When translation holds outcomeTotal, both total keys are removed from its ordered list
		// so they get no label row; i-- re-checks the slot that the next entry shifted into.
		if (node ["translation"] ["outcomeTotal"] != null) {
			for (int i = 0; i < root ["translation"].object_list.Count; i++) {
				if (root ["translation"].object_list [i].Key == "incomingTotal" || root ["translation"].object_list [i].Key == "outcomeTotal") {
					root ["translation"].object_list.RemoveAt (i);
					i--;
				}
			}
		}
		// incomingTotal is found here only if the removal above did not run; its index then
		// becomes _soldeIndex and it gets no label row.
		for (int i = 0; i < root ["translation"].object_list.Count; i++) {
			if (root ["translation"].object_list [i].Key.ToString () == "incomingTotal") {
				_soldeIndex = i;
				continue;
			}
			GameObject child = NGUITools.AddChild (this.table, linePrefab);
			child.GetComponentInChildren<UILabel> ().text = "" + root ["translation"].object_list [i].Value.ToString ();
			child.GetComponent<BasicAnchor> ().container = this.figuresTable;
			// Rows are spaced by list position, 35 units apart or 70 on HD: i = 3 gives -105 or
			// -210. A skipped incomingTotal still counts in i, which leaves its slot empty.
			if (AMTools.isHD) {
				child.GetComponent<BasicAnchor> ().offset = new Vector2 (0, -35 * i * 2);
			} else {
				child.GetComponent<BasicAnchor> ().offset = new Vector2 (0, -35 * i);
			}
            if (root ["translation"].object_list[i].Key.ToString() == "finances.debitSum")
            {
                indexDep = i;
            }
            else if (root["translation"].object_list[i].Key.ToString() == "finances.creditSum")
            {
                indexRec = i;
            }
			intitule.Add (child);
		}
		// Same removal for the figures, so the totals get no figure row either.
		if (node ["accounting"] ["outcomeTotal"] != null) {
			for (int i = 0; i < root ["accounting"].object_list.Count; i++) {
				if (root ["accounting"].object_list [i].Key == "incomingTotal" || root ["accounting"].object_list [i].Key == "outcomeTotal") {
					root ["accounting"].object_list.RemoveAt (i);
					i--;
				}
			}
		}
		// History has no solde row, so every header solde label shows a dash.
		if (this.typeAccounting == "history") {	
			foreach (Transform tmpTransform in entete) {
				tmpTransform.FindChild ("SoldeLabel").GetComponent<UILabel> ().text = "-";
			}
		}
		for (int i = 0; i < root ["accounting"].object_list.Count; i++) {
			GameObject trueChild = NGUITools.AddChild (figuresContainer, prefabLineAccounting);
			figures.Add (trueChild);
			trueChild.name = root ["accounting"].object_list [i].Key;
			if (this.typeAccounting == "history") {
				// Value j goes into the cell named 6-j, so value 0 lands in column 6, the current
				// period. Creation order does not matter because the row's grid sorts the cells by
				// name below.
				for (int j = root ["accounting"].object_list [i].Value.Count - 1; j >= 0; j--) {
					GameObject child = NGUITools.AddChild (trueChild, prefabFigureAccouting);
					child.name = (6 - j).ToString ();
					try {
						if ((int)root ["accounting"].object_list [i].Value [j] < 0) {
							child.GetComponentInChildren<UILabel> ().color = API_AM_Info._negativeFigureColor;
						}
					} catch (System.InvalidCastException) {
						if ((long)root ["accounting"].object_list [i].Value [j] < 0) {
							child.GetComponentInChildren<UILabel> ().color = API_AM_Info._negativeFigureColor;
						}
					}
					try {
						child.GetComponentInChildren<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((long)root ["accounting"].object_list [i].Value [j]), false, false) + " $";
					} catch (InvalidCastException) {
						child.GetComponentInChildren<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((int)root ["accounting"].object_list [i].Value [j]), false, false) + " $";
					}
				}
			} else {
				for (int j = 0; j < root ["accounting"].object_list [i].Value.Count; j++) {
					// In forecast mode the row at _soldeIndex fills the header SoldeLabel named j
					// instead of creating cells, and colours negative values.
					if (i == this._soldeIndex) {
						try {
							entete.Find (j.ToString ()).FindChild ("SoldeLabel").GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((long)root ["accounting"].object_list [i].Value [j]), false, false) + " $";
						} catch (System.InvalidCastException) {
							entete.Find (j.ToString ()).FindChild ("SoldeLabel").GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((int)root ["accounting"].object_list [i].Value [j]), false, false) + " $";
						}
						try {
							if ((int)root ["accounting"].object_list [i].Value [j] < 0) {
								entete.Find (j.ToString ()).FindChild ("SoldeLabel").GetComponent<UILabel> ().color = API_AM_Info._negativeFigureColor;
							}
						} catch (System.InvalidCastException) {
							if ((long)root ["accounting"].object_list [i].Value [j] < 0) {
								entete.Find (j.ToString ()).FindChild ("SoldeLabel").GetComponent<UILabel> ().color = API_AM_Info._negativeFigureColor;
							}
						}
					} else {
						GameObject child = NGUITools.AddChild (trueChild, prefabFigureAccouting);
						child.name = (6 - j).ToString ();
						// When the entry's value is a JSON object, its entry 6-j is read, so cell
						// k shows entry k. For an array, element j is read, so cell 6-j shows
						// element j. With j = 1 the cell is named 5 and shows object entry 5 or
						// array element 1.
						if (root ["accounting"].object_list [i].Value.inst_object != null) {
							try {
								if ((int)root ["accounting"].object_list [i].Value [6 - j] < 0) {
									child.GetComponentInChildren<UILabel> ().color = API_AM_Info._negativeFigureColor;
								}
							} catch (System.InvalidCastException) {
								if ((long)root ["accounting"].object_list [i].Value [6 - j] < 0) {
									child.GetComponentInChildren<UILabel> ().color = API_AM_Info._negativeFigureColor;
								}
							}
						} else {
							try {
								if ((int)root ["accounting"].object_list [i].Value [j] < 0) {
									child.GetComponentInChildren<UILabel> ().color = API_AM_Info._negativeFigureColor;
								}
							} catch (System.InvalidCastException) {
								if ((long)root ["accounting"].object_list [i].Value [j] < 0) {
									child.GetComponentInChildren<UILabel> ().color = API_AM_Info._negativeFigureColor;
								}
							}
						}
						if (root ["accounting"].object_list [i].Value.inst_object != null) {
							try {
								child.GetComponentInChildren<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((long)root ["accounting"].object_list [i].Value [6 - j]), false, false) + " $";
							} catch (System.InvalidCastException) {
								child.GetComponentInChildren<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((int)root ["accounting"].object_list [i].Value [6 - j]), false, false) + " $";
							}
						} else {
							try {
								child.GetComponentInChildren<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((long)root ["accounting"].object_list [i].Value [j]), false, false) + " $";
							} catch (System.InvalidCastException) {
								child.GetComponentInChildren<UILabel> ().text = AMTools.FormatNumberWithSpace (System.Convert.ToDouble ((int)root ["accounting"].object_list [i].Value [j]), false, false) + " $";
							}
						}
					}
				}
			}
			// Sorting by name orders the single-digit cells 0 to 6 before the row is laid out; the
			// container grid then stacks the rows.
			trueChild.GetComponent<UIGrid> ().sorting = UIGrid.Sorting.Alphabetic;
			trueChild.GetComponent<UIGrid> ().Reposition ();
		}

		figuresContainer.GetComponent<UIGrid> ().Reposition();

		// Forecast responses are cached per period, escaped again, with a lifetime of 1800 divided
		// by the user's multiplier, for example 900 for a multiplier of 2.
		if (this.typeAccounting != "history") {
			CacheLivreComptable.AddPrevision (AMTools.EscapeCharacters (jsonString), 1800 / APIJSON.USER.AuthenticatedUser.Instance.multiplier, alreadyCached, periodAccounting);
		}
		// Clearing loading re-enables the filter buttons and RefreshAccounting. Because the
		// handler unsubscribes here, each request path has to subscribe again.
		loading = false;
		AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		AM.API.Finance.OnAccountingRequestFinished -= OnAccountingRequestFinished;
	}

	/// <summary>
	/// Placeholder animation during a load: after waiting about one frame, it writes random amounts
	/// from 0 to 999,999,998 into both totals and every header solde label, then restarts itself by
	/// name until OnAccountingRequestFinished stops it.
	/// </summary>
	private IEnumerator AnimateNumbers ()
	{
		yield return new WaitForSeconds (Time.deltaTime);

		// The objects the action touches, keyed by description, are passed to
		// AMTools.CallBackFunction together with the action, with NullReferenceException as its
		// type argument.
		Dictionary<string, object> suspects = new Dictionary<string, object> ();
		suspects.Add ("charges", charges);
		suspects.Add ("charges.GetComponent<UILabel> ()", charges.GetComponent<UILabel>());
		suspects.Add ("produits", produits);
		suspects.Add ("produits.GetComponent<UILabel> ()", produits.GetComponent<UILabel>());
		suspects.Add ("entete", entete);

		AMTools.CallBackFunction<NullReferenceException> ("LivreComptableUpdater", this.gameObject, suspects, delegate() {
			charges.GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (UnityEngine.Random.Range (0, 999999999), false, false) + " $";
			produits.GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (UnityEngine.Random.Range (0, 999999999), false, false) + " $";
			foreach (Transform tmpTransform in entete) {
				tmpTransform.FindChild ("SoldeLabel").GetComponent<UILabel> ().text = AMTools.FormatNumberWithSpace (UnityEngine.Random.Range (0, 999999999), false, false) + " $";
			}
		});
		StartCoroutine ("AnimateNumbers");
	}

	/// <summary>
	/// Read by FiltreLivreComptableHandler before any period change.
	/// </summary>
	public bool IsLoading ()
	{
		return this.loading;
	}
}
