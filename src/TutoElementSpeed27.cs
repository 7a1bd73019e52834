/*
 * Runs a tutorial step that shows an airline's profile popup. Init or InitWithParams subscribes to
 * the airline-info request and to the scroller's spring callback. OnRequestFinished then passes
 * the result through PopulateStrings, PopulateBars, PopulatePlanes and the LoadFlights coroutine,
 * which fill the labels, the stat bars, the paged plane tables and the route lines on a small and
 * a large map. The page the scroller centers on drives the page-indicator pills and analytics
 * events, and a localization change reruns the sprite-width layout through a restartable
 * coroutine. SetParameters must run before Init, because it caches springPanel, which both init
 * methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Obsolete]
public class TutoElementSpeed27 : ATutoElement
{
	//Popup prefab
	GameObject popupPrefab;

	[SerializeField]
	TextureDownscale logoToDownscale;

	[SerializeField]
	UILabel companyName;
	
	[SerializeField]
	GameObject panelLoading;

	[SerializeField]
	UISprite[] starsSprite;

	[SerializeField]
	UILabel rankLabel;

	[SerializeField]
	UILabel dirloLabel;

	[SerializeField]
	UILabel secretaireLabel;

	[SerializeField]
	UILabel descriptionLabel;

	[SerializeField]
	UILabel allianceLabel;

	[SerializeField]
	UILabel allianceRankLabel;

	[SerializeField]
	UILabel hubsLabel;
	[SerializeField]
	UILabel lignesLabel;
	[SerializeField]
	UILabel planesLabel;
	[SerializeField]
	UILabel dateLabel;
	[SerializeField]
	UILabel soldeLabel;
	[SerializeField]
	UILabel valLabel;

	[SerializeField]
	GameObject passagers;
	[SerializeField]
	GameObject cargo;

	[SerializeField]
	UIGrid grid;
	[SerializeField]
	GameObject tablePlanePrefab;
	[SerializeField]
	GameObject planePrefab;
	[SerializeField]
	GameObject page1;
	[SerializeField]
	GameObject page3;

	[SerializeField]
	GameObject pills;
	[SerializeField]
	GameObject pillPrefab;

	[SerializeField]
	GameObject contactButton;

	[SerializeField]
	GameObject enlargeButton;
	[SerializeField]
	GameObject earthMap;
	[SerializeField]
	GameObject bigEarthMap;
	[SerializeField]
	GameObject bigEarthParent;
	[SerializeField]
	GameObject closeBigEarthButton;
	[SerializeField]
	GameObject rankingButton;

	[SerializeField] private GameObject SpeedObject;
	[SerializeField] private UILabel SpeedEndDateLabel;
	[SerializeField] private UILabel SpeedRemainingTimeLabel;
	
	[SerializeField] private LinesHandler linesHandler;
	[SerializeField] private LinesHandler bigLinesHandler;
	public UILabel labelBulle;

	public TweenScale bulleTweenScale;
	public TweenScale buttonTweenScale;
	public TweenAlpha MainTweenAlpha;
	public TweenPosition MainTweenPosition;
	public TweenAlpha ShadowTweenAlpha;
	public TweenPosition ShadowTweenPosition;




	/// <summary>
	/// Plane table objects created by PopulatePlanes, each holding up to four planes, with up to
	/// three tables per page.
	/// </summary>
	List<GameObject> tables;
	/// <summary>
	/// Index 0 is the scene's own page3 and later entries are clones of it, which is why
	/// UnPopulatePlanes destroys from index 1 upward.
	/// </summary>
	List<GameObject> bonusPages;
	List<GameObject> planes;

	/// <summary>
	/// Holds only the pills cloned by PopulatePills, named "4" upward; the lower pills are part of
	/// the scene.
	/// </summary>
	List<GameObject> pillList;
	/// <summary>
	/// The pill currently shown filled; OnSpringFinished sets it to pill "1" the first time it
	/// finds it null.
	/// </summary>
	GameObject actualPill;

	/// <summary>
	/// UICenterOnChild on the grid, cached in SetParameters; Init and InitWithParams dereference
	/// it, so they fail if SetParameters has not run.
	/// </summary>
	UICenterOnChild springPanel;
	/// <summary>
	/// Page the scroller last settled on, set in OnSpringFinished; it stays null until the first
	/// spring finishes.
	/// </summary>
	GameObject centeredObject;

	/// <summary>
	/// Set true when an airline request is sent and false once OnRequestFinished has applied the
	/// result.
	/// </summary>
	bool loading = false;

	Texture defaultLogo;

	/// <summary>
	/// When the flag is clear, a settle on a page numbered 3 or higher sends "CompanyInfosPlanes"
	/// and sets it; any later page change while it is set clears it, so moves between plane pages
	/// alternate between sending and not sending.
	/// </summary>
	bool planeEventAlreadySended = false;

	/// <summary>
	/// Star count from the profile: 1-5 shows default stars, 6-10 silver, and 11-15 gold.
	/// </summary>
	public int numberStars = 0;

	/// <summary>
	/// Cached by PopulateStrings so GoToMessage can fill the mail popup; it is null until a request
	/// has finished.
	/// </summary>
	string ceoName;
	string fullCompanyName;


	string logoName;

	/// <summary>
	/// Static reference assigned in Start, so it points at the most recently started instance.
	/// </summary>
	public static TutoElementSpeed27 instance;
	// Use this for initialization
	private void Start()
	{
		instance = this;
	}


	/// <summary>
	/// Handle of the running UpdateSpriteAfterLocalize, kept so LocalizeEvent can stop it before
	/// starting a new one.
	/// </summary>
	private IEnumerator coroutine;

	private void OnDestroy()
	{
		// Removes the handler that SetParameters added to the static localization event, so the
		// event stops calling into a destroyed component.
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}
	public override void SetParameters()
    {

	    base.SetParameters();
	    
	    page1.GetComponent<UIEventListener>().onPress += OnPress;
		springPanel = grid.GetComponent<UICenterOnChild>();
		// The child named "Close" advances the tutorial through Advance instead of calling the
		// empty Close override.
		EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate() { Advance(); });
		// Speed games have no alliance data shown, so both alliance labels are hidden; otherwise
		// they are re-enabled because the same object may be reused.
		if (API_AM_Info.IsSpeed)
		{
			allianceLabel.gameObject.SetActive(false);
			allianceRankLabel.gameObject.SetActive(false);
		}
		else
		{
			allianceLabel.gameObject.SetActive(true);
			allianceRankLabel.gameObject.SetActive(true);
		}
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
    }


	/// <summary>
	/// Called for both press and release on page 1. Only a press while Page1 is centered and the
	/// description panel is visible plays the description tween; every call hides the small map's
	/// route lines until OnSpringFinished shows them again. A null centeredObject throws before the
	/// hide line runs, and the catch absorbs that case.
	/// </summary>
	void OnPress(GameObject go, bool state)
	{
		try
		{
			if (state && centeredObject.name == "Page1" &&
			    this.descriptionLabel.transform.parent.GetComponent<UIPanel>().alpha > 0)
			{
				this.descriptionLabel.transform.parent.GetComponent<UITweener>().PlayForward();
			}
			linesHandler.SwitchDisplay(false);
		}
		catch (System.NullReferenceException)
		{
			
		}
	}

	void OnSpringFinished()
	{
		// Page names must be "Page" plus a number, and a pill with the same number must exist
		// under pills. For example, if actualPill is "1" and the scroller settles on Page4, the
		// substring after "Page" parses to 4, pill "1" becomes empty, pill "4" becomes filled, and
		// pill "4" becomes actualPill.
		centeredObject = springPanel.centeredObject;
		if (actualPill == null)
		{
			actualPill = pills.transform.Find("1").gameObject;
		}
		if (centeredObject != springPanel.transform.Find("Page" + actualPill.name).gameObject)
		{
			int index = int.Parse(centeredObject.name.Substring("Page".Length));
			if (index >= 3 && !planeEventAlreadySended)
			{
				planeEventAlreadySended = true;
				AM.SendEvent("CompanyInfosPlanes");
			}
			else if (planeEventAlreadySended)
			{
				planeEventAlreadySended = false;
			}
			actualPill.GetComponent<UISprite>().spriteName = "pastille_vide";
			pills.transform.Find(index.ToString()).GetComponent<UISprite>().spriteName = "pastille_pleine";
			actualPill = pills.transform.Find(index.ToString()).gameObject;
		}
		// Settling back on the main page logs the view and restores the small map's lines hidden
		// by OnPress.
		if (centeredObject.name == "Page1")
		{
			AM.SendEvent("CompanyInfosMainPage");
			linesHandler.SwitchDisplay(true);
		}
	}
	/// <summary>
	/// Does nothing; the Close button's click goes through Advance instead.
	/// </summary>
	public override void Close()
	{		
	}
	public override void Advance()
	{
		// Logs the analytics step before asking the tutorial manager for the next slide.
		AMTools.AnalyticsTrackEvent("step22_3_tycoon_explication_profile");
		_myManager.GoToNextSlide(true, true);
	}

    /// <summary>
    /// Loads the local player's own airline. The finish handler is attached before the request is
    /// sent, so it is in place when the result arrives, and OnRequestFinished detaches it after one
    /// result.
    /// </summary>
    public override void Init()
	{		  
				
		base.Init ();		
		// Clears plane pages and pills left over from a previous load before the new data is
		// requested.
		UnPopulatePlanes ();
		UnPopulatePills ();
		AM.SendEvent ("OpenCompanyInfos");
		AM.API.Airline.OnAirlineInfoRequestFinished += OnRequestFinished;
		springPanel.onFinished += OnSpringFinished;
        loading = true;
		AM.API.Airline.RequestAirlineInfo (API_AM_Info._id_player);
		// Starts the scroller on the main page; when that spring finishes, OnSpringFinished sets
		// the pill and sends the main-page event.
		springPanel.CenterOn(page1.transform);
		contactButton.SetActive(false);
		EventDelegate.Add (rankingButton.GetComponent<UIEventTrigger> ().onClick, delegate() {
			PopupOpener.OpenRanking(true, true);
		});
		EventDelegate.Add (enlargeButton.GetComponent<UIEventTrigger> ().onClick, OpenBigEarth);
		EventDelegate.Add (closeBigEarthButton.GetComponent<UIEventTrigger> ().onClick, CloseBigEarth);
		AM.API.User.OnBadConnection += HandleOnBadConnection;
	}
	/// <summary>
	/// Loads the airline whose id is in hash["id"], which must hold a boxed int or the casts throw.
	/// The player's own airline gets the ranking button; any other airline gets the contact button,
	/// which opens a mail to that id.
	/// </summary>
	public override void InitWithParams(System.Collections.Hashtable hash)
	{
		base.InitWithParams (hash);
		UnPopulatePlanes ();
		UnPopulatePills ();
		AM.SendEvent("OpenCompanyInfos");
		AM.API.Airline.OnAirlineInfoRequestFinished += OnRequestFinished;
		springPanel.onFinished += OnSpringFinished;
        loading = true;
		AM.API.Airline.RequestAirlineInfo((int) hash["id"]);
		springPanel.CenterOn(page1.transform);
		EventDelegate.Add(contactButton.GetComponent<UIEventTrigger>().onClick, delegate() {
			GoToMessage ((int) hash["id"]);
		});
		EventDelegate.Add(enlargeButton.GetComponent<UIEventTrigger>().onClick, OpenBigEarth);
		EventDelegate.Add(closeBigEarthButton.GetComponent<UIEventTrigger>().onClick, CloseBigEarth);
		if (API_AM_Info._id_player == (int)hash["id"]) {
			rankingButton.SetActive(true);
			contactButton.SetActive(false);
			EventDelegate.Add(rankingButton.GetComponent<UIEventTrigger>().onClick, delegate() {
				PopupOpener.OpenRanking(true, true);
			});
		} else {
			rankingButton.SetActive(false);
			contactButton.SetActive(true);
		}
		AM.API.User.OnBadConnection += HandleOnBadConnection;
	}

	/// <summary>
	/// Builds the parameters for the mail popup. ceoName and fullCompanyName come from the last
	/// PopulateStrings call, so they are null if the button is used before the request finishes.
	/// </summary>
	void GoToMessage(int id)
	{
		Hashtable hash = new Hashtable();
		hash.Add("catName", "WriteMail");
		hash.Add("id", id);
		hash.Add("ceoName", ceoName);
		hash.Add("companyName", fullCompanyName);

		PopupOpener.HashOpenMail(hash, true, false, true, true);
	}

	void OpenBigEarth()
	{
		// Moves route display from the small map to the large one, then resets the scale tween so
		// the zoom plays from the start on every open.
		linesHandler.SwitchDisplay(false);
		bigLinesHandler.SwitchDisplay(true);

		bigEarthParent.SetActive (true);
		bigEarthParent.GetComponent<TweenAlpha> ().PlayForward ();
		bigEarthMap.transform.parent.GetComponent<TweenScale> ().ResetToBeginning ();
		bigEarthMap.transform.parent.GetComponent<TweenScale> ().PlayForward ();
	}

	void CloseBigEarth()
	{
		StartCoroutine (CloseBigEarthRoutine ());
	}

	IEnumerator CloseBigEarthRoutine()
	{
		// Fades out first and deactivates the overlay only after the fade's duration, because
		// deactivating earlier would cut the fade off; the small map's lines come back at the same
		// moment.
		bigEarthParent.GetComponent<TweenAlpha> ().PlayReverse ();
		bigLinesHandler.SwitchDisplay(false);
		yield return new WaitForSeconds (bigEarthParent.GetComponent<TweenAlpha> ().duration);
		linesHandler.SwitchDisplay(true);
		bigEarthParent.SetActive (false);
	}

	private void HandleOnBadConnection()
	{
		var jsonParsed = new Hashtable();
		jsonParsed.Add("Request", "CompanyInfos");
	}

	/// <summary>
	/// Clears old pills and pages again before filling, in case the popup was repopulated since
	/// Init. PopulatePlanes also creates the pills. Unsubscribing at the end means later airline
	/// results do not refill this popup.
	/// </summary>
	private void OnRequestFinished(APIJSON.AIRLINE.Airline json)
	{
		UnPopulatePills ();
		UnPopulatePlanes ();
		PopulateStrings (json);
		PopulateBars (json);
		PopulatePlanes (json);
		StartCoroutine (LoadFlights (json));
		bulleTweenScale.PlayForward();
		buttonTweenScale.PlayForward();
		loading = false;
		AM.API.Airline.OnAirlineInfoRequestFinished -= OnRequestFinished;
	}

	/// <summary>
	/// Plays the hand and shadow tweens in and reverses the bubble and button scale tweens that
	/// OnRequestFinished played forward.
	/// </summary>
	public void DislayHand()
	{
		MainTweenAlpha.PlayForward();
		MainTweenPosition.PlayForward();
		ShadowTweenAlpha.PlayForward();
		ShadowTweenPosition.PlayForward();
		buttonTweenScale.PlayReverse();
		bulleTweenScale.PlayReverse();
	}
	
	void UnPopulatePlanes()
	{

		if (bonusPages != null)
		{
			// Starts at 1 so the scene's page3 at index 0 is kept while its clones are destroyed.
			for (int i = 1; i < bonusPages.Count; i++)
			{      
				DestroyImmediate(bonusPages[i]);
			}
			bonusPages.Clear();
		}

        if (planes != null)
    	{
    		for (int i = 0; i < planes.Count; i++)
    		{
    			// Null checks skip entries already destroyed, for example children of a page
    			// removed just above.
    			if (planes[i] != null)
    				DestroyImmediate(planes[i]);
    		}
    		planes.Clear();
    	}

    	if (tables != null)
    	{
    		for (int i = 0; i < tables.Count; i++)
    		{
    			if (tables[i] != null) 
    				DestroyImmediate(tables[i]);
    		}
    		tables.Clear();
    	}
    }

    void UnPopulatePills()
    {
    	if (pillList != null)
    	{
    		// The i < Count test keeps the final pass, where i equals Count, from indexing past
    		// the end.
    		for (int i = 0; i <= pillList.Count; i++)
    		{
    			if (i < pillList.Count && pillList[i] != null) 
    				DestroyImmediate(pillList[i]);
    		}
    		pillList.Clear();
    	}
    }

    /// <summary>
    /// pageNeeded is the number of plane pages. The first plane page uses the scene's pill "3", and
    /// each extra page gets a clone anchored to the pill before it. For example, pageNeeded 3
    /// creates "4" anchored to "3" and "5" anchored to "4".
    /// </summary>
    void PopulatePills(int pageNeeded)
    {
    	pillList = new List<GameObject>();
    	for (int i = 1; i < pageNeeded; i++)
    	{
    		GameObject pill = Instantiate(pillPrefab);
    		pill.transform.parent = pills.transform;
    		pill.name = (3 + i).ToString();
    		pill.transform.localScale = new Vector3(1f, 1f, 1f);

    		pill.GetComponent<UIAnchor>().container = pills.transform.Find((2 + i).ToString()).gameObject;
    		pillList.Add(pill);
    	}
    	
    	// Only pageNeeded of 0 or 1 takes this branch, which uses a fixed offset.
    	if (pageNeeded + 2 <= 3) //ajout de 2 (Page1 et 2 par défault qui sont gérés directement dans la scène)
    	{
    		pills.GetComponent<UIAnchor>().pixelOffset = new Vector2(-16f, 40f);
    		if (AMTools.IsHd) pills.GetComponent<UIAnchor>().pixelOffset *= 2f;
    		pills.GetComponent<UIAnchor>().enabled = true;
    	}
    	else
    	{
    		// Shifts the pill row left by 10 pixels per extra page, from a base of -13. For
    		// example, pageNeeded 3 gives x = -13 - (8*2 + 2*2) = -33, and HD doubles this to
    		// (-66, 80).
    		pills.GetComponent<UIAnchor>().pixelOffset = new Vector2((-13 - ((8 * (pageNeeded + 2 - 3)) +(2 * (pageNeeded + 2 - 3)))), 40f);
    		if (AMTools.IsHd) pills.GetComponent<UIAnchor>().pixelOffset *= 2f;
    		pills.GetComponent<UIAnchor>().enabled = true;
    	}
    }

    /// <summary>
    /// Uses four planes per table and three tables per page. For example, 14 planes give ceil(3.5)
    /// = 4 tables and ceil(4/3) = 2 pages: page3 holds tables 0-2, a clone named "Page4" holds
    /// table 3, planes 12 and 13 go in table 3. With zero planes, no tables, clones or extra pills
    /// are made.
    /// </summary>
    void PopulatePlanes(APIJSON.AIRLINE.Airline node)
    {
    	int numberOfPlanes = node.profile.fleet.profile.Length;
    	int numberOfTables = Mathf.CeilToInt(numberOfPlanes / 4.0f);
			int numberOfPages = Mathf.CeilToInt(numberOfTables / 3.0f);
			PopulatePills (numberOfPages);
			bonusPages = new List<GameObject>();
    	bonusPages.Add(page3);

    	for (int i = 0; i < numberOfPages - 1; i++) {
    		GameObject temp = Instantiate(page3);
    		DestroyImmediate(temp.GetComponent<WidgetHD>());
    		if (AMTools.IsHd)
    		{
    			temp.GetComponent<UIWidget>().width /= 2;
    			temp.GetComponent<UIWidget>().height /= 2;

    		}
    		// The "Page" plus number name lets OnSpringFinished parse the index and match the pill
    		// with the same name from PopulatePills.
    		temp.name = "Page" + (4 + i);
    		temp.transform.parent = page3.transform.parent;
    		temp.transform.localScale = new Vector3(1f, 1f, 1f);
                
    		bonusPages.Add(temp);
    	}
    	tables = new List<GameObject>();

    	int currentPage = -1;
    	int tableOfPage = 0;
    	for (int i = 0; i < numberOfTables; i++)
    	{
    		// Every third table starts a new page, and the table's vertical anchor offset steps by
    		// -0.2: 0.30, then 0.10, then -0.10.
    		if (i % 3 == 0)
    		{
    			currentPage++;
    			tableOfPage = 0;
    		}
    		GameObject temp = Instantiate(tablePlanePrefab);
    		
    		temp.transform.parent = bonusPages[currentPage].transform;
    		temp.transform.localScale = new Vector3(1f, 1f, 1f);
    		temp.GetComponent<UIAnchor>().container = bonusPages[currentPage];
    		temp.GetComponent<UIAnchor>().relativeOffset = new Vector2(0f, 0.30f + (tableOfPage * -0.2f));
    		tables.Add(temp);
    		tableOfPage++;
    	}
    	int currentTable = -1;

    	planes = new List<GameObject>();
    	for (int i = 0; i < numberOfPlanes; i++)
    	{
    		// Every fourth plane moves to the next table, matching the ceil(n/4) table count
    		// above.
    		if (i % 4 == 0)
    		{
    			currentTable++;
    		}
    		GameObject temp = Instantiate(planePrefab);

    		temp.transform.parent = tables[currentTable].transform;
    		temp.transform.localScale = new Vector3(1f, 1f, 1f);
    		// HD uses exactly twice the standard 166 by 50 size.
    		if (AMTools.IsHd) {
    			temp.GetComponent<UITexture>().width = 332;
    			temp.GetComponent<UITexture>().height = 100;
    		} else {
    			temp.GetComponent<UITexture>().width = 166;
    			temp.GetComponent<UITexture>().height = 50;
    		}
    		// Passes the model, the category, the file path, a key made of model plus "-" plus
    		// fleet entry id, and the aircraft count.
    		temp.GetComponent<PlaneTextureHandler>().LoadTexture(node.profile.fleet.profile[i].aircraft.model, node.profile.fleet.profile[i].aircraft.category.ToString(), node.profile.fleet.profile[i].filePath, node.profile.fleet.profile[i].aircraft.model + "-" + node.profile.fleet.profile[i].id, node.profile.fleet.profile[i].aircraft.count);
    		planes.Add(temp);
    	}

    	// Repositioning runs after every child exists, so the tables and the grid lay out the
    	// final set of pages.
    	for (int i = 0; i < tables.Count; i++) {
    		tables[i].GetComponent<UITable>().Reposition();
    	}
    	grid.Reposition();
    }



    void PopulateBars(APIJSON.AIRLINE.Airline node)
    {
    	// The i-th stat goes to the i-th child, so each container needs at least as many children
    	// as there are values, or GetChild throws.
    	int[] passengerInfos = node.profile.passengerStats.GetValues();
    	for (int i = 0; i < passengerInfos.Length; i++)
    	{
    		passagers.transform.GetChild(i).GetComponent<BarProperties>().ProcessBar(passengerInfos[i]);
    	}
    	int[] cargoInfos = node.profile.cargoStats.GetValues();
    	for (int i = 0; i < cargoInfos.Length; i++)
    	{
    		cargo.transform.GetChild(i).GetComponent<BarProperties>().ProcessBar(cargoInfos[i]);
    	}
    }



    void PopulateStrings(APIJSON.AIRLINE.Airline node)
    {
			fullCompanyName = node.profile.name;
    	companyName.text = node.profile.name + " /";
			companyName.text = companyName.text.ToUpper ();
			numberStars = node.profile.stars;
			// The tier is chosen by range and the sprite count is the remainder. For example, 7
			// shows 2 silver stars and 12 shows 2 gold stars. The array needs at least five
			// entries. A count of 0 or one above 15 activates no stars here.
			if (numberStars <= 5) {
				for (int i = 0; i < numberStars; i++) {
					starsSprite [i].gameObject.SetActive (true);

				}
			} else if (numberStars <= 10) {
				//numberStars - 5 permet d'avoir
				// 6 -> 1
				for (int i = 0; i < numberStars - 5; i++) {
					starsSprite [i].spriteName = "silverStar_small";
					starsSprite [i].gameObject.SetActive (true);
				}
			} else if (numberStars <= 15) {
				for (int i = 0; i < numberStars - 10; i++) {
					starsSprite [i].spriteName = "goldStar_small";
					starsSprite [i].gameObject.SetActive (true);
				}
			}



    	// A rank of 0 shows "-" in place of a number. Ranks 1, 2 and 3 get their own ordinal
    	// suffix terms, and any other rank gets the general suffix.
    	if (node.profile.rank == 0) {
    		rankLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCompagnie/Scroller/Page1/RankTitle").Replace("#RANK", "-");
		} else {
    		rankLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCompagnie/Scroller/Page1/RankTitle").Replace("#RANK", AMTools.FormatNumberWithSeparator(node.profile.rank));
    		if(node.profile.rank == 1) {
	    		rankLabel.text += " " + I2.Loc.LocalizationManager.GetTermTranslation("Number/ValuePremier");
			} else if (node.profile.rank == 2) {
				rankLabel.text += " " + I2.Loc.LocalizationManager.GetTermTranslation("Number/ValueDeuxieme");
			} else if (node.profile.rank == 3) {
				rankLabel.text += " " + I2.Loc.LocalizationManager.GetTermTranslation("Number/ValueTroisieme");
			} else {
	    		rankLabel.text += " " + I2.Loc.LocalizationManager.GetTermTranslation("Number/ValueGlobalRank");
			}
		}

		if (node.profile.alliance.rank == 0) {
			allianceRankLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCompagnie/Scroller/Page1/RankAllianceTitle").Replace("#RANK", "-");
		} else {
			allianceRankLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCompagnie/Scroller/Page1/RankAllianceTitle").Replace("#RANK", AMTools.FormatNumberWithSeparator(node.profile.alliance.rank));
			if(node.profile.alliance.rank == 1) {
				allianceRankLabel.text += " " + I2.Loc.LocalizationManager.GetTermTranslation("Number/ValuePremier");
			} else if (node.profile.alliance.rank == 2) {
				allianceRankLabel.text += " " + I2.Loc.LocalizationManager.GetTermTranslation("Number/ValueDeuxieme");
			} else if (node.profile.alliance.rank == 3) {
				allianceRankLabel.text += " " + I2.Loc.LocalizationManager.GetTermTranslation("Number/ValueTroisieme");
			} else if (node.profile.alliance.rank != 0) {
				allianceRankLabel.text += " " + I2.Loc.LocalizationManager.GetTermTranslation("Number/ValueGlobalRank");
			}
		}

		ceoName = node.profile.pseudo;
		dirloLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCompagnie/Scroller/Page1/DirloTitle").Replace("#NAME",node.profile.pseudo);
		// An empty alliance name gets a fixed, untranslated text.
		if (node.profile.alliance.name == "") {
			allianceLabel.text = "Alliance : -";
		} else {
    		allianceLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCompagnie/Scroller/Page1/AllianceTitle").Replace("#NAME", node.profile.alliance.name);
		}
    	hubsLabel.text = AMTools.FormatNumberWithSeparator(node.profile.network.hub.count);
        // Stretches the sprite over the gap left on the row: the label's x position minus the
        // title label's width minus the value's width. For example, 300 - 120 - 60 gives a width
        // of 120.
        hubsLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(hubsLabel.transform.localPosition.x - hubsLabel.parent.GetComponent<UILabel>().width - hubsLabel.width);
    	lignesLabel.text = AMTools.FormatNumberWithSeparator(node.profile.network.line.count);
        lignesLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(lignesLabel.transform.localPosition.x - lignesLabel.parent.GetComponent<UILabel>().width - lignesLabel.width);
    	soldeLabel.text = AMTools.FormatNumberWithSeparator(node.profile.money) + " $";
        soldeLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(soldeLabel.transform.localPosition.x - soldeLabel.parent.GetComponent<UILabel>().width - soldeLabel.width);
    	valLabel.text = AMTools.FormatNumberWithSeparator(node.profile.valorization) + " $";
        valLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(valLabel.transform.localPosition.x - valLabel.parent.GetComponent<UILabel>().width - valLabel.width);
    	planesLabel.text = AMTools.FormatNumberWithSeparator(node.profile.fleet.count);
        planesLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(planesLabel.transform.localPosition.x - planesLabel.parent.GetComponent<UILabel>().width - planesLabel.width);

        // The end date is shown day/month/year for French, Spanish and German, and month/day/year
        // for any other language. The remaining time is measured from the airline result's
        // real-world time.
        if (API_AM_Info.IsSpeed)
        {
	        SpeedObject.SetActive(true);
	        DateTime endSpeedDate = APIJSON.USER.AuthenticatedUser.Instance.rules.dateEndSpeedGame.GetDateTime();
	        DateTime now = node.GetIrlDateTime();
	        if (I2.Loc.LocalizationManager.CurrentLanguage == "French" || I2.Loc.LocalizationManager.CurrentLanguage == "Spanish" || I2.Loc.LocalizationManager.CurrentLanguage =="German")
		        SpeedEndDateLabel.text = string.Format("{0:00}/{1:00}/{2:0000}", endSpeedDate.Day, endSpeedDate.Month,
			        endSpeedDate.Year);
	        else
	        {
		        SpeedEndDateLabel.text = string.Format("{0:00}/{1:00}/{2:0000}", endSpeedDate.Month, endSpeedDate.Day,
			        endSpeedDate.Year); 
	        }
	        SpeedRemainingTimeLabel.text = AMTools.GetElapsedTime(now, endSpeedDate);
        }
        else
        {
	        SpeedObject.SetActive(false);
        }

        labelBulle.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupTutoSpeed27/Label");
    }

    private void LocalizeEvent()
    {
	    // Stops a pending recalculation so only one runs after quick successive language changes.
	    if (coroutine != null)
	    {
		    StopCoroutine(coroutine);
	    }
	    coroutine = UpdateSpriteAfterLocalize();
	    StartCoroutine(coroutine);
    }

    /// <summary>
    /// Translated titles and ordinal suffixes change label widths, so the gap sprites are
    /// recomputed with the same formula PopulateStrings uses. This covers rank, CEO, hubs, lines,
    /// planes and balance; the valuation sprite is only sized in PopulateStrings.
    /// </summary>
    private IEnumerator UpdateSpriteAfterLocalize()
    {
	    //On doit recalculer la taille des sprites prenant en compte les suffixes en fonction de la langue
	    rankLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(rankLabel.transform.localPosition.x - rankLabel.parent.GetComponent<UILabel>().width - rankLabel.width);
	    dirloLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(dirloLabel.transform.localPosition.x - dirloLabel.parent.GetComponent<UILabel>().width - dirloLabel.width);
	    hubsLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(hubsLabel.transform.localPosition.x - hubsLabel.parent.GetComponent<UILabel>().width - hubsLabel.width);
	    lignesLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(lignesLabel.transform.localPosition.x - lignesLabel.parent.GetComponent<UILabel>().width - lignesLabel.width);
	    planesLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(planesLabel.transform.localPosition.x - planesLabel.parent.GetComponent<UILabel>().width - planesLabel.width);
	    soldeLabel.transform.parent.GetComponentInChildren<UISprite>().width = (int)(soldeLabel.transform.localPosition.x - soldeLabel.parent.GetComponent<UILabel>().width - soldeLabel.width);
	    yield return null;
    }
    

    public IEnumerator LoadFlights(APIJSON.AIRLINE.Airline node)
    {
	    // Lines drawn once stay in the handler, so a later load exits early instead of adding
	    // duplicates.
	    if (linesHandler.Lines.Count > 0)
		    yield break;
	    
	    APIJSON.AIRLINE.Profile profile = node.profile;
	    APIJSON.AIRLINE.Flights[] linesInfo = profile.lines;

	    //Init du coefentre la carte globale et le planisphere complet
	    float coef = (float) FlightsInit.planisphereStatic.width / (float) earthMap.GetComponent<UITexture>().width;
	    // Each coefficient is the full planisphere width over the map widget's width. For example,
	    // 2048 over 512 gives coef 4, so the small map's precision is 60 / 4 = 15, while the large
	    // map always uses 20.
	    float bigCoef = (float) FlightsInit.planisphereStatic.width / (float) bigEarthMap.GetComponent<UITexture>().width;
	    
	    //On initialise nos diviseurs (selon leur taille de carte)
	    float precision = 60 / coef;
		
	    float bigPrecision = 20;
    
	    //J'initialise une variable qui changera le point en virgule en ne regardant pas le pays pour la lecture de notre chaine de charactere
	    var ci = new System.Globalization.CultureInfo("en-US");
	    // Parsing with an en-US format keeps decimal points in the coordinate strings readable on
	    // devices whose culture uses a decimal comma.
	    var pointNumberFormat = ci.NumberFormat;
		
	    //ici on boucle sur le tableau de lignes
	    for (int i = 0; i < linesInfo.Length; i++)
	    {
		    float startLat = float.Parse(linesInfo[i].airports.start.latitude, pointNumberFormat);
		    float startLng = float.Parse(linesInfo[i].airports.start.longitude, pointNumberFormat);
		    float endLat = float.Parse(linesInfo[i].airports.end.latitude, pointNumberFormat);
		    float endLng = float.Parse(linesInfo[i].airports.end.longitude, pointNumberFormat);
		    string startIATA = linesInfo[i].airports.start.iata;
		    string endIATA = linesInfo[i].airports.end.iata;
		    //Récupération des coordos des aéroports Départ et destination 
		    Airport start = new Airport(linesInfo[i].airports.start.id, new WorldCoordinate(startLat, startLng));
		    start.IATA = startIATA;
		    Airport end = new Airport(linesInfo[i].airports.end.id, new WorldCoordinate(endLat, endLng));
		    end.IATA = endIATA;
		    
		    linesHandler.AddLine(start, end,start.coord , end.coord , precision, 1 );
		    bigLinesHandler.AddLine(start, end,start.coord , end.coord , bigPrecision, 1 );
		    // Yields a frame at i = 0, 10, 20 and so on, spreading the work of adding many lines
		    // across frames.
		    if (i % 10 == 0)
		    {
			    yield return null;
		    }
	    }
	    // Drawing happens only after every line is added to both handlers; the hub count comes
	    // from the same profile.
	    linesHandler.DrawLine(coef, earthMap.GetComponent<UIWidget>(), earthMap, false, linesInfo.Length, node.profile.network.hub.count);
	    bigLinesHandler.DrawLine(bigCoef, bigEarthMap.GetComponent<UIWidget>(), bigEarthMap, false, linesInfo.Length, node.profile.network.hub.count);
    }

    
    /// <summary>
    /// The back button has no effect during this tutorial step.
    /// </summary>
    public override void ReturnButtonUse()
    {
    }

    public override void SetSophia()
    {
    }
}
