/*
 * Shows a paged help popup. A list of message terms is translated once into pages, and arrows step
 * through them. A more-help button opens an in-app browser with a language query, and a report
 * button offers bug submission with or without a screenshot. InitAndShow fetches the shared
 * instance from HomePopupManager on first use and calls Show, which checks the list, builds
 * HelpInfo, sets label, arrows and page icons, then activates the panel. Close undoes that state,
 * runs the registered close callbacks once and clears them. During a guided tour, Show also
 * requests an agenda route and, when it finishes, the ended objectives.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpPanel : MonoBehaviour, I_InstantiablePopup
{
	#region Static fields and methods
	public static HelpPanel Instance;

	[SerializeField] private ApiVersionData _apiVersionData;
	
	/// <summary>
	/// Follows the last Show(bool) call, so Show sets it true and Close sets it false.
	/// </summary>
	public static bool IsOpen;
	private const string DefaultMoreHelpUrl = "https://help.support-portal.example";

	/// <summary>
	/// Set by Show and cleared to null by Close; the arrow and page methods read it.
	/// </summary>
	HelpInfo _helpInfo;

	[SerializeField] private UILabel _helpLabel;
	[SerializeField] private UIButton _moreHelpButton;
	[SerializeField] private GameObject _leftArrow;
	[SerializeField] private GameObject _rightArrow;
	[SerializeField] private PageLocator _pageLocator;

	/// <summary>
	/// Show does nothing when given more messages than this, e.g. 4 messages with a limit of 3 are
	/// dropped whole, not truncated.
	/// </summary>
	[SerializeField] private int _maxHelpLabels;
	[SerializeField] private GameObject _helpPanelContent;
	[SerializeField] private TwoChoicesMicroPopup _reportBugMicroPopup;
	
	private static void InitIfNeeded()
	{
		// Unity's overloaded null check also treats a destroyed panel as null, so a fresh one is
		// fetched then.
		if (Instance != null)
		{
			return;
		}

		Instance = HomePopupManager.HelpPanel();
	}
	
	public static void InitAndShow(List<string> messages, string url)
	{		
		InitIfNeeded();
		Instance.Show(messages, url);
	}
	#endregion

	public void Show(List<string> messages, string url)
	{
		
		if (messages == null)
		{
			return;
		}
		
		if (messages.Count > _maxHelpLabels)
		{
			return;
		}

		// Null or empty urls fall back to DefaultMoreHelpUrl before the click handler captures the
		// value.
		if (AMTools.IsNullEmpty(url))
		{
			url = DefaultMoreHelpUrl;
		}
		
		// Messages are translated here once, so the page text keeps the language that was active
		// when Show ran.
		_helpInfo = new HelpInfo(messages, url);
		DisplayCurrentMessage();
		
		// The lambda captures the resolved url; Close clears these onClick listeners.
		EventDelegate.Add(_moreHelpButton.onClick, () => OpenMoreHelpWebView(url));

		// Display starts at page 0, so there is no previous page; with a single message the right
		// arrow is hidden too.
		_leftArrow.SetActive(false);
		ShowRightArrowIfNeeded();
		DisplayOrNotPageIcons();
		
		if (GuidedTourManager.Instance && GuidedTourManager.Instance.InProgress)
		{
			// Subscribing before the request means a finish raised during the call is still
			// handled; the handler unsubscribes itself, so it runs once.
			AM.API.Agenda.OnRequestRouteFinished += OnRequestRouteFinished;
			
			AM.API.Agenda.RequestRoute("tuto_3.0_followTheGuide4_researchDetail");
		}
		
		Show(true);
	}

	private void OnRequestRouteFinished()
	{
		AM.API.Agenda.OnRequestRouteFinished -= OnRequestRouteFinished;
		
		AM.API.Agenda.RequestAgendaEndedObjectives();
	}

	void Show(bool show)
	{
		IsOpen = show;
		gameObject.SetActive(show);
		_helpPanelContent.SetActive(show);
	}

	/// <summary>
	/// Runs every callback added through AddCloseAction and then clears the list, so each callback
	/// fires on one close only.
	/// </summary>
	public void Close()
	{
		_helpInfo = null;
		_helpLabel.text = "";
		_moreHelpButton.onClick.Clear();
		_pageLocator.Reset();
		Show(false);
		EventDelegate.Execute(OnClose);
		OnClose.Clear();
	}

	public void ReportBug()
	{
		// Only the content is hidden while the two-choice popup is open; CloseReportMicroPopup
		// shows it again.
		_helpPanelContent.SetActive(false);
		_reportBugMicroPopup.SetAction1(() =>
		{
			BugReporting.SubmitBugWithScreenShot(this, new List<UIPanel> {GetComponent<UIPanel>()}, _apiVersionData.Version);
			CloseReportMicroPopup();
		});
		_reportBugMicroPopup.SetAction2(() =>
		{
			BugReporting.SubmitBugWithoutScreenShot(_apiVersionData.Version);
			CloseReportMicroPopup();
		});
		_reportBugMicroPopup.Open("");
	}

	public void CloseReportMicroPopup()
	{
		_helpPanelContent.SetActive(true);
		_reportBugMicroPopup.CloseWithoutAnimation();
	}

	public void OpenMoreHelpWebView(string url)
	{
		// Appends a language query at click time, e.g. url X with French gives X?lang=fr, and any
		// language other than French or Spanish gives X?lang=en.
		switch (I2.Loc.LocalizationManager.CurrentLanguage)
		{
			case "French":
				InAppBrowser.OpenURL(url + "?lang=fr");
				break;
			case "Spanish":
				InAppBrowser.OpenURL(url + "?lang=es");
				break;
			default:
				InAppBrowser.OpenURL(url + "?lang=en");
				break;
		}
	}
	
	public void RightArrowClicked()
	{
		// There is no bound check here; the page stays in range because the right arrow is hidden
		// on the last page, e.g. with 3 messages, moving to page 2 hides it.
		_helpInfo.CurrentPage++;

		if (DisplayedMessageIsTheLastOne())
		{
			_rightArrow.SetActive(false);
		}
			
		_leftArrow.SetActive(true);

		DisplayCurrentMessage();
		
		_pageLocator.MoveToNextPage();
	}

	public void LeftArrowClicked()
	{
		_helpInfo.CurrentPage--;

		if (_helpInfo.CurrentPage == 0)
		{
			_leftArrow.SetActive(false);
		}

		ShowRightArrowIfNeeded();

		DisplayCurrentMessage();
		
		_pageLocator.MoveToPreviousPage();
	}

	void DisplayCurrentMessage()
	{
		_helpLabel.text = _helpInfo.CurrentHelpMessage;
	}

	bool DisplayedMessageIsTheLastOne()
	{
		// True when CurrentPage is Count-1, which is page 0 for a single message.
		return _helpInfo.CurrentPage == _helpInfo.HelpMessages.Count - 1;
	}
	
	void ShowRightArrowIfNeeded()
	{
		_rightArrow.SetActive(!DisplayedMessageIsTheLastOne());
	}

	void DisplayOrNotPageIcons()
	{
		_pageLocator.DisplayPageIcons(_helpInfo.HelpMessages.Count);
	}

	List<EventDelegate> OnClose = new List<EventDelegate>();

	public void AddCloseAction(EventDelegate.Callback callback)
	{
		EventDelegate.Add(OnClose, callback);
	}

	[System.Serializable]
	public class HelpInfo
	{
		private List<string> _helpMessages;
		
		private string _moreHelpUrl;

		private int _currentPage;

		/// <summary>
		/// Translates a help message.
		/// Returns the same string if no translation is found
		/// </summary>
		/// <param name="value">Untranslated help message term</param>
		private static string TranslateStringIfPossible(string value)
		{
			// Null or empty terms become empty pages without a translation lookup.
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}

			return I2.Loc.LocalizationManager.TryGetTranslation(value, out var translation) ? 
				translation : value;
		}
		
		public HelpInfo(List<string> messages, string url)
		{
			// Copies into a new list, so later changes to the caller's list do not alter the
			// pages.
			_helpMessages = new List<string>();
			foreach (var message in messages)
			{
				_helpMessages.Add(TranslateStringIfPossible(message));
			}

			_moreHelpUrl = url;
			_currentPage = 0;
		}

		public List<string> HelpMessages => _helpMessages;
		/// <summary>
		/// Indexes the list directly, so CurrentPage must stay within 0..Count-1.
		/// </summary>
		public string CurrentHelpMessage => _helpMessages[_currentPage];
		public string MoreHelpUrl => _moreHelpUrl;

		public int CurrentPage { 
			get => _currentPage;
			set => _currentPage = value;
		}
	}
}
