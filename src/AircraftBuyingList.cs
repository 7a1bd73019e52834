/*
 * Builds and filters the aircraft purchase popup. InitWithParams requests the aircraft list for
 * one category and all lines at the same time. SlowlyCreatePlanes creates one grid element per
 * aircraft, spread over frames, and WaitForPlanes waits on planesLoaded before it fills the line
 * dropdown. Each element carries line-range and category flags; AffByLine and AffByCategory set
 * them and CheckAffichage reads them to show or hide the element, while Compare orders the grid by
 * _sortingVal. The buy/rental slider reaches SwitchAcquisitionType through static events that
 * SetParameters and StartAfterReset subscribe and Reset and Close remove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.AIRCRAFTS;
using APIJSON.LINE;
using Aircraft = APIJSON.AIRCRAFTS.Aircraft;

public class AircraftBuyingList : AMPopup
{
	/// <summary>
	/// Set true at the end of SlowlyCreatePlanes; WaitForPlanes loops on it so line entries are
	/// built only after every aircraft element exists.
	/// </summary>
	bool planesLoaded = false;

	/// <summary>
	/// Assigned in Start and read by the static OpenAircraftBuyingParameter, so that launcher works
	/// only after an instance has started; the instance that started last is the one used.
	/// </summary>
	static AircraftBuyingList _instance;
	//----------------------prefabs variables
	[SerializeField]
	private GameObject _aicraftPrefab;
	[SerializeField]
	private GameObject _lineNamePrefab;
	/// <summary>
	/// Recreated empty in InitWithParams and filled with each element created, alongside planes.
	/// </summary>
	public List<GameObject> _aircraftList;
	//----------------------


	//----------------------Assign game objects
	[SerializeField]
	private GameObject _aircraftGrid;
	[SerializeField]
	private GameObject _aircraftReserve;
	[SerializeField]
	private GameObject _btnList;
	//----------------------

	//----------------------Variables for sorting
	int _sortingVal = 5;
	/// <summary>
	/// Aircraft category taken from the "aircraftType" parameter; it is sent with the list request
	/// and added to the bad-connection error data.
	/// </summary>
	string _cat = "";
	/// <summary>
	/// Name of the line last chosen in AffByLine; the text before its first '/' becomes the hub
	/// passed to the buying parameters popup.
	/// </summary>
	string _lineName;
	/// <summary>
	/// Copied from discountMax each time a list is built; being static, it keeps the value from the
	/// last list built by any instance.
	/// </summary>
	public static float maxDiscount;
	APIJSON.LINE.LineProfile nodeLastLine;
	//----------------------

	List<GameObject> planes;

	/// <summary>
	/// Wires the close and empty-state buttons to close the popup and binds the buy/rental slider;
	/// SlowlyCreatePlanes calls it again when _aircraftReserve is null, and WaitForPlanes does the
	/// same when _btnList is null.
	/// </summary>
	public override void SetParameters()
	{
		base.SetParameters();
		// Default key 5, which Compare maps to ascending price.
		_sortingVal = 5;
		_loadingContainer = this.gameObject;
		EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, ()=>AMPopupManager.ClosePopup());
		EventDelegate.Add(transform.Find("Empty/ModifierTypeAvionButton").GetComponent<UIEventTrigger>().onClick, ()=>AMPopupManager.ClosePopup());
		PlaneAcquisitionTypeStaticHandler.Init(transform.Find("Slider").GetComponent<UISlider>(), true);
		PlaneAcquisitionTypeStaticHandler.OnChangedToBuy += PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
		PlaneAcquisitionTypeStaticHandler.OnChangedToRental += PlaneAcquisitionTypeStaticHandler_OnChangedToRental;
	}

	/// <summary>
	/// Slider event handler; both handlers are also called directly once the list is built, to
	/// apply the slider's current state.
	/// </summary>
	void PlaneAcquisitionTypeStaticHandler_OnChangedToRental ()
	{
		SwitchAcquisitionType(PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental);
	}

	void PlaneAcquisitionTypeStaticHandler_OnChangedToBuy ()
	{
		SwitchAcquisitionType(PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy);
	}

	void Start()
	{
		_instance = this;
	}

	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);

		// The loading indicator started here is ended in SlowlyCreatePlanes after the grid is
		// shown, or in Close.
		MainRouter.ComplexLoader.StartLoading();

		_aircraftList = new List<GameObject>();
		planesLoaded = false;

		BugHandler.SetCurrentPosition("Achat d'avion(Liste des avions)");
		_loading = true;

		// The hash must contain "aircraftType"; a missing key yields null and ToString then throws
		// NullReferenceException.
		_cat = hash["aircraftType"].ToString();


		planes = new List<GameObject>();
		AM.API.Aircrafts.OnAircraftBuyingListRequestFinished += OnAircraftBuyingListRequestFinished;
		// Removing before adding leaves at most one subscription when the same instance is opened
		// again.
		AM.API.Lines.OnAllLinesRequestFinished -= OnLinesRequestFinished; //diferent from allaircraftrequestfinished
		AM.API.Lines.OnAllLinesRequestFinished += OnLinesRequestFinished;
		// Both requests run at the same time and the lines result can arrive first, which is why
		// WaitForPlanes waits on planesLoaded.
		AM.API.Aircrafts.RequestAircraftBuyingList(_cat);
		AM.API.Lines.RequestAllLines();

		_refresh = false;
		// Removed once the planes are built and again in Close, so this handler only covers the
		// loading phase.
		AM.API.User.OnBadConnection += HandleOnBadConnection;
	}

	void OnAircraftBuyingListRequestFinished (AircraftBuyList aircraftBuyList)
	{
		// A coroutine is used because building waits on timers and spreads over several frames.
		StartCoroutine(SlowlyCreatePlanes(aircraftBuyList));
	}

	IEnumerator SlowlyCreatePlanes(AircraftBuyList aircraftBuyList)
	{
		//intentional delay to allow API to read the lastLine bought and send it correctly
		yield return new WaitForSeconds(0.8f);

		maxDiscount = (float)aircraftBuyList.data.discountMax;
		Aircraft[] aircrafts = null;
		//Desactivate scrollview interaction before rebuilding the array
		AMTools.CallBackFunction<System.NullReferenceException>("AircraftBuyingList.SlowlyCreatePlanes1", this.gameObject, null, delegate() {
			// Panel alpha 0 hides the grid while old children are destroyed and new ones added; it
			// is set back to 1 once sorting and buttons are wired.
			_aircraftGrid.transform.parent.GetComponent<UIPanel>().alpha = 0;
			aircrafts = aircraftBuyList.aircrafts;
			if( _aircraftGrid != null )
				foreach(Transform child in _aircraftGrid.transform)
					GameObject.DestroyImmediate(child.gameObject);
		});

		for(int i = 0; i < aircrafts.Length; ++i)
		{
			// i % 1 is 0 for every i, so one frame passes before each element is created.
			if( i % 1 == 0)
				yield return null;
			GameObject plane = null;
			if( _aircraftReserve == null )
				SetParameters();
			plane = NGUITools.AddChild(_aircraftGrid, _aicraftPrefab);
			AircraftBuyingElement pl = plane.GetComponent<AircraftBuyingElement>();
			pl.Initialisation(aircrafts[i]);

			if(pl._unlocked)
			{
				pl.lockObj.SetActive(false);
			}
			else
			{
				int indice = i;
				pl.lockObj.SetActive(true);
				// NGUI binds GoToResearchPanel by name, so its arguments are filled by position:
				// first the clicked element, then this aircraft's researchIds.
				EventDelegate del = new EventDelegate(this, "GoToResearchPanel");
				del.parameters[0].value = plane;
				del.parameters[1].value = aircrafts[indice].researchIds;
				EventDelegate.Add(pl.goToResearchEvent.onClick, del);
			}
			// planes is used below to activate each element's first child; _aircraftList is the
			// public copy.
			planes.Add(plane);
			_aircraftList.Add(plane);
		}


		AMTools.CallBackFunction<System.NullReferenceException>("AircraftBuyingList.SlowlyCreatePlanes2", this.gameObject, null, delegate() {
			// With Custom sorting, every Reposition goes through Compare, so later SortByChoice
			// and CheckAffichage calls reorder by _sortingVal.
			_aircraftGrid.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
			_aircraftGrid.GetComponent<UIGrid>().onCustomSort += (Compare);
			_aircraftGrid.GetComponent<UIGrid>().Reposition();

			for(int i = 0; i < planes.Count; ++i)
				planes[i].transform.GetChild(0).gameObject.SetActive(true);
			// Each sort button's GameObject name is the numeric key that SortByChoice parses; the
			// category buttons carry the number that AffByCategory parses.
			foreach(Transform obj in _btnList.transform.Find("Class/Opened/ScrollView/Grid"))
			{
				EventDelegate del = new EventDelegate(this, "SortByChoice");
				del.parameters[0].value = obj.gameObject;
				EventDelegate.Add(obj.GetComponent<UIEventTrigger>().onClick, del);
			}
			foreach(Transform obj in _btnList.transform.Find("Categorie/Opened/ScrollView/Grid"))
			{
				EventDelegate del = new EventDelegate(this, "AffByCategory");
				del.parameters[0].value = obj.gameObject;
				EventDelegate.Add(obj.GetComponent<UIEventTrigger>().onClick, del);
			}


			// Setting this flag releases WaitForPlanes.
			planesLoaded = true;
			AM.API.User.OnBadConnection -= _instance.HandleOnBadConnection;
			_aircraftGrid.transform.parent.GetComponent<UIPanel>().alpha = 1;
			_loading = false;
		});
		// Half a second passes before the loading indicator ends and the slider state is applied.
		yield return new WaitForSeconds (0.5f);
		MainRouter.ComplexLoader.EndLoading();

		//Once it's created, we read the last state and sent it to all aircrafts once
		if(PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental)
			PlaneAcquisitionTypeStaticHandler_OnChangedToRental();
		else 
			PlaneAcquisitionTypeStaticHandler_OnChangedToBuy();
	}

	/// <summary>
	/// Disables the clicked element's BoxCollider, then opens the "R&amp;D" popup with the research
	/// tree slug as "cat" and the full researchIds.
	/// </summary>
	void GoToResearchPanel(GameObject obj, ResearchIds researchIds)
	{
		obj.GetComponent<BoxCollider>().enabled = false;
		Hashtable hash = new Hashtable();
		hash.Add("cat", researchIds.treeSlug);
		hash.Add("researchIds", researchIds);
		AMPopupManager.instance.OpenPopupWithParams("R&D", hash, true);
	}

	void OnLinesRequestFinished (APIJSON.LINE.LinesProfileResult linesProfileresult)
	{
		StartCoroutine (WaitForPlanes (linesProfileresult));
	}

	IEnumerator WaitForPlanes(APIJSON.LINE.LinesProfileResult linesProfilResult)
	{
		while(!planesLoaded)
			yield return null;
		
		yield return null;

		Debug.Log (linesProfilResult);
		APIJSON.LINE.LineProfile[] linesProfile = linesProfilResult.lines;
		// Unsubscribes after the first result, so the line list is built once per request.
		AM.API.Lines.OnAllLinesRequestFinished -= _instance.OnLinesRequestFinished;
		if( _btnList == null )
			SetParameters();
		GameObject obj = _btnList.transform.Find("Ligne/Opened/ScrollView/Grid").gameObject;
		// Children are destroyed from the last index down, so each removal leaves the indices
		// still to visit unchanged.
		for(int c = obj.transform.childCount - 1; c >= 0; --c)
			GameObject.DestroyImmediate(obj.transform.GetChild(c).gameObject);
		GameObject lastLineBuy = null;
		// The first entry clears the line filter: distance 0 passes every aircraft with _rayon of
		// at least 0 and _category of at most 10, and AffByLine shows "??" as the duration when
		// distance is 0.
		GameObject lineDefault = NGUITools.AddChild(obj, _lineNamePrefab);
		lineDefault.GetComponent<UILabel>().text = "Aucune ligne";
		EventDelegate delDefault = new EventDelegate(this, "AffByLine");
		delDefault.parameters[0].value = 0;
		delDefault.parameters[1].value = "Aucune ligne";
		delDefault.parameters[2].value = 10;
		EventDelegate.Add(lineDefault.GetComponent<UIEventTrigger>().onClick, delDefault);
		for(int i = 0; i < linesProfile.Length; ++i)
		{
			//create option menu for each line 
			GameObject _line = NGUITools.AddChild(obj, _lineNamePrefab);
			_line.GetComponent<UILabel>().text = linesProfile[i].name;
			// The line that matches the last line bought gets its Sprite shown, is kept for
			// scrolling and is applied as the filter at once.
			if(API_AM_Info._lastLineBuy != null && linesProfile[i].name == API_AM_Info._lastLineBuy)
			{
				lastLineBuy = _line;
				nodeLastLine = linesProfile[i];
				_line.transform.Find("Sprite").gameObject.SetActive(true);
				AffByLine(linesProfile[i].distance, linesProfile[i].name, linesProfile[i].category);
			}

			//set bg on even line
			if(i % 2 != 0)
				_line.transform.Find("Background").gameObject.SetActive(true);

			//add listener to interact with list
			EventDelegate del = new EventDelegate(this, "AffByLine");
			// Each entry passes its line's distance, name and category to AffByLine, in that
			// order.
			del.parameters[0].value = linesProfile[i].distance;
			del.parameters[1].value = linesProfile[i].name;
			del.parameters[2].value = linesProfile[i].category;
			EventDelegate.Add(_line.GetComponent<UIEventTrigger>().onClick, del);
		}
		obj.GetComponent<UIGrid>().Reposition();

		// Scrolling to the remembered entry is done in a coroutine one frame later.
		if(lastLineBuy != null)
			StartCoroutine(WaitOneFrameToMove(obj, lastLineBuy));

		// Removes the loading indicator on the closed Ligne dropdown when it is present.
		if( _btnList.transform.Find("Ligne/Closed/LoaderPrefab") != null)
		{
			AMTools.DestroyIndicator(_btnList.transform.Find("Ligne/Closed/LoaderPrefab").gameObject);
		}
	}

	//move to the last bought line to pop into view
	IEnumerator WaitOneFrameToMove(GameObject obj, GameObject target)
	{
		// The opened dropdown is activated so its scroll view can move, and it is hidden again at
		// the end.
		obj.transform.parent.parent.gameObject.SetActive(true);
		UIScrollView sv = obj.transform.parent.GetComponent<UIScrollView>();
		yield return null;
		
		// The first move cancels the current offset; the second shifts by the target's position
		// plus a margin of 60 units on HD and 30 otherwise.
		sv.MoveRelative(-sv.transform.localPosition);
		sv.MoveRelative(-target.transform.localPosition - Vector3.up * (AMTools.isHD ? 60 : 30) );
		
		obj.transform.parent.parent.gameObject.SetActive(false);
	}

	//Sorting by category using API category
	void AffByCategory(GameObject obj)
	{
		int category;
		if(!int.TryParse(obj.name, out category))
		{
			Debug.LogError("Error,can't parse gameobject for sorting by category in AircraftBuyingList");
			return;
		}
		
		// The button number is raised by 2 and halved: "1" gives 3 and divider 1, odd, so
		// _category up to 1 passes; "2" gives 4 and divider 2, even, so _category 2 and above
		// passes; "0" gives 2 and divider 1, so _category 1 and above passes.
		category += 2;
		int diviser = category / 2;
		//Check odd or even to ajust sorting with API input
		if(category % 2 == 1) //small
		{
			foreach( Transform child in _aircraftGrid.transform)
			{
				if(child.GetComponent<AircraftBuyingElement>()._category <= diviser  )
				{
					child.GetComponent<AircraftBuyingElement>()._isInCategory = true;
				}
				else
				{
					child.GetComponent<AircraftBuyingElement>()._isInCategory = false;
				}
			}
		}
		else //big
		{
			foreach( Transform child in _aircraftGrid.transform)
			{
				if(child.GetComponent<AircraftBuyingElement>()._category >= diviser  )
				{
					child.GetComponent<AircraftBuyingElement>()._isInCategory = true;
				}
				else
				{
					child.GetComponent<AircraftBuyingElement>()._isInCategory = false;
				}
			}
		}

		// The closed dropdown shows the chosen label and the opened list is hidden before
		// visibility is rechecked.
		_btnList.transform.Find("Categorie/Closed/SELECTION").GetComponent<UILabel>().text = obj.GetComponent<UILabel>().text;
		_btnList.transform.Find("Categorie/Opened").gameObject.SetActive(false);
		CheckAffichage();
	}

	//Sorting buy Line
	void AffByLine(int distance, string _name, int cat)
	{
		// Float copy, so distance2 / vitesse is a float division.
		float distance2 = distance;
		foreach( Transform child in _aircraftGrid.transform)
		{
			// An aircraft fits a line when its _rayon reaches the line distance and its _category
			// is no higher than the line's.
			if(child.GetComponent<AircraftBuyingElement>()._rayon >= distance && child.GetComponent<AircraftBuyingElement>()._category <= cat  )
			{
				float vitesse = child.GetComponent<AircraftBuyingElement>()._vitesse;
				// Seconds: flight time with 1200 added before and after, doubled, plus 2400.
				// Example: distance 1000 at vitesse 700 gives round(5142.86) = 5143, so time1 is
				// 7543 and time is 17486; the rounding below makes it 18000, shown as 05h00.
				float time1 =  1200f + Mathf.Round((distance2 / vitesse)*3600) + 1200f;
				float time = time1 * 2 + 2400;
				// Rounds up to the next multiple of 900: 17486 leaves 386, so the bonus is 514.
				// The minutes shown are therefore always 00, 15, 30 or 45.
				if(time % 900 != 0f)
				{
					float bonus = 900 - (time % 900);
					time += bonus;
				}
				System.TimeSpan timespan = System.TimeSpan.FromSeconds(time);
				if(distance == 0)
				{
					child.GetComponent<AircraftBuyingElement>()._durration.text = "??";
				}
				else
				{
					//Trocking on flightime due to API issue
					child.GetComponent<AircraftBuyingElement>()._durration.text = string.Format("{0:00}h{1:00}",Mathf.FloorToInt ((float)timespan.TotalHours), timespan.Minutes);
				}
				child.GetComponent<AircraftBuyingElement>()._isInLineRange = true;
			}
			else
			{
				child.GetComponent<AircraftBuyingElement>()._durration.text = "??";
				child.GetComponent<AircraftBuyingElement>()._isInLineRange = false;
			}
		}
		_btnList.transform.Find("Ligne/Closed/SELECTION").GetComponent<UILabel>().text = _name;
		// _lineName supplies the hub for the buying parameters popup.
		_lineName = _name;
		_btnList.transform.Find("Ligne/Opened").gameObject.SetActive(false);
		CheckAffichage();
	}

	//Sorting buy AcquisitionMode
	void SwitchAcquisitionType(PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType type)
	{
		foreach( Transform child in _aircraftGrid.transform)
		{
			// In rental mode every element switches to its rental display and the flag records
			// whether it has rental data; in buy mode every element switches to its buy display
			// and is flagged true.
			AircraftBuyingElement plane = child.GetComponent<AircraftBuyingElement>();

			if(plane.rental != null && type == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental)
			{
				plane.DisplayRentalMode();
				plane._isInAcquisionType = true;
			}
			else if(plane.rental == null && type == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental)
			{
				plane.DisplayRentalMode();
				plane._isInAcquisionType = false;
			}
			else if(type == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy)
			{
				plane.DisplayBuyMode();
				plane._isInAcquisionType = true;
			}
		}
		// false keeps the scroll position when only the acquisition mode changes.
		CheckAffichage(false);
	}

	//Si il n'y a pas d'avion dans la liste qui s'affichent, on déclenche l'affichage texte
	void CheckAffichage(bool resetPosition = true)
	{
		// An element is active only when both _isInLineRange and _isInCategory are true; the
		// "Empty" object is shown when none stays active.
		int _count = 0;
		foreach( Transform child in _aircraftGrid.transform)
		{
			if(child.GetComponent<AircraftBuyingElement>()._isInLineRange && child.GetComponent<AircraftBuyingElement>()._isInCategory)
			{
				child.gameObject.SetActive(true);
				_count += 1;
			}
			else
			{
				Debug.Log("Disabling plane:" + child.GetComponent<AircraftBuyingElement>()._name);
				child.gameObject.SetActive(false);
			}
		}
		// Re-lays out and re-sorts the grid after visibility changes.
		_aircraftGrid.GetComponent<UIGrid>().Reposition();
		if(_count == 0)
		{
			transform.Find("Empty").gameObject.SetActive(true);
		}
		else
		{
			transform.Find("Empty").gameObject.SetActive(false);
		}

		StartCoroutine(RefreshScrollBar(resetPosition));
	}

	//Sorting by choosing one sorting order
	void SortByChoice(GameObject obj)
	{
		Debug.Log(obj.name);
		int _val;
		// The button's GameObject name is the key for Compare; a name that is not a number logs an
		// error and leaves the order unchanged.
		if(!int.TryParse(obj.name, out _val))
		{
			Debug.LogError("Error,can't parse gameobject for sorting by choice in AircraftBuyingList");
			return;
		}
		_sortingVal = _val;
		_btnList.transform.Find("Class/Closed/SELECTION").GetComponent<UILabel>().text = obj.GetComponent<UILabel>().text;
		_btnList.transform.Find("Class/Opened").gameObject.SetActive(false);
		// Reposition applies the new order through Compare.
		_aircraftGrid.GetComponent<UIGrid>().Reposition();
	}

	int Compare(Transform x, Transform y)
	{
		// Even keys sort descending (y compared to x) and odd keys ascending: 0/1 _rayon, 2/3
		// _vitesse, 4/5 _priceVal, 6/7 _sieges, 8/9 _chargeUt; any other value orders by _name
		// with string.Compare.
		switch(_sortingVal)
		{
		case 0:
			return y.GetComponent<AircraftBuyingElement>()._rayon.CompareTo(x.GetComponent<AircraftBuyingElement>()._rayon);
		case 1:
			return x.GetComponent<AircraftBuyingElement>()._rayon.CompareTo(y.GetComponent<AircraftBuyingElement>()._rayon);
		case 2:
			return y.GetComponent<AircraftBuyingElement>()._vitesse.CompareTo(x.GetComponent<AircraftBuyingElement>()._vitesse);
		case 3:
			return x.GetComponent<AircraftBuyingElement>()._vitesse.CompareTo(y.GetComponent<AircraftBuyingElement>()._vitesse);
		case 4:
			return y.GetComponent<AircraftBuyingElement>()._priceVal.CompareTo(x.GetComponent<AircraftBuyingElement>()._priceVal);
		case 5:
			return x.GetComponent<AircraftBuyingElement>()._priceVal.CompareTo(y.GetComponent<AircraftBuyingElement>()._priceVal);
		case 6:
			return y.GetComponent<AircraftBuyingElement>()._sieges.CompareTo(x.GetComponent<AircraftBuyingElement>()._sieges);
		case 7:
			return x.GetComponent<AircraftBuyingElement>()._sieges.CompareTo(y.GetComponent<AircraftBuyingElement>()._sieges);
		case 8:
			return y.GetComponent<AircraftBuyingElement>()._chargeUt.CompareTo(x.GetComponent<AircraftBuyingElement>()._chargeUt);
		case 9:
			return x.GetComponent<AircraftBuyingElement>()._chargeUt.CompareTo(y.GetComponent<AircraftBuyingElement>()._chargeUt);
		default:
			return string.Compare(x.GetComponent<AircraftBuyingElement>()._name, y.GetComponent<AircraftBuyingElement>()._name);
		}
	} 

	#region API
	void HandleOnBadConnection ()
	{
		// Opens the error popup; while _refresh is false the hash names the combined
		// list-and-lines request and the category, otherwise it is passed empty.
		ErrorHandler eh = MainRouter.ErrorHandler;
		Hashtable hash = new Hashtable();
		if (!_refresh)
		{
			hash.Add("Request", "AircraftBuyingListAndLine");
			hash.Add ("category", _instance._cat);
		}
		eh.OpenError (hash);
	}

	#endregion

	public override void Close ()
	{
		// Unsubscribes the slider handlers, the buying-list handler and the bad-connection
		// handler, and ends any loading indicator still running.
		BugHandler.SetCurrentPosition("Achat d'avion(Selection catégorie)");

		PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
		PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= PlaneAcquisitionTypeStaticHandler_OnChangedToRental;
		AM.API.Aircrafts.OnAircraftBuyingListRequestFinished -=_instance.OnAircraftBuyingListRequestFinished;
		AM.API.Lines.OnLinesRequestFinished -= _instance.OnLinesRequestFinished;
		AM.API.User.OnBadConnection -= _instance.HandleOnBadConnection;

		MainRouter.ComplexLoader.EndLoading();
	}

	public override void Reset ()
	{
		// Paired with StartAfterReset: this drops the slider subscriptions, which StartAfterReset
		// rebinds and subscribes again.
		PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
		PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= PlaneAcquisitionTypeStaticHandler_OnChangedToRental;
	}

	public override void StartAfterReset()
	{
		PlaneAcquisitionTypeStaticHandler.Init(transform.Find("Slider").GetComponent<UISlider>(), true);
		PlaneAcquisitionTypeStaticHandler.OnChangedToBuy += _instance.PlaneAcquisitionTypeStaticHandler_OnChangedToBuy; ;
		PlaneAcquisitionTypeStaticHandler.OnChangedToRental += _instance.PlaneAcquisitionTypeStaticHandler_OnChangedToRental; ;
	}

	IEnumerator AffParameter(float wait, Aircraft save, Texture2D texture)
	{
		// Same result as OpenAircraftBuyingParameter, but delayed by wait seconds and run on this
		// instance.
		yield return new WaitForSeconds(wait);
		Hashtable hash = new Hashtable();
		if(_lineName != null)
		{
			string[] splits = _lineName.Split('/');
			hash.Add("aircraft", save);
			hash.Add("planeTexture", texture);
			hash.Add("hub", splits[0]);
			AMPopupManager.instance.OpenPopupWithParams("Aircraft Buying Parameters", hash, false);
		}
		else
		{
			hash.Add("aircraft", save);
			hash.Add("planeTexture", texture);
			hash.Add("hub", string.Empty);
			AMPopupManager.instance.OpenPopupWithParams("Aircraft Buying Parameters", hash, false);
		}
	}

	#region static launcher
	public static void OpenAircraftBuyingParameter(Aircraft save, Texture2D texture)
	{
		Hashtable hash = new Hashtable();
		// The hub is the text before the first '/' of _lineName, so "A/B" gives "A"; with no line
		// chosen the hub is an empty string. A null _instance throws here.
		if(_instance._lineName != null)
		{
			string[] splits = _instance._lineName.Split('/');
			hash.Add("aircraft", save);
			hash.Add("planeTexture", texture);
			hash.Add("hub", splits[0]);
			AMPopupManager.instance.OpenPopupWithParams("Aircraft Buying Parameters", hash, false);
		}
		else
		{
			hash.Add("aircraft", save);
			hash.Add("planeTexture", texture);
			hash.Add("hub", string.Empty);
			AMPopupManager.instance.OpenPopupWithParams("Aircraft Buying Parameters", hash, false);
		}
	}

	IEnumerator RefreshScrollBar(bool resetPosition = true)
	{
		// Repositions, then after 0.2 seconds recomputes the scroll view bounds, keeps the content
		// within them and updates its position.
		_aircraftGrid.GetComponent<UIGrid>().Reposition();
		yield return new WaitForSeconds(0.2f);
		_aircraftGrid.transform.parent.GetComponent<UIScrollView>().InvalidateBounds();
		_aircraftGrid.transform.parent.GetComponent<UIScrollView>().RestrictWithinBounds(true);
		_aircraftGrid.transform.parent.GetComponent<UIScrollView>().UpdatePosition();
		yield return null;

		// Does it full a special test case : when we change tabs, we want to reset
		// But when we change parameters, we don't
		if( resetPosition )
			_aircraftGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		yield return null;
	}
	#endregion
}
