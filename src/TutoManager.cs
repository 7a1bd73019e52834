using System.Collections;
using System.Linq;
using APIJSON.BFA_AIRCRAFT;
using APIJSON.PLANNING;
using UnityEngine;

// The tutorial's driver: it opens the steps of its TutoList one after the other (each step is an ATutoElement popup),
// keeps what the steps chose (country, hub, line, aircraft ...) for the steps after them, sets the home page's tutorial
// layout and ends the tutorial.
public class TutoManager : MonoBehaviour
{
	public static TutoManager Instance;

	// The older code's name of the instance.
	public static TutoManager _instance => Instance;

	// The planning step's aircraft has its planning set (the older tutorial then skips the planning explanation).
	public bool _isPlanningSet;

	// The home page is reached from the tutorial's end (the agenda button and the first popups look at it).
	public static bool IsFromTutoEnd;

	// AM coins that the server gave for the first aircraft (welcome step 9).
	public static int _amCoins;

	// The step's popup shown and a loader over it: a logout during the tutorial destroys them (API_AM_Init).
	public static GameObject CurrentTutoPanel;
	public static GameObject CurrentLoadingPanel;

	// The steps in order, when the scene gives no TutoList asset: the popups of the dynamic tutorial as their
	// analytics events number them (hub, line, aircraft delivery, planning, stars, then the company's name).
	private static readonly string[] DefaultSteps =
	{
		"Tuto Introduction", "Tuto Money Congrats",
		"Tuto Transition Hub", "Tuto Continents Hub", "Tuto Countries Hub", "Tuto Hub Selection",
		"Tuto Transition Line", "Tuto Continents Line", "Tuto Countries Line", "Tuto Line Selection",
		"Tuto Transition Aircraft", "Tuto Delivery",
		"Tuto Transition Planning", "Tuto Planning Hub Selection", "Tuto Planning Aircraft Selection",
		"Tuto Planning Line Selection", "Tuto Line Explanation", "Tuto Planning",
		"Tuto First Star Reward", "Tuto Tycoon Explanation", "Tuto Tycoon Explanation Delivery", "Tuto Company Name"
	};

	[SerializeField] private TutoList _tutoList;
	[SerializeField] private TutoHomepageLayout _homepageLayout;

	// The step shown: its place in the list, from 1 (0 before the tutorial starts).
	public int _currentStep;

	// What the steps chose, for the steps after them
	public string _companyName;
	public string _selectedSlug;
	public string _countryCode;
	public string _countryName;
	public string _countryFlag;
	public int _countryId;
	public int _hubId = -1;
	public string _hubName;
	public APIJSON.AIRCRAFTS.BoughtAircraft _boughtAircraft;
	public System.DateTime _dt;
	public int _aircraftId = -1;
	public SimpleAircraftProfile _aircraftProfile;
	public LineInfoAgenda _lineInfo;
	public LineAircraftPlanning[] planningNode;
	public string tempSecretary;

	// The older steps' CEO name, starting money (as shown) and the aircraft chosen to configure.
	public string _ceoName;
	public string _moneyAmount;
	public APIJSON.AIRCRAFTS.Aircraft _aircraftSave;

	// The older steps' countries of the chosen continent, by code, for the steps after them.
	public System.Collections.Generic.Dictionary<string, string> _countriesName = new System.Collections.Generic.Dictionary<string, string>();

	public TutoList TutoList
	{
		get
		{
			if (_tutoList == null || _tutoList.List == null || _tutoList.List.Count == 0)
			{
				_tutoList = ScriptableObject.CreateInstance<TutoList>();
				JsonUtility.FromJsonOverwrite("{\"_tutoList\":[" + string.Join(",", DefaultSteps.Select(s => "{\"PopupName\":\"" + s + "\"}")) + "]}", _tutoList);
			}
			return _tutoList;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	// Starts the tutorial at its first step.
	public void StartTuto()
	{
		API_AM_Info.IsInTuto = true;
		_homepageLayout.SetTutoLayout(true);
		_currentStep = 0;
		GoToNextSlide(true, true);
	}

	// A step's popup was opened: by the manager, or by its name from elsewhere (the start opens the introduction).
	public void StepOpened(string popupName)
	{
		if (_currentStep > 0 && _currentStep <= TutoList.List.Count && TutoList.List[_currentStep - 1].PopupName == popupName)
		{
			return;
		}
		if (_currentStep == 0)
		{
			_homepageLayout.SetTutoLayout(true);
		}
		int step = TutoList.GetPopupStep(popupName);
		if (step > 0)
		{
			_currentStep = step;
		}
	}

	public void SetStep(int step)
	{
		_currentStep = step;
	}

	// Opens the step after the current one; the full-screen loader runs from now (withLoadingBegin) until the popup
	// stands in the middle (withLoadingEnd), else the step ends it itself after its request.
	public void GoToNextSlide(bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		if (_currentStep >= TutoList.List.Count)
		{
			EndTuto();
			return;
		}
		_currentStep++;
		if (withLoadingBegin)
		{
			FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		}
		AMPopupManager.instance.OpenPopup(TutoList.List[_currentStep - 1].PopupName, false, withLoadingEnd);
	}

	public static void SetPlanningState(bool planningSet)
	{
		Instance._isPlanningSet = planningSet;
	}

	// The current step's popup closes while the player does what it asked; OpenNextTuto goes on afterwards.
	public static void CloseCurrent()
	{
		SophiaHelp.Instance.Hide();
		AMPopupManager.CloseTutoPopup();
	}

	// The step's popup is set up: the loader shown while it opened ends.
	public void HideLoading()
	{
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
	}

	public static void OpenNextTuto()
	{
		Instance.GoToNextSlide();
	}

	// Back to the step before: the current step's popup closes and shows the one below it again.
	public void GoToPrevSlide()
	{
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
		AMPopupManager.CloseTutoPopup();
		SetStep(_currentStep - 1);
	}

	// The older steps' way back: opens again the step that many steps before the current one.
	public void OpenPreviousStep(int stepsBack = 1)
	{
		_currentStep = Mathf.Max(0, _currentStep - stepsBack - 1);
		GoToNextSlide(true, true);
	}

	// Goes on with the named step, leaving out the steps before it.
	public void SkipToPopup(string popupName, bool withLoadingEnd)
	{
		int step = TutoList.GetPopupStep(popupName);
		if (step < 1)
		{
			Debug.LogError("[TutoManager] no tutorial step opens " + popupName);
			return;
		}
		_currentStep = step - 1;
		GoToNextSlide(true, withLoadingEnd);
	}

	public void DisplayBackground(bool display, bool transparentBackground)
	{
		_homepageLayout.SetBackground(display, transparentBackground);
	}

	public void DisplayProfile()
	{
		_homepageLayout.SetProfile(true, AirlineInfo.Stars);
	}

	public void DisplayResources()
	{
		_homepageLayout.SetResources(true);
	}

	// The hub of the tutorial is the account's first hub (the caches loaded at the start).
	public void RefreshHubIdUsingBFAData()
	{
		if (LoadingHandler.Hubs != null && !LoadingHandler.Hubs.hubList.IsNullEmpty())
		{
			_hubId = LoadingHandler.Hubs.hubList[0].id;
		}
	}

	// Whether the skins cache holds the skin of the tutorial's aircraft.
	public bool AircraftSkinIsLoaded(int aircraftId)
	{
		return _aircraftProfile != null && _aircraftProfile.id == aircraftId && LoadingHandler.Skins != null
			&& LoadingHandler.Skins.aircraftSkinList != null && LoadingHandler.Skins.aircraftSkinList.Any(skin => skin.id == _aircraftProfile.skinId);
	}

	// The last step is done: the tutorial's popups close and the home page shows, with the airline as the server has it now.
	public void EndTuto()
	{
		API_AM_Info.IsInTuto = false;
		IsFromTutoEnd = true;
		_currentStep = 0;
		_homepageLayout.SetTutoLayout(false);
		SophiaHelp.Instance.Hide();
		AMPopupManager.CloseAllPopup(true, true);
		StartCoroutine(ShowHomePageWhenClosed());
	}

	// A logout during the tutorial: the tutorial stops and its layout leaves the home page.
	public static void HideLogout()
	{
		if (Instance != null)
		{
			Instance._currentStep = 0;
			Instance._homepageLayout.SetTutoLayout(false);
		}
	}

	private IEnumerator ShowHomePageWhenClosed()
	{
		while (AMPopupManager.instance.popupOpenList.Count > 0)
		{
			yield return null;
		}
		Footer.DisplayFooterStatic();
		HomePageLayoutManager.Display();
		AirlineInfo.RefreshAirlineInfo(true);
	}
}
