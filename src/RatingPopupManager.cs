/*
 * Decides when to show a two-step rating prompt and keeps the user's answers in PlayerPrefs.
 * OpenRatingPopup first calls RefreshRatingUserPrefs, which sets _canDisplayPopup from the stored
 * ask date and clears the asked flag once a higher version code runs. Only after that does it
 * stamp the date and open the first popup. A liked answer leads to the store popup and a disliked
 * one to the support-mail popup. Choosing the store or the mail marks the prompt as asked for this
 * version, while DontWantToRate, added as a close action, stores only the version. Every static
 * entry point goes through the _instance kept by Awake.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

public class RatingPopupManager : MonoBehaviour
{
	[SerializeField]
	private RatingStep1PopupFactory _ratingStep1Factory;

	[SerializeField]
	private RatingStep2PopupFactory _ratingStep2Factory;

	[SerializeField]
	private RatingDontLikeAppPopupFactory _dontLikeAppFactory;

	[SerializeField]
	private ApiVersionData _apiVersionData;

	/// <summary>
	/// Minimum gap between two prompts; the elapsed days must be strictly greater than this.
	/// </summary>
	private const int DaysNumberToAllowAnotherDisplay = 50;

	private const string KeyRatingAsked = "RatingAsked";

	private const string KeyLastRatingAskedDate = "LastRatedAskedDate";

	private const string KeyLikeApp = "LoveAPP";

	private const string KeyLastRatedVersion = "LastRatedVersion";

	private const string SupportMail = "feedback@support.example";

	private static RatingPopupManager _instance;

	private bool _canDisplayPopup;

	/// <summary>
	/// Parsed from the serialized string on every read, so the version code must hold an integer or
	/// int.Parse throws.
	/// </summary>
	private static int APIVersionCode => int.Parse(_instance._apiVersionData.VersionCode);

	private static string APIVersion => _instance._apiVersionData.Version;

	private static string MyEscapeURL(string url)
	{
		// EscapeURL writes spaces as '+' and a literal plus as %2B, so this replacement turns only
		// the spaces into %20 for the mailto link.
		return UnityWebRequest.EscapeURL(url).Replace("+", "%20");
	}

	private void Awake()
	{
		// The first instance wins; a later duplicate destroys its own GameObject, so the statics
		// keep pointing at the first one.
		if ((bool)_instance && _instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		_instance = this;
	}

	public static void OpenRatingPopup()
	{
		RefreshRatingUserPrefs();
		if (!PlayerPrefs.HasKey(KeyRatingAsked) && _instance._canDisplayPopup)
		{
			// The date is written before the popup opens, so the 50-day wait restarts even when
			// the user dismisses it.
			PlayerPrefs.SetString(KeyLastRatingAskedDate, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
			_instance.OpenLikeAppPopup();
		}
	}

	private void OpenLikeAppPopup()
	{
		ConfirmationPopup confirmationPopup = _ratingStep1Factory.PopupInstance();
		confirmationPopup.SetAction1(OnLikeAppClicked);
		confirmationPopup.SetAction1(confirmationPopup.CloseWithoutCloseCallbacks);
		confirmationPopup.SetAction2(OpenDontLikeAppPopup);
		confirmationPopup.SetAction2(confirmationPopup.CloseWithoutCloseCallbacks);
		confirmationPopup.AddCloseAction(DontWantToRate);
		confirmationPopup.Open();
	}

	private void OpenRateAppPopup()
	{
		ConfirmationPopup confirmationPopup = _ratingStep2Factory.PopupInstance();
		confirmationPopup.SetAction1(OpenStoreUrl);
		confirmationPopup.SetAction1(confirmationPopup.CloseWithoutCloseCallbacks);
		confirmationPopup.SetAction2(confirmationPopup.Close);
		confirmationPopup.AddCloseAction(DontWantToRate);
		confirmationPopup.Open();
	}

	private static void SetRatingAskedPlayerPrefs()
	{
		PlayerPrefs.SetInt(KeyRatingAsked, 1);
		// Storing the current version code with the flag stops RefreshRatingUserPrefs from
		// clearing the flag until a higher code runs.
		PlayerPrefs.SetInt(KeyLastRatedVersion, APIVersionCode);
	}

	private void DontWantToRate()
	{
		// The asked flag stays unset here, so the prompt can return once 50 days pass, whatever
		// the version.
		PlayerPrefs.SetInt(KeyLastRatedVersion, APIVersionCode);
	}

	private void OpenDontLikeAppPopup()
	{
		ConfirmationPopup confirmationPopup = _dontLikeAppFactory.PopupInstance();
		confirmationPopup.SetAction1(SendMailToSupport);
		confirmationPopup.SetAction1(confirmationPopup.CloseWithoutCloseCallbacks);
		confirmationPopup.SetAction2(confirmationPopup.Close);
		confirmationPopup.AddCloseAction(DontWantToRate);
		confirmationPopup.Open();
	}

	private void OnLikeAppClicked()
	{
		PlayerPrefs.SetInt(KeyLikeApp, 1);
		OpenRateAppPopup();
	}

	private void OpenIOSRatingSystem()
	{
	}

	private static void OpenStoreUrl()
	{
		SetRatingAskedPlayerPrefs();
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.Zendara.AirlinesManager2");
	}

	private static void SendMailToSupport()
	{
		SetRatingAskedPlayerPrefs();
		string url = MyEscapeURL("Avis Airlines-Manager");
		// Subject and body are escaped separately. The user name comes from the first Parametres
		// row whose key is picked by IsSpeed.
		string url2 = MyEscapeURL("App Version : " + APIVersion + (API_AM_Info.IsSpeed ? " Tycoon" : " Pro") + "\nAppareil : " + SystemInfo.deviceModel + "\nOS : " + SystemInfo.operatingSystem + "\nMon nom d'utilisateur est : " + DatabaseHandler.Database.SelectAllFromTable("Parametres", "key = '" + (API_AM_Info.IsSpeed ? "loginSpeed" : "login") + "'")[0].FindData("value") + " \n\nMon avis sur l'application :");
		Application.OpenURL("mailto:feedback@support.example?subject=" + url + "&body=" + url2);
	}

	private static void RefreshRatingUserPrefs()
	{
		// Starts as allowed, so a missing or unparsable date never blocks the prompt.
		_instance._canDisplayPopup = true;
		if (PlayerPrefs.HasKey(KeyLastRatingAskedDate))
		{
			try
			{
				DateTime t = DateTime.Parse(PlayerPrefs.GetString(KeyLastRatingAskedDate), CultureInfo.InvariantCulture);
				// Example: asked at day 0, at day 50 the gap is 50, which is not above 50, so the
				// prompt stays blocked; at day 51 it may show.
				_instance._canDisplayPopup = (DateTime.UtcNow - t).TotalDays > DaysNumberToAllowAnotherDisplay;
			}
			catch (Exception ex)
			{
				DateCustomException exception = new DateCustomException("The date key LastRatedAskedDate couldn't be parsed in RatingPopupManager, value is: " + PlayerPrefs.GetString(KeyLastRatingAskedDate) + ", deleting now!", ex);
				Firebase.Crashlytics.Crashlytics.LogException(exception);
				// Dropping the bad value means the next call treats the prompt as never dated
				// instead of failing again.
				PlayerPrefs.DeleteKey(KeyLastRatingAskedDate);
			}
		}
		// Example: the flag was set at version code 12. Once code 13 runs and the date check
		// passes, the flag is deleted and the prompt may show again.
		if (_instance._canDisplayPopup && (!PlayerPrefs.HasKey(KeyLastRatedVersion) || PlayerPrefs.GetInt(KeyLastRatedVersion) < APIVersionCode))
		{
			PlayerPrefs.DeleteKey(KeyRatingAsked);
		}
	}
}
