/*
 * Drives the game's launch screen. One live instance wires four buttons to the login, game-mode,
 * language and help popups, and other code reaches it through the static Instance. Opening the
 * game-mode popup needs the user's server list. If none is cached, it shows a loader, subscribes
 * to the list callbacks, requests the list and re-enters once it arrives. Messages go to the login
 * popup's error area while that popup is open, and to the welcome label otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaunchScreen : MonoBehaviour
{
	private const string LaunchScreenHelpKey = "LaunchScreen/Help";

	/// <summary>
	/// Set by the first Awake; any later copy removes itself, so static callers such as
	/// OpenClosingConfirmation reach this one.
	/// </summary>
	public static LaunchScreen Instance;

	[SerializeField]
	private UILabel _welcomeText;

	[SerializeField]
	private GameObject _tycoonSubTitleIcon;

	[SerializeField]
	private GameObject _proSubTitleIcon;

	[SerializeField]
	private UIButton _loginButton;

	[SerializeField]
	private UIButton _newCompanyButton;

	[SerializeField]
	private LoginPopup _loginPopup;

	[SerializeField]
	private ChooseGameModePopupFactory _chooseGameModePopupFactory;

	[SerializeField]
	private HelpPanelFactory _helpPanelFactory;

	[SerializeField]
	private ConfirmationPopupFactory _exitConfirmationPopupFactory;

	[SerializeField]
	private UIButton _settingsButton;

	[SerializeField]
	private LanguagePopup _languagePopup;

	[SerializeField]
	private UIButton _helpButton;

	[SerializeField]
	private UIRect _headerRect;

	private ChooseGameModePopup ChooseGameModePopup
	{
		get
		{
			return _chooseGameModePopupFactory.PopupInstance();
		}
	}

	private HelpPanel HelpPanel
	{
		get
		{
			return _helpPanelFactory.PopupInstance();
		}
	}

	private ConfirmationPopup ExitConfirmationPopup
	{
		get
		{
			return _exitConfirmationPopupFactory.PopupInstance();
		}
	}

	/// <summary>
	/// True from OpenHelp until the help panel's close action runs.
	/// </summary>
	public bool HelpIsOpen { get; private set; }

	public UIRect GetHeaderRect()
	{
		return _headerRect;
	}

	private void Awake()
	{
		if ((bool)Instance)
		{
			// DestroyImmediate(this) removes only this component, not its GameObject.
			Object.DestroyImmediate(this);
		}
		else
		{
			Instance = this;
		}
	}

	private void Start()
	{
		EventDelegate.Add(_loginButton.onClick, OpenConnexionPopup);
		EventDelegate.Add(_newCompanyButton.onClick, OpenChooseGameModePopup);
		EventDelegate.Add(_settingsButton.onClick, OpenLanguageSettings);
		EventDelegate.Add(_helpButton.onClick, OpenHelp);
	}

	private void OpenConnexionPopup()
	{
		_loginPopup.Open("");
	}

	public void OpenChooseGameModePopup()
	{
		// A null list means none has been fetched yet. The success callback calls this method
		// again, so the popup opens only once a list exists.
		if (AM.API.User.CurrentServerList == null)
		{
			RequestServerList();
			return;
		}
		APIJSON.USER.Server[] serveurList = AM.API.User.CurrentServerList.serveurList;
		// Only recommended servers change the popup, and other server names are ignored. If both
		// listed names are recommended, the later one in the array wins, because each case clears
		// the other mode's flag.
		foreach (APIJSON.USER.Server server in serveurList)
		{
			if (!server.recommanded)
			{
				continue;
			}
			switch (server.name)
			{
			case "prod_tycoon_amazon":
				ChooseGameModePopup.RecommendTycoon(true);
				ChooseGameModePopup.RecommendPro(false);
				continue;
			case "prod_amazon":
				ChooseGameModePopup.RecommendPro(true);
				ChooseGameModePopup.RecommendTycoon(false);
				continue;
			}
		}
		ChooseGameModePopup.Open("");
	}

	private void RequestServerList()
	{
		StartLoader.StaticBeginLoading("");
		// Both handlers are removed in CleanRequestServerDelegates on success and on failure, so
		// each subscription lasts only until one callback runs.
		AM.API.User.OnServerListGot += OnServerListGot;
		AM.API.User.OnServerListFailed += OnServerListRequestFailed;
		AM.API.User.RequestServerList();
	}

	private void OnServerListGot()
	{
		CleanRequestServerDelegates();
		StartLoader.StaticKillLoading();
		OpenChooseGameModePopup();
	}

	private void OnServerListRequestFailed()
	{
		CleanRequestServerDelegates();
		StartLoader.StaticKillLoading();
		// On failure the popup stays closed, and a localized notice replaces the welcome text.
		SetWelcomeText(I2.Loc.LocalizationManager.GetTermTranslation("Start/NoServerFoundNotice"));
	}

	/// <summary>
	/// Skips the server list and enables and recommends only the requested mode; for example,
	/// tycoon = true disables and un-recommends Pro.
	/// </summary>
	public void OpenChooseGameModePopupWithPref(bool tycoon)
	{
		ChooseGameModePopup.EnablePro(!tycoon);
		ChooseGameModePopup.EnableTycoon(tycoon);
		ChooseGameModePopup.RecommendPro(!tycoon);
		ChooseGameModePopup.RecommendTycoon(tycoon);
		ChooseGameModePopup.Open("");
	}

	private void OpenLanguageSettings()
	{
		_languagePopup.Open("");
	}

	public static void OpenClosingConfirmation()
	{
		QuitGame.OpenQuitConfirmation(Instance.ExitConfirmationPopup);
	}

	private void OpenHelp()
	{
		// The close action clears HelpIsOpen when the panel closes.
		HelpPanel.AddCloseAction(OnHelpPanelClosed);
		HelpPanel.Show(new List<string> { LaunchScreenHelpKey }, null);
		// Applied after Show to the panel and all of its children.
		AMTools.SetLayerRecursively(HelpPanel.gameObject, 10);
		HelpIsOpen = true;
	}

	public void CloseHelp()
	{
		HelpPanel.Close();
	}

	private void OnHelpPanelClosed()
	{
		HelpIsOpen = false;
	}

	public void UpdateEmailAndPasswordInputs(string email, string password)
	{
		_loginPopup.UpdateLoginAndPassword(email, password);
	}

	public void SetMessage(string message)
	{
		// With no live launch screen, the message falls back to ending the full-screen loader and
		// showing an error popup.
		if (!Instance)
		{
			FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
			ErrorPopup.DisplayErrorWithContent(message);
		}
		else if (_loginPopup.IsOpen())
		{
			_loginPopup.SetError(message, false);
		}
		else
		{
			SetWelcomeText(message);
		}
	}

	public void SetIconMode(bool isTycoon)
	{
		// Exactly one of the two subtitle icons ends up active.
		if ((bool)Instance)
		{
			_tycoonSubTitleIcon.SetActive(isTycoon);
			_proSubTitleIcon.SetActive(!isTycoon);
		}
	}

	public void SetWelcomeText(string text)
	{
		_welcomeText.text = text;
	}

	public void CloseLoginPopupIfNeeded()
	{
		if (_loginPopup.IsOpen())
		{
			_loginPopup.Close();
		}
	}

	private void CleanRequestServerDelegates()
	{
		AM.API.User.OnServerListGot -= OnServerListGot;
		AM.API.User.OnServerListFailed -= OnServerListRequestFailed;
	}
}
