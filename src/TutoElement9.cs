/*
 * Runs a tutorial step in which the player picks and buys a hub airport in a country. Init builds
 * the country menu and asks the hubs API for the hubs on sale. OnHubFinished receives that list
 * and SlowlyCreateHubs spawns one grid entry per hub; WaitBeforeReposition then sorts the grid,
 * and Repositioned with WaitBeforeApearance reveal it. Search text and the category choice set
 * per-entry flags, which CheckAffichage combines to show or hide entries. Clicking an entry opens
 * a buy popup through Select, ConfirmSelection sends the purchase, and OnHubBuyFinished either
 * shows an error or clears the grid and moves to the next slide.
 */
using UnityEngine;
using System.Collections;
using APIJSON.USER;
using APIJSON.HUBS;
using System;
using System.Collections.Generic;
using static AM; // AM is the API root class
using System.Linq;

public class TutoElement9 : ATutoElement
{
		#region KeyScript
		public override int _serverStep {
				get { return 4; }
		}

		public override int _positionStep {
				get { return 9; }
		}
		#endregion
		#region MonoBehaviour functions
		/// <summary>
		/// Subscribes to language changes so the buy popup text can be rebuilt; OnDestroy removes
		/// this subscription.
		/// </summary>
		void Start ()
		{
				I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
		}
		#endregion
		#region tuto functions
		public GameObject _countryGrid;
		public GameObject _HubPrefab;
		public GameObject _bubble;
		public GameObject _buyPopup;
		public GameObject prefabLoading;
		public GameObject _menuCountryPrefab;

		/// <summary>
		/// Display name of the hub last shown in the buy popup, kept so LocalizeEvent can rebuild
		/// the popup text after a language change.
		/// </summary>
		private string namebuy;
		
		private GameObject _btnList;
		private GameObject _languetteHambMenu;
		private GameObject _countryMenuGrid;
		private string _airportId;
		private string _iata;
		private double _currentHubPrice;
		/// <summary>
		/// Selects the comparison used by Compare: 0 sorts by category descending, 1 by category
		/// ascending, 2 by IATA ascending and 3 by IATA descending. Any other value, such as the
		/// initial 6, makes Compare return 1 for every pair.
		/// </summary>
		private int _sortingVal;
		/// <summary>
		/// Set by LoadNewCountry; while it is true, WaitBeforeReposition skips revealing the
		/// hamburger menu and setting the panel alpha itself, and WaitBeforeApearance still sets
		/// the alpha after the grid repositions.
		/// </summary>
		private bool changingCountry;
		private LoadingIndicator indicator;
		/// <summary>
		/// Maps each hub's creation index to its "IATA - city - name" text. OnResearchChange
		/// matches the search results from these keys against grid child indices, so the keys must
		/// follow child order.
		/// </summary>
		private Dictionary<int,string> _hubNames;

		public UIEventTrigger closeTrigger;

		[FMODUnity.EventRef]
		public string HubBuySoundName;

		public override void Init ()
		{
				base.Init ();
				// The hub request is answered through OnHubToBuyRequestFinished. OnHubFinished
				// unsubscribes itself, so each subscription serves a single response.
				API.User.OnBadConnection += HandleOnBadConnection;
				API.Hubs.OnHubToBuyRequestFinished	+= OnHubFinished;
				API.Hubs.RequestHubToBuy (_myManager._countryCode);
				_sortingVal = 6;
				_btnList = gameObject.transform.Find ("HamburgerMenu/Buttons").gameObject;
				_languetteHambMenu = gameObject.transform.Find ("HamburgerMenu/HamburgerButton").gameObject;
				_countryMenuGrid = _btnList.transform.Find ("Pays/Opened/ScrollView/Grid").gameObject;

				int i = 0;
				if (hubs == null) {
						hubs = new List<GameObject> ();
				}
				// The hub grid stays invisible until the list has been built and positioned.
				_countryGrid.transform.parent.GetComponent<UIPanel> ().alpha = 0;
				// Adds one menu entry per known country; each click calls LoadNewCountry with that
				// country's code and display name.
				foreach (var item in _myManager._countriesName) {
						EventDelegate del = new EventDelegate (this, "LoadNewCountry");
						del.parameters [0].value = item.Key;
						del.parameters [1].value = item.Value;
						GameObject obj = NGUITools.AddChild (_countryMenuGrid, _menuCountryPrefab);
						obj.GetComponent<UILabel> ().text = item.Value;
						// Even-indexed entries (0, 2, 4…) turn on their first child, so
						// consecutive rows alternate in look.
						if (i % 2 == 0) {
								obj.transform.GetChild (0).gameObject.SetActive (true);
						}
						EventDelegate.Add (obj.GetComponent<UIEventTrigger> ().onClick, del);
						
						i++;
				}

				MainRouter.ComplexLoader.StartLoading ();

				EventDelegate.Add (_btnList.transform.Find ("Recherche/Closed").GetComponent<UIInput> ().onChange, OnResearchChange);
				EventDelegate.Add (_buyPopup.transform.Find ("Buy/NO").GetComponent<UIEventTrigger> ().onClick, CloseBuyingPopup);
				EventDelegate.Add (closeTrigger.onClick, () => {
						AMPopupManager.CloseTutoPopup(2);
				});

				// Lays out the new country entries once all of them are added.
				_countryMenuGrid.GetComponent <UIGrid>().Reposition();
		}


		/// <summary>
		/// Waits one frame, then opens the hamburger menu only if it is closed and the screen is
		/// large enough to fit it open.
		/// </summary>
		IEnumerator OpenHamburgerMenu ()
		{
				yield return null;
				if (!gameObject.GetComponent<HamburgerMenu> ().menuOpened && HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened ()) {
						gameObject.GetComponent<HamburgerMenu> ().SwitchStateHamburgerMenu ();
				}
		}

		/// <summary>
		/// Replaces the displayed hubs with those of another country: it destroys the current
		/// entries, updates the manager's country, resets the menu tweens and requests the new hub
		/// list.
		/// </summary>
		void LoadNewCountry (string code, string name)
		{
				changingCountry = true;
				if (hubs != null) {
			// DestroyImmediate removes each entry from the grid at once, so the new hubs start
			// again at child index 0 and line up with the fresh _hubNames keys.
			while(hubs.Count > 0) {
				hubs[0].transform.GetChild(0).gameObject.SetActive(false);
				DestroyImmediate(hubs[0].gameObject);
				hubs.RemoveAt(0);
			}
			hubs.Clear();
				}
				_myManager._countryCode = code;
				_myManager._countryName = name;			
				// Truncates the label to at most 13 characters: a 20-character name keeps its
				// first 13, and a 6-character name is kept whole.
				_btnList.transform.Find ("Pays/Closed").GetComponentInChildren <UILabel> ().text = _myManager._countryName.Substring (0, _myManager._countryName.Length > 13 ? 13 : _myManager._countryName.Length);
				if (gameObject.GetComponent <HamburgerMenu> ().menuOpened) {
						gameObject.GetComponent <HamburgerMenu> ().Hide ();
				}
				_btnList.transform.Find ("Pays/Opened").gameObject.SetActive (false);

				// On screens large enough for the open menu, the country button tween replays;
				// otherwise the hamburger tab tween does.
				if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened ()) {
						_btnList.transform.Find ("Pays/Closed").GetComponent<TweenWidth> ().ResetToBeginning ();
						_btnList.transform.Find ("Pays/Closed").GetComponent<TweenHeight> ().ResetToBeginning ();
						_btnList.transform.Find ("Pays/Closed").GetComponent<TweenWidth> ().PlayForward ();
						_btnList.transform.Find ("Pays/Closed").GetComponent<TweenHeight> ().PlayForward ();
				} else {
						_languetteHambMenu.GetComponent<TweenWidth> ().ResetToBeginning ();
						_languetteHambMenu.GetComponent<TweenHeight> ().ResetToBeginning ();
						_languetteHambMenu.GetComponent<TweenWidth> ().PlayForward ();
						_languetteHambMenu.GetComponent<TweenHeight> ().PlayForward ();
				}
				_languetteHambMenu.transform.parent.GetComponent<TweenPosition> ().ResetToBeginning ();
		
				// Removing each handler before adding it keeps it registered only once, even if an
				// earlier request has not yet answered.
				API.User.OnBadConnection -= HandleOnBadConnection;
				API.Hubs.OnHubToBuyRequestFinished -= OnHubFinished;
				API.User.OnBadConnection += HandleOnBadConnection;
				API.Hubs.OnHubToBuyRequestFinished += OnHubFinished;
				API.Hubs.RequestHubToBuy (_myManager._countryCode);
				MainRouter.ComplexLoader.StartLoading ();
		}

		public override void Action ()
		{
				Debug.Log ("Tuto9");
				_myManager.GoToNextSlide (true);
		}

		/// <summary>
		/// On status 0 this stops the loader, shows the panel and the Empty object; otherwise it
		/// builds the entries over several frames. In both cases it then unsubscribes, so
		/// LoadNewCountry must subscribe again for the next list.
		/// </summary>
		void OnHubFinished (HubToBuy hubToBuy)
		{
				_sortingVal = 6;
				// Re-resolves the menu objects and binds the search and NO handlers, as Init does,
				// before the response is used.
				_btnList = gameObject.transform.Find ("HamburgerMenu/Buttons").gameObject;
				_languetteHambMenu = gameObject.transform.Find ("HamburgerMenu/HamburgerButton").gameObject;
				_countryMenuGrid = _btnList.transform.Find ("Pays/Opened/ScrollView/Grid").gameObject;
				EventDelegate.Add (_btnList.transform.Find ("Recherche/Closed").GetComponent<UIInput> ().onChange, OnResearchChange);
				EventDelegate.Add (_buyPopup.transform.Find ("Buy/NO").GetComponent<UIEventTrigger> ().onClick, CloseBuyingPopup);			
				_btnList.transform.Find ("Pays/Closed").GetComponentInChildren <UILabel> ().text = _myManager._countryName.Substring (0, _myManager._countryName.Length > 13 ? 13 : _myManager._countryName.Length);
				HubToBuyHub[] hubs = hubToBuy.hubs;
				if (hubToBuy.status == 0) {
						Debug.Log ("Error stauts 0 on tuto9 step4");
						MainRouter.ComplexLoader.EndLoading ();
						_countryGrid.transform.parent.GetComponent<UIPanel> ().alpha = 1;
						gameObject.transform.Find ("Empty").gameObject.SetActive (true);
				} else {
						StartCoroutine (SlowlyCreateHubs (hubs));
				}
				API.User.OnBadConnection -= HandleOnBadConnection;
				API.Hubs.OnHubToBuyRequestFinished	-= OnHubFinished;
		}

		/// <summary>
		/// Spawns one grid entry per hub and yields a frame before every fifth entry (i = 0, 5,
		/// 10…), so 12 hubs take three yields. Each entry's click opens the buy popup, its name is
		/// stored in _hubNames under its index, and the object is added to the hubs field. The sort
		/// and category options are bound afterwards, then WaitBeforeReposition runs.
		/// </summary>
		IEnumerator SlowlyCreateHubs (HubToBuyHub[] hubs)
		{
				_hubNames = new Dictionary<int, string>();

				if (_btnList.transform.Find ("Pays/Closed/LoaderPrefab") != null) {
						AMTools.DestroyIndicator (_btnList.transform.Find ("Pays/Closed/LoaderPrefab").gameObject);
				}
				for (int i = 0; i < hubs.Length; i++) {
						if (i % 5 == 0) {
								yield return null;
						}
						GameObject Hub = NGUITools.AddChild (_countryGrid, _HubPrefab);
						HubAchatElement HubComponent = Hub.GetComponent<HubAchatElement> ();
						HubComponent.Initialize (hubs [i]);
						Hub.transform.localPosition = Vector3.one;
						_iata = hubs [i].iata;
						_currentHubPrice = hubs [i].priceToPay;
			HubComponent.DisplayAuditResult();

						EventDelegate del = new EventDelegate (this, "Select");
						del.parameters [0].value = hubs [i].iata;
						// Drops the city when it is empty: IATA ABC with an empty city and name
						// Central gives "ABC - Central", while city X gives "ABC - X - Central".
						// The _hubNames entry below always uses the three-part form.
						del.parameters [1].value = hubs [i].city.Equals (string.Empty) ? AMTools.UnEscapeCharacters(hubs [i].iata + " - " + hubs [i].name) :
								AMTools.UnEscapeCharacters(hubs [i].iata + " - " + hubs [i].city + " - " + hubs [i].name);
						Hub.GetComponent <UIEventTrigger> ().onClick.Clear ();
						EventDelegate.Add (Hub.GetComponent<UIEventTrigger> ().onClick, del);
						int indice = i;
						_hubNames.Add (indice, AMTools.UnEscapeCharacters(hubs [i].iata + " - " + hubs [i].city + " - " + hubs [i].name));
						Hub.GetComponent <UIEventTrigger> ().onClick.Clear ();
						EventDelegate.Add (Hub.GetComponent<UIEventTrigger> ().onClick, del);
						this.hubs.Add (Hub);
				}

				int tmp = 0; 
				// Each sort option's click passes its own GameObject, whose name SortByChoice
				// parses as the sort code.
				foreach (Transform child in _btnList.transform.Find("Class/Opened/ScrollView/Grid")) {
						EventDelegate del = new EventDelegate (this, "SortByChoice");
						del.parameters [0].value = child.gameObject;
						EventDelegate.Add (child.GetComponent <UIEventTrigger> ().onClick, del);
				}
				// Category options receive their position (0, 1, 2…) and label text, which
				// AffByCategory turns into a category bound.
				foreach (Transform child in _btnList.transform.Find("Categorie/Opened/ScrollView/Grid")) {
						EventDelegate del = new EventDelegate (this, "AffByCategory");
						del.parameters [0].value = tmp++;
						del.parameters [1].value = child.GetComponent <UILabel> ().text;
						EventDelegate.Add (child.GetComponent <UIEventTrigger> ().onClick, del);
				}

				StartCoroutine (WaitBeforeReposition ());
		}

		
		private List<GameObject> hubs;

		/// <summary>
		/// Shows each entry's first child and waits 0.2 s. It then installs Compare as the grid's
		/// custom sort and Repositioned as its callback, and applies the option named 0 as the
		/// default sort.
		/// </summary>
		IEnumerator WaitBeforeReposition ()
		{
				for (int i = 0; i < _countryGrid.transform.childCount; i++) {
						_countryGrid.transform.GetChild (i).GetChild (0).gameObject.SetActive (true);

				}
				yield return new WaitForSeconds (.2f);
				UIGrid grid = _countryGrid.GetComponent<UIGrid> ();
				grid.sorting = UIGrid.Sorting.Custom;
				// Removing each handler first keeps a single Compare and a single Repositioned
				// handler when this runs again after a country change.
				grid.onCustomSort -= Compare;
				grid.onCustomSort += Compare;
				grid.onReposition -= Repositioned;
				grid.onReposition += Repositioned;
				grid.Reposition ();
				SortByChoice (_btnList.transform.Find ("Class/Opened/ScrollView/Grid/0").gameObject);
				MainRouter.ComplexLoader.EndLoading ();

				if (!changingCountry) {
						GetComponent<HamburgerMenu> ().Reveal ();
						_countryGrid.transform.parent.GetComponent<UIPanel> ().alpha = 1;
				}
		}

		/// <summary>
		/// Each grid reposition starts the delayed reveal below.
		/// </summary>
		void Repositioned ()
		{
				StartCoroutine (WaitBeforeApearance ());
		}

		/// <summary>
		/// After one second this plays the bubble's tweens, makes the panel visible, removes the
		/// loading indicator if one is set and opens the hamburger menu on the next frame.
		/// </summary>
		IEnumerator WaitBeforeApearance ()
		{
				yield return new WaitForSeconds (1);

				foreach (UITweener item in _bubble.GetComponents<UITweener> ()) {
						item.PlayForward ();
				}
				_countryGrid.transform.parent.GetComponent<UIPanel> ().alpha = 1;
				if (indicator != null) {
			AMTools.DestroyIndicator(indicator.gameObject);
				}
				StartCoroutine (OpenHamburgerMenu ());
		}

		/// <summary>
		/// Turns a category option's position into a filter. Adding 2 and halving gives the bound;
		/// an odd sum keeps categories up to the bound, an even sum keeps categories from it.
		/// Position 0 gives a sum of 2 and bound 1, keeping categories of at least 1; position 1
		/// gives 3 and bound 1, keeping at most 1; position 2 gives 4 and bound 2, keeping at least
		/// 2; position 3 gives 5 and bound 2, keeping at most 2.
		/// </summary>
		void AffByCategory (int tmp, string txt)
		{
				tmp += 2;
				int tmpp = tmp / 2;
				if (tmp % 2 == 1) {
						foreach (Transform child in _countryGrid.transform) {
								if (child.GetComponent<HubAchatElement> ().category <= tmpp) {
										child.GetComponent<HubAchatElement> ().isInCat = true;
								} else {
										child.GetComponent<HubAchatElement> ().isInCat = false;
								}
						}
				} else {
						foreach (Transform child in _countryGrid.transform) {
								if (child.GetComponent<HubAchatElement> ().category >= tmpp) {
										child.GetComponent<HubAchatElement> ().isInCat = true;
								} else {
										child.GetComponent<HubAchatElement> ().isInCat = false;
								}
						}
				}
				_btnList.transform.Find ("Categorie/Closed/SELECTION").GetComponent<UILabel> ().text = txt;
				_btnList.transform.Find ("Categorie/Opened").gameObject.SetActive (false);
				CheckAffichage ();
		}

		/// <summary>
		/// An entry stays active only when it passes both the search filter and the category
		/// filter; when none pass, the Empty object is shown.
		/// </summary>
		void CheckAffichage ()
		{
				int count = 0;
				foreach (Transform child in _countryGrid.transform) {
						if (child.GetComponent<HubAchatElement> ().isInSearch && child.GetComponent<HubAchatElement> ().isInCat) {
								child.gameObject.SetActive (true);
								count++;
						} else {
								child.gameObject.SetActive (false);
						}
				}
				_countryGrid.GetComponent <UIGrid> ().Reposition ();
				if (count == 0) {
						gameObject.transform.Find ("Empty").gameObject.SetActive (true);
				} else {
						gameObject.transform.Find ("Empty").gameObject.SetActive (false);
				}
				StartCoroutine (RefreshScrollBar ());
		}

		/// <summary>
		/// Waits a frame so the grid's new layout is in place before the scroll view recomputes its
		/// bounds and clamps its position.
		/// </summary>
		IEnumerator RefreshScrollBar ()
		{
				yield return null;
				_countryGrid.transform.parent.GetComponent<UIScrollView> ().InvalidateBounds ();
				_countryGrid.transform.parent.GetComponent<UIScrollView> ().RestrictWithinBounds (true);
				_countryGrid.transform.parent.GetComponent<UIScrollView> ().UpdatePosition ();
		}
		
		/// <summary>
		/// The option's name must parse as an integer sort code for Compare, otherwise the choice
		/// is ignored. The closed label shows at most 12 characters of the option text.
		/// </summary>
		void SortByChoice (GameObject obj)
		{
				Debug.Log (obj.name);
				int val;
				if (!int.TryParse (obj.name, out val)) {
						Debug.LogError ("Error when trying to parse the value of gameobject during sorting in HubAchatCountry");
						return;
				}
				_sortingVal = val;
				string txt = obj.GetComponent<UILabel> ().text;
				_btnList.transform.Find ("Class/Closed/SELECTION").GetComponent<UILabel> ().text = txt.Substring (0, txt.Length > 12 ? 12 : txt.Length);
				_btnList.transform.Find ("Class/Opened").gameObject.SetActive (false);
				_countryGrid.GetComponent <UIGrid> ().Reposition ();
		}
		
		/// <summary>
		/// Reads _sortingVal on each call, so SortByChoice only has to change that value and
		/// reposition the grid.
		/// </summary>
		int Compare (Transform x, Transform y)
		{
				switch (_sortingVal) {
				case 0:
						return y.GetComponent<HubAchatElement> ().category.CompareTo (x.GetComponent<HubAchatElement> ().category);	
				case 1:
						return x.GetComponent<HubAchatElement> ().category.CompareTo (y.GetComponent<HubAchatElement> ().category);	
				case 2:
						return x.GetComponent<HubAchatElement> ().iata.CompareTo (y.GetComponent<HubAchatElement> ().iata);	
				case 3:
						return y.GetComponent<HubAchatElement> ().iata.CompareTo (x.GetComponent<HubAchatElement> ().iata);	
				default:
						return 1;
				}
		}

		/// <summary>
		/// Marks an entry as in the search when its child index appears among the indices
		/// AMTools.SearchAirportName returns for the typed text over _hubNames, then refreshes
		/// visibility.
		/// </summary>
		public void OnResearchChange ()
		{
				string tmp = _btnList.transform.Find ("Recherche/Closed").GetComponent<UIInput> ().value;
				List<int> temp = AMTools.SearchAirportName (tmp, _hubNames);
				for (int i = 0; i < _countryGrid.transform.childCount; i++) {
						GameObject _obj = _countryGrid.transform.GetChild (i).gameObject;
						if (temp.Contains (i)) {
								_obj.GetComponent <HubAchatElement> ().isInSearch = true;
						} else {
								_obj.GetComponent <HubAchatElement> ().isInSearch = false;
						}
				}
				CheckAffichage ();
		}

		/// <summary>
		/// Reports the failed hub request with its name and the current country code.
		/// </summary>
		void HandleOnBadConnection ()
		{
				ErrorHandler error = MainRouter.ErrorHandler;
				Hashtable ht = new Hashtable ();
				ht.Add ("Request", "HubToBuy");
				ht.Add ("countryCode2", _myManager._countryCode);
				error.OpenError (ht);
		}

		/// <summary>
		/// Fills the popup text from the localized template, with #NAME replaced, and binds YES to
		/// confirm this hub's IATA code. CloseBuyingPopup clears YES, so the next selection binds
		/// only its own code.
		/// </summary>
		public void Select (string iata, string name)
		{
				_buyPopup.SetActive (true);
				_buyPopup.transform.Find ("Buy").gameObject.SetActive (true);
				string str = I2.Loc.ScriptLocalization.Get ("Popup/PopupTuto9/BuyPanel/Buy/Action");
				str = str.Replace ("#NAME", name);
				namebuy = name;
				_buyPopup.transform.Find ("Buy/Action").GetComponent<UILabel> ().text = str;
				_buyPopup.GetComponent<TweenScale> ().PlayForward ();
				EventDelegate del = new EventDelegate (this, "ConfirmSelection");
				del.parameters [0].value = iata;
				EventDelegate.Add (_buyPopup.transform.Find ("Buy/YES").GetComponent<UIEventTrigger> ().onClick, del);
		}

		public void CloseBuyingPopup() {
			// Add all locals in dic
			Dictionary<string, object> locals = new Dictionary<string, object>();
			locals.Add("_buyPopup", _buyPopup);
			
			AMTools.CallBackFunction<NullReferenceException>("TutoElement9.CloseBuyingPopup", gameObject, locals,
			                                                 () => {
				_buyPopup.GetComponent<TweenScale>().PlayReverse();
				_buyPopup.transform.Find("Buy/YES").GetComponent<UIEventTrigger>().onClick.Clear();
				_buyPopup.transform.Find("Label").gameObject.SetActive(false);	
			});
		}

		/// <summary>
		/// Sends the purchase and swaps the choice buttons for the Label shown while waiting;
		/// CloseBuyingPopup hides that Label again.
		/// </summary>
		public void ConfirmSelection (string iata)
		{
				API.Hubs.OnHubToBuySendFinished -= OnHubBuyFinished;
				API.Hubs.OnHubToBuySendFinished += OnHubBuyFinished;
				API.Hubs.SendHubToBuy (iata);
				Debug.Log (iata);
				_buyPopup.transform.Find ("Buy").gameObject.SetActive (false);
				_buyPopup.transform.Find ("Label").gameObject.SetActive (true);
		}

		/// <summary>
		/// Removes all request handlers first. On status 0 it shows the Error object and closes the
		/// popup; otherwise it destroys the hub entries, closes the popup, plays the purchase sound
		/// and advances the tutorial.
		/// </summary>
		void OnHubBuyFinished (HubBuy hubBuy)
		{
				API.User.OnBadConnection	-= HandleOnBadConnection;
				API.Hubs.OnHubToBuyRequestFinished	-= OnHubFinished;
				API.Hubs.OnHubToBuySendFinished -= OnHubBuyFinished;
				if (hubBuy.status == 0) {
						// Add all locals in dic
			Dictionary<string, object> locals = new Dictionary<string, object>();
			locals.Add("buyPopup", _buyPopup);

			AMTools.CallBackFunction<NullReferenceException>("TutoElements9.OnHubBuyFinished():_buyPopup.transform.Find (\"Error\")", gameObject, locals,
			                                                 () => {
								_buyPopup.transform.Find ("Error").gameObject.SetActive (true);
			});

						CloseBuyingPopup ();
				} else {
			if (hubs != null) {
				while(hubs.Count > 0) {
					hubs[0].transform.GetChild(0).gameObject.SetActive(false);
					DestroyImmediate(hubs[0].gameObject);
					hubs.RemoveAt(0);
				}
				hubs.Clear();
			}
						CloseBuyingPopup ();
						AudioManager.Instance.PlayOneShot (HubBuySoundName);

						// Add all locals in dic
			Dictionary<string, object> locals = new Dictionary<string, object>();
			locals.Add("_myManager", _myManager);

			AMTools.CallBackFunction<NullReferenceException>("TutoElements9.OnHubBuyFinished:_myManager.GoToNextSlide ();", gameObject, locals,
			                                                 () => {
								_myManager.GoToNextSlide (true);
			});
				}

		}

		/// <summary>
		/// Removes the localization subscription made in Start and any pending purchase handler.
		/// </summary>
		void OnDestroy ()
		{
				I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
				API.Hubs.OnHubToBuySendFinished -= OnHubBuyFinished;
		}
		/// <summary>
		/// Rebuilds the popup text in the new language using the last selected hub name.
		/// </summary>
		private void LocalizeEvent ()
		{
				string str = I2.Loc.ScriptLocalization.Get ("Popup/PopupTuto9/BuyPanel/Buy/Action");
				str = str.Replace ("#NAME", namebuy);
				_buyPopup.transform.Find ("Buy/Action").GetComponent<UILabel> ().text = str;
		}
		/// <summary>
		/// Closing this step hands control back to the manager's previous step, passing 6.
		/// </summary>
		public override void Close ()
		{
				base.Close ();
				_myManager.OpenPreviousStep (6);
		}
		#endregion
}
