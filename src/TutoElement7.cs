/*
 * Tutorial step that lists countries for the selected slug and lets the player pick one. Init
 * sends the request and starts the loader. The response builds one clickable row per country, and
 * a click stores the code and name and advances. The grid panel stays hidden until the static
 * EndCountryLoading, reached through the instance stored in Start, lays it out once and closes the
 * loader after a delay.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using static AM; // AM is the API root class

public class TutoElement7 : ATutoElement
{

	public GameObject _countryGrid;
	public GameObject _countryPrefab;
	public GameObject _bubble;
	public UIEventTrigger closeTrigger;

	/// <summary>
	/// Static so they can be read without a reference to this step; set to the country count and 0
	/// when the rows are built.
	/// </summary>
	public static int countryNbToLoad;
	public static int currentCountryLoading;

	/// <summary>
	/// Set in Start; while it is null, EndCountryLoading does nothing.
	/// </summary>
	public static TutoElement7 _instance;

	/// <summary>
	/// Ensures the grid layout in Waiting runs only on the first EndCountryLoading call.
	/// </summary>
	bool _isAlreadyApear;

	public override int _serverStep
	{
		get
		{
			return 3;
		}
	}
	
	public override int _positionStep
	{
		get
		{
			return 7;
		}
	}

	void Start()
	{
		_instance = this;
	}

	public override void Init()
	{
		base.Init();
		AM.API.User.OnBadConnection += HandleOnBadConnection;
		AM.API.Country.OnCountryRequestFinished += OnCountryFinished;
		AM.API.Country.RequestCountry(_myManager._selectedSlug);
		MainRouter.ComplexLoader.StartLoading();
		EventDelegate.Add(closeTrigger.onClick, AMPopupManager.CloseTutoPopup);
	}
	
	public override void Action() 
	{
		Debug.Log("Tuto7");
		_myManager.GoToNextSlide(true);
	}

	void OnCountryFinished (APIJSON.COUNTRY.Continents continents)
	{
		// The panel stays hidden until Waiting has laid out the grid, so unpositioned rows are not
		// shown.
		_countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 0;

		APIJSON.COUNTRY.Country[] countries = continents.list[0].countries;
		
		if (continents.status == 0) 
		{
			Debug.Log("Error stauts 0 on tuto6 step3");
		}
		else
		{
			foreach(UITweener tw in _bubble.GetComponents<UITweener>())
			{
				tw.PlayForward();
			}
			countryNbToLoad = countries.Length;
			Debug.Log (countryNbToLoad);
			currentCountryLoading = 0;
			for(int i = 0; i<countries.Length; i++)
			{
				GameObject go = NGUITools.AddChild(_countryGrid, _countryPrefab);

				go.GetComponent<ligneCountryElement>().UpdateCountry(countries[i]);
				go.name = countries[i].name;

				// Each row gets its own delegate to Select, with the code and name of that country
				// as the two arguments.
				EventDelegate del = new EventDelegate(this, "Select");
				del.parameters[0].value = countries[i].code;
				del.parameters[1].value = countries[i].name;
				EventDelegate.Add(go.GetComponent<UIEventTrigger>().onClick, del);

				_myManager._countriesName.Add(countries[i].code, countries[i].name);
			}
		}

		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		AM.API.Country.OnCountryRequestFinished -= OnCountryFinished;
	}

	void HandleOnBadConnection ()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		Hashtable param = new Hashtable();
		param.Add("Request", "LigneAchatCountry");
		param.Add("slug", _myManager._selectedSlug);
		errorHandler.OpenError(param);
	}

	public void Select(string code, string name)
	{
		_myManager._countryCode = code;
		_myManager._countryName = name;
		_myManager.GoToNextSlide(true);
	}

	public static void EndCountryLoading()
	{
		if(_instance == null)
		{
			return;
		}
		// Only acts while the popup is in the middle position; any other position ignores the
		// call.
		if (_instance.PopupPosition == AMPopup.Position.Middle)
		{
			if(!_instance._isAlreadyApear)
			{
				_instance.StartCoroutine(_instance.Waiting());
			}

			_instance._isAlreadyApear = true;

			// Runs on every call, so each call ends the loader 1.5 s later.
			_instance.StartCoroutine(_instance.WaitBeforeClosingLoading());
		}
	}

	IEnumerator WaitBeforeClosingLoading()
	{
		yield return new WaitForSeconds(1.5f);
		MainRouter.ComplexLoader.EndLoading();
	}

	/// <summary>
	/// Waits 0.5 s, lays out the grid, resets the scroll view one frame later, then reveals the
	/// panel one frame after that, so each step sees the previous layout.
	/// </summary>
	IEnumerator Waiting()
	{
		yield return new WaitForSeconds(0.5f);
		_countryGrid.GetComponent<UIGrid>().Reposition();
		yield return null;
		_countryGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		yield return null;
		_countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 1;
	}

	public override void Close ()
	{
		base.Close();
		// Clears the country names added in OnCountryFinished before returning to the previous
		// step.
		_myManager._countriesName.Clear();
		_myManager.OpenPreviousStep();
	}
}
