/*
 * Creates a single persistent object that holds one component per game API area and also manages
 * the UI language choice. Awake claims the static AM.API_INSTANCE slot for the first instance,
 * adds every API component to this GameObject and keeps it across scene loads. Any later copy
 * destroys itself. Start binds each country button to SetLanguage and picks the starting language.
 * UpdateLanguageSprite then marks the button whose name equals the current language, so button
 * names double as language names.
 */
using UnityEngine;

public class API_AM_Instance : MonoBehaviour {

	[HideInInspector]
	public API_AM_USER User;
	[HideInInspector]
	public API_AM_FINANCE Finance;
	[HideInInspector]
	public API_AM_BUSINESS Business;
	[HideInInspector]
	public API_AM_ALERTS Alerts;
    [HideInInspector]
    public API_AM_AIRLINE Airline;
	[HideInInspector]
	public API_AM_HUBS Hubs;
	[HideInInspector]
	public API_AM_AIRCRAFTS Aircrafts;
	[HideInInspector]
	public API_AM_LINES Lines;
	[HideInInspector]
	public API_AM_PLANNING Planning;
	[HideInInspector]
	public API_AM_FLIGHTS Flights;
	[HideInInspector]
	public API_AM_MINIGAME Minigame;
    [HideInInspector]
    public API_AM_COCKPITASOUS CockpitASous;
	[HideInInspector]
	public API_AM_GAZETTE Gazette;
	[HideInInspector]
	public API_AM_AGENDA Agenda;
	[HideInInspector]
	public API_AM_MESSAGES Messages;
	[HideInInspector]
	public API_AM_RESEARCH Research;
	[HideInInspector]
	public API_AM_NETWORK Network;
	[HideInInspector]
	public API_AM_AUDIT Audit;
	[HideInInspector]
	public API_AM_ALLIANCE Alliance;
	[HideInInspector]
	public API_AM_WAITINGLIST WaitingList;
	[HideInInspector]
	public API_AM_COUNTRY Country;
	[HideInInspector]
	public API_AM_SHOP Shop;
    [HideInInspector]
    public API_AM_WELCOME Welcome;
    [HideInInspector]
    public API_AM_EVENT Event;
    [HideInInspector]
    public API_AM_ACCOUNT Account;
    [HideInInspector]
    public API_AM_SERVICES Services;
    [HideInInspector]
    public API_AM_STAFF Staff;
    [HideInInspector]
    public API_AM_GIFTS Gifts;
    [HideInInspector]
    public API_AM_RANKING Ranking;
    [HideInInspector]
    public API_AM_INVESTMENT Investment;
    [HideInInspector]
    public API_AM_SKINSSHOP SkinsShop;
    [HideInInspector]
    public API_AM_IATA IATA;
    [HideInInspector]
    public API_AM_WHEELTCGAME WheelTCGame;
    [HideInInspector]
    public API_AM_LOADING Loading;
    [HideInInspector]
    public API_AM_MAINTENANCE Maintenance;
    [HideInInspector]
    public API_AM_RANKINGTYCOONSEASON RankingTycoonSeason;

    /// <summary>
    /// Each entry needs a UIEventTrigger and at least one child. Its name must match a language
    /// name known to the localization manager, because that name is both assigned as the language
    /// and compared against it.
    /// </summary>
    public GameObject[] countries;

    void Awake () 
	{
		// The first instance wins. A second copy, for example from reloading a scene that contains
		// this object, destroys its whole GameObject and never fills its fields.
		if (AM.API_INSTANCE == null) 
		{
			AM.API_INSTANCE = this;

			// The components sit on the same GameObject, so the DontDestroyOnLoad call below keeps
			// them alive with it.
			User = gameObject.AddComponent<API_AM_USER>();
			Finance = gameObject.AddComponent<API_AM_FINANCE>();
			Business = gameObject.AddComponent<API_AM_BUSINESS>();
			Alerts = gameObject.AddComponent<API_AM_ALERTS>();
			Airline = gameObject.AddComponent<API_AM_AIRLINE>();
			Hubs = gameObject.AddComponent<API_AM_HUBS>();
			Aircrafts = gameObject.AddComponent<API_AM_AIRCRAFTS>();
			Lines = gameObject.AddComponent<API_AM_LINES>();
			Planning = gameObject.AddComponent<API_AM_PLANNING>();
			Flights = gameObject.AddComponent<API_AM_FLIGHTS>();
			Minigame = gameObject.AddComponent<API_AM_MINIGAME>();
			Messages = gameObject.AddComponent<API_AM_MESSAGES>();
			Research = gameObject.AddComponent<API_AM_RESEARCH>();
			Network = gameObject.AddComponent<API_AM_NETWORK>();
			Audit = gameObject.AddComponent<API_AM_AUDIT>();
			Alliance = gameObject.AddComponent<API_AM_ALLIANCE>();
			WaitingList = gameObject.AddComponent<API_AM_WAITINGLIST>();
			Country = gameObject.AddComponent<API_AM_COUNTRY>();
			Shop = gameObject.AddComponent<API_AM_SHOP>();
            Welcome = gameObject.AddComponent<API_AM_WELCOME>();
            Event = gameObject.AddComponent<API_AM_EVENT>();
            Account = gameObject.AddComponent<API_AM_ACCOUNT>();
            Services = gameObject.AddComponent<API_AM_SERVICES>();
            CockpitASous = gameObject.AddComponent<API_AM_COCKPITASOUS>();
			Gazette = gameObject.AddComponent<API_AM_GAZETTE>();
			Agenda = gameObject.AddComponent<API_AM_AGENDA>();
			Staff = gameObject.AddComponent<API_AM_STAFF>();
			Gifts = gameObject.AddComponent<API_AM_GIFTS>();
			Ranking = gameObject.AddComponent<API_AM_RANKING>();
			Investment = gameObject.AddComponent<API_AM_INVESTMENT>();
			SkinsShop = gameObject.AddComponent<API_AM_SKINSSHOP>();
			IATA = gameObject.AddComponent<API_AM_IATA>();
			WheelTCGame = gameObject.AddComponent<API_AM_WHEELTCGAME>();
			Loading = gameObject.AddComponent<API_AM_LOADING>();
			Maintenance = gameObject.AddComponent<API_AM_MAINTENANCE>();
			RankingTycoonSeason = gameObject.AddComponent<API_AM_RANKINGTYCOONSEASON>();

            DontDestroyOnLoad (this.gameObject);
		} else {
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Both version getters just pass through constants held by API_AM_Info.
	/// </summary>
	public string GetVersion() { return API_AM_Info.APP_VERSION; }

	public string GetVersionCode() { return API_AM_Info.VERSION_CODE; }

	void Start()
	{
		for (int i = 0; i < countries.Length; i++)
		{
			GameObject lang = countries[i];

			// NGUI binds the method by its name string, so renaming SetLanguage breaks every
			// button without a compile error. parameters[0] is its GameObject argument.
			EventDelegate ed = new EventDelegate(this, "SetLanguage");
			ed.parameters[0].value = lang;

			EventDelegate.Add(countries[i].GetComponent<UIEventTrigger>().onClick, ed);
		}

		// A saved choice takes priority. Without one, a French system language gives "French" and
		// any other gives "English". This fallback is not written to PlayerPrefs, so it is
		// recomputed on each launch until the player picks a language.
		if (PlayerPrefs.HasKey("Language") == false)
		{
			if(Application.systemLanguage == SystemLanguage.French)
				I2.Loc.LocalizationManager.CurrentLanguage = "French";
			else
				I2.Loc.LocalizationManager.CurrentLanguage = "English";
		}
		else
			I2.Loc.LocalizationManager.CurrentLanguage = PlayerPrefs.GetString("Language");

		UpdateLanguageSprite();
	}

	public void SetLanguage(GameObject Language)
	{
		// A button named "French" sets the language to "French" and stores it under the "Language"
		// key, which Start reads back on the next launch.
		I2.Loc.LocalizationManager.CurrentLanguage = Language.name;
		PlayerPrefs.SetString("Language", Language.name);

		UpdateLanguageSprite();
	}

	private void UpdateLanguageSprite()
	{
		for (int i = 0; i < countries.Length; i++)
		{
			// If the current language is "English", only the "English" button's first child is
			// shown and every other button's is hidden. GetChild(0) throws if a button has no
			// child.
			if (countries[i].name == I2.Loc.LocalizationManager.CurrentLanguage)
				countries[i].transform.GetChild(0).gameObject.SetActive(true);
			else
				countries[i].transform.GetChild(0).gameObject.SetActive(false);
		}
	}

	void Update ()
	{
			
	}
}
