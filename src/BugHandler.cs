// The legacy options side menu (account entries, sound and music switches, bug report), written from its callers.
using UnityEngine;

public class BugHandler : MonoBehaviour
{
	public static BugHandler instance;

	// The menu's buttons answer only once the login screen is ready.
	public static bool buttonsEnabled;

	private static string _currentPosition = "";

	public bool opened;

	// The menu's entries that depend on being logged in.
	public GameObject profil;
	public GameObject gestionDuCompte;
	public GameObject deconnexion;
	public GameObject resetCompany;
	public GameObject planeDisabler;
	public GameObject videoWeb;

	// The menu panel itself, the reset-company confirmation and the "synchronise account" entry.
	public GameObject menuPanel;
	public GameObject resetCompanyPanel;
	public GameObject syncAccount;

	private bool _soundOn = true;
	private bool _musicOn = true;

	private void Awake()
	{
		instance = this;
	}

	// The screen the player is on, sent with a bug report.
	public static void SetCurrentPosition(string position)
	{
		_currentPosition = position ?? "";
	}

	// Opens the menu when closed, closes it when open.
	public void OpenbugSubmitter()
	{
		opened = !opened;
		menuPanel.SetActive(opened);
	}

	// Reports a bug (with the current screen) to the error reports.
	public void SubmitBug()
	{
		AM.RequestFailed("Bug", "Submitted from: " + _currentPosition);
	}

	// The "synchronise account" entry is offered while logged out.
	public void ChangeSyncAccountState(bool active)
	{
		syncAccount.SetActive(active);
	}

	public void CloseResetCompanyPanel()
	{
		resetCompanyPanel.SetActive(false);
	}

	// Switches the sound effects on or off; the choice is kept in "CutFX" ("true" when cut).
	public void ChangeSoundState()
	{
		_soundOn = !_soundOn;
		PlayerPrefs.SetString("CutFX", _soundOn ? "false" : "true");
	}

	// Switches the music on or off; the choice is kept in "CutMusic" ("true" when cut).
	public void ChangeMusicState()
	{
		_musicOn = !_musicOn;
		PlayerPrefs.SetString("CutMusic", _musicOn ? "false" : "true");
	}
}
