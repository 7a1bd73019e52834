/*
 * Handles the account side of a Unity client talking to the game's web API: password login, token
 * refresh, guest registration, password regeneration, push-device registration and fetching the
 * server list. Each public entry point builds a form or URL and hands a UnityWebRequest to
 * API_Request along with a handler method. That handler parses the JSON reply and raises one of
 * this class's events so UI code can react. Successful login and refresh both go through
 * InsertAccessTokens, which writes tokens, expiry, airline id and premium status into the local
 * SQLite params table and mirrors them in static API_AM_Info fields. Refresh is kept to one at a
 * time through a static coroutine reference. Several routines first yield on an internet check and
 * do nothing when the network is unreachable.
 */
using DG.Tweening;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class API_AM_USER : MonoBehaviour
{
	/// <summary>
	/// The code passed is 0 for generic, unknown or timeout failures, and the server's own
	/// errorCode for the two cases HandleAuthenticateAPIDelegate singles out (10 and 12).
	/// </summary>
	public delegate void OnLoginFailedHandler(int code, string message = null);

	public delegate void OnLoginSuccessHandler();

	public delegate void OnBadConnectionHandler();

	public delegate void OnPasswordRegenHandler(APIJSON.GLOBAL.BaseMessage message);

	public delegate void OnPasswordRegenFailedWithInfosHandler(APIJSON.GLOBAL.BaseMessage node);

	public delegate void OnPasswordRegenFailedHandler(API_Response response);

	public delegate void OnSubscribeHandler(APIJSON.GLOBAL.BaseMessage json, string email, string password);

	public delegate void OnSubscribeFailedHandler();

	public delegate void OnServerListGotHandler();

	public delegate void OnServerListFailedHandler();

	private IEnumerator AuthenticateCoroutine;

	/// <summary>
	/// Static, so refreshes are single-flight across every instance of this component. Refresh
	/// treats null as "no refresh running". RefreshTokenAPI clears it when it finishes.
	/// </summary>
	private static IEnumerator RefreshTokenCoroutine;

	/// <summary>
	/// Shared cryptographic generator, used only by SecureRange to pick characters of the generated
	/// guest password.
	/// </summary>
	private static readonly RNGCryptoServiceProvider SecureRandom = new RNGCryptoServiceProvider();

	public event OnLoginFailedHandler OnLoginFailed;

	public event OnLoginSuccessHandler OnLoginSuccess;

	public event OnBadConnectionHandler OnBadConnection;

	public event OnPasswordRegenHandler OnPasswordRegen;

	public event OnPasswordRegenFailedWithInfosHandler OnPasswordRegenFailedWithInfos;

	public event OnPasswordRegenFailedHandler OnPasswordRegenFailed;

	public event OnSubscribeHandler OnSubscribeSuccess;

	public event OnSubscribeFailedHandler OnSubscribeFailed;

	public event OnServerListGotHandler OnServerListGot;

	public event OnServerListFailedHandler OnServerListFailed;

	/// <summary>
	/// Filled by HandleServerListActionDelegate and reset to null when that request fails.
	/// RequestSubscribeRoutine indexes it by server name, so the server list must have been fetched
	/// before a guest registration is requested.
	/// </summary>
	public APIJSON.USER.ServerList CurrentServerList = null;

	public delegate void OnPushTokenUnregisteredHandler(APIJSON.GLOBAL.BaseMessage message);

	public event OnPushTokenUnregisteredHandler OnPushTokenUnregistered;

	public event Action OnAmPlusStatusUpdated;

	/// <summary>
	/// Lets other classes raise OnAmPlusStatusUpdated, since a C# event can only be invoked from
	/// inside the class that declares it.
	/// </summary>
	public void InvokeAmPlusStatusUpdated()
	{
		if (OnAmPlusStatusUpdated != null)
			OnAmPlusStatusUpdated();
	}

	/// <summary>
	/// Does nothing at all when OnLoginFailed has no subscriber, including skipping the
	/// AM.RequestFailed report. The optional hash is the login form that was sent, attached to the
	/// report.
	/// </summary>
	public void LoginFailed(int code, string message = null, Hashtable hash = null)
	{
		if (OnLoginFailed != null)
		{
			OnLoginFailed(code, message);
			// Listeners receive a null message unchanged, but the report records it as "unknown".
			if (message == null)
				AM.RequestFailed("LoginFailed", "unknown", hash);
			else
				AM.RequestFailed("LoginFailed", message, hash);
		}
	}

	public void LoginSuccess()
	{
		// Push registration is requested on every login, whether or not anyone listens. OneSignal
		// supplies the ids to RegisterNotifications once they are available.
		OneSignal.IdsAvailable((userID, pushToken) =>
			RegisterNotifications(userID, pushToken)
		);
		// The analytics "Login" design event is sent only when a listener exists, so it is tied to
		// the event being handled.
		if (OnLoginSuccess != null)
		{
			OnLoginSuccess();

			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Login");
		}
	}

	public void BadConnection()
	{
		// As with LoginSuccess, the analytics error event is recorded only when OnBadConnection
		// has a subscriber.
		if (OnBadConnection != null)
		{
			OnBadConnection();
			GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Error, "Error:Network:No Internet Connection");
		}
	}

	/// <summary>
	/// Starts a password login. The outcome arrives later through OnLoginSuccess or OnLoginFailed,
	/// raised from HandleAuthenticateAPIDelegate.
	/// </summary>
	public void Authenticate(string login, string password, string debug = "")
	{
		AuthenticateAPI(login, password, debug);
	}

	private void AuthenticateAPI(string login, string password, string debug)
	{
		// Only the version travels in the query string. The client credentials, grant type, user
		// credentials and device id go in the POST form built below.
		string url = API_AM_Info.OAUTH_URL + "?version=" + API_AM_Info.VERSION_CODE;
		Hashtable hash = new Hashtable();
		hash.Add("client_id", API_AM_Info.CLIENT_ID);
		hash.Add("client_secret", API_AM_Info.CLIENT_SECRET);
		hash.Add("grant_type", API_AM_Info.GRANT_TYPE);
		hash.Add("username", login);
		hash.Add("password", password);
		hash.Add("device_id", SystemInfo.deviceUniqueIdentifier);
		// The device id is cached here because the push register and unregister URLs later read
		// API_AM_Info._deviceId.
		API_AM_Info._deviceId = SystemInfo.deviceUniqueIdentifier;


		// The handler gets the login and password back so it can persist them after success. It
		// also gets the original form as "hashForm" to attach to failure reports.
		Hashtable passingParams = new Hashtable();
		passingParams.Add("login", login);
		passingParams.Add("password", password);
		passingParams.Add("debug", debug);
		passingParams.Add("hashForm", hash);
		// Only the constructor is called here. Completion is delivered to
		// HandleAuthenticateAPIDelegate together with passingParams.
		API_Request request = new API_Request(
			UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)),
			this,
			HandleAuthenticateAPIDelegate,
			passingParams
			);
	}

	//Handles connection result
	private void HandleAuthenticateAPIDelegate(API_Response response, Hashtable passedParams)
	{
		Debug.Log("RETURNING CONNECTION :" + response.responseCode);
		// Three outcomes are handled: an OK state, a 202 Accepted reply carrying an error body,
		// and a 408 timeout. Any other non-OK code raises no event.
		if (response.state == API_Response.ResponseState.OK)
		{
			try
			{
				// The parsed user goes through ChangeRootUrl before its tokens are stored. If
				// JsonUtility rejects the body with ArgumentException, the raw response is sent to
				// analytics as critical and a new ArgumentException is thrown, so nothing below
				// runs.
				InsertAccessTokens(JsonUtility.FromJson<APIJSON.USER.AuthenticatedUser>(response.responseMessage).ChangeRootUrl());
			}
			catch (ArgumentException)
			{
				GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Critical, "Argument Exception during login with login:" + passedParams["login"] + " and server response is :\n" + response.responseMessage);
				throw new ArgumentException();
			}
			API_AM_Info._AM_API_Init = true;
				
			// The speed variant keeps its credentials under separate keys. With IsSpeed set, the
			// rows are "loginSpeed" and "passwordSpeed"; otherwise they are "login" and
			// "password".
			string speed = API_AM_Info.IsSpeed ? "Speed" : "";
			SQLiteAPIData data = new SQLiteAPIData("key", "login" + speed);
			SQLiteAPIData data2 = new SQLiteAPIData("value", passedParams["login"].ToString());
			// Only the login key is checked. If it is absent, both the login and password rows are
			// inserted; if it is present, both are updated in place.
			if (DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'login" + speed + "'").Count == 0)
			{
				DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, new List<SQLiteAPIData> { data, data2 });
				SQLiteAPIData data3 = new SQLiteAPIData("key", "password" + speed);
				SQLiteAPIData data4 = new SQLiteAPIData("value", passedParams["password"].ToString());
				DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, new List<SQLiteAPIData> { data3, data4 });
			}
			else
			{
				DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, new List<SQLiteAPIData> { data2 }, "key = 'login" + speed + "'");
				SQLiteAPIData data4 = new SQLiteAPIData("value", passedParams["password"].ToString());
				DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, new List<SQLiteAPIData> { data4 }, "key = 'password" + speed + "'");
			}
			// Credentials are also written to the Play Games saved game before listeners hear
			// about the login through LoginSuccess.
			SaveCloud(passedParams["login"].ToString(), passedParams["password"].ToString());

			LoginSuccess();
		}
		else if (response.responseCode == (int)HttpStatusCode.Accepted)
		{
			Debug.LogError(System.Text.Encoding.UTF8.GetString(response.myDatas.ToArray()));
			APIJSON.GLOBAL.BaseMessage baseJson = JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(response.responseMessage);
			if (baseJson.errorCode == 12)
			{
				InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
				options.displayURLAsPageTitle = false;
				options.backButtonText = "Back";
				options.pageTitle = "Maintenance";
				options.barBackgroundColor = "#ff9e4e";
				options.textColor = "#000000";
				if (!String.IsNullOrEmpty(baseJson.fullErrorMessage))
				{
					InAppBrowser.OpenURL("https://" + baseJson.fullErrorMessage, options);
				}
				LoginFailed(12, I2.Loc.ScriptLocalization.Get("Start/Maintenance"), passedParams["hashForm"] as Hashtable);
			}
			else if(baseJson.errorCode == 10)
			{
				// For errorCode 10, the server's message is passed to listeners as-is.
				LoginFailed(10, baseJson.fullErrorMessage, passedParams["hashForm"] as Hashtable);
			}
			else if (String.IsNullOrEmpty(baseJson.fullErrorMessage) || (baseJson.fullErrorMessage == "0"))
			{
				LoginFailed(0, I2.Loc.ScriptLocalization.Get("Start/UnknownError"), passedParams["hashForm"] as Hashtable);
			}
			else
			{
				LoginFailed(0, baseJson.fullErrorMessage, passedParams["hashForm"] as Hashtable);
			}

		}
		else if (response.responseCode == (int)HttpStatusCode.RequestTimeout)
		{
			// A timeout reports the localized low-network text and attaches no form to the failure
			// report.
			LoginFailed(0, I2.Loc.ScriptLocalization.Get("Start/LowNetwork"));
		}
	}

	// force: a new refresh even while one is in flight (account switch)
	public void Refresh(Action callback, bool force)
	{
		// Stopping the running coroutine and clearing the static reference makes the overload
		// below start a fresh RefreshTokenAPI instead of seeing a refresh in progress.
		if (force && RefreshTokenCoroutine != null)
		{
			StopCoroutine(RefreshTokenCoroutine);
			RefreshTokenCoroutine = null;
		}
		Refresh(callback);
	}

	public void Refresh(Action callback = null)
	{
		// When a refresh is already running, the callback is invoked immediately instead of after
		// that refresh completes. It can therefore run before the new token is stored.
		if (RefreshTokenCoroutine == null)
		{
			RefreshTokenCoroutine = RefreshTokenAPI(callback);
			StartCoroutine(RefreshTokenCoroutine);
		}
		else if (callback != null)
		{
			callback();
		}
	}

	private IEnumerator RefreshTokenAPI(Action callback)
	{
		// Waits frame by frame until the database handler exists, since every token lookup below
		// reads it.
		while (DatabaseHandler.database == null)
		{
			yield return null;
		}

		API_Request request = null;
		// With no stored access token, no request is made, the coroutine ends, and the callback is
		// not invoked.
		if (IsPreviousTokenExisting())
		{
			Hashtable hash = new Hashtable();
			hash.Add("client_id", API_AM_Info.CLIENT_ID);
			hash.Add("client_secret", API_AM_Info.CLIENT_SECRET);
			hash.Add("grant_type", "refresh_token");
			hash.Add("refresh_token", DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = 'refresh_token'")[0].FindData("value").ToString());
			
			// Unlike login, refresh sends every parameter in the query string of a GET. The hash
			// is kept only so a failure report can include it.
			string url = API_AM_Info.OAUTH_URL;
			url += "?client_id=" + hash["client_id"];
			url += "&client_secret=" + hash["client_secret"];
			url += "&grant_type=" + hash["grant_type"];
			url += "&refresh_token=" + hash["refresh_token"];
			url += "&version=" + API_AM_Info.VERSION_CODE;

			Debug.Log(API_AM_Info.OAUTH_URL);

			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Cookie", API_AM_Info.SESSION_ID);

			Hashtable passingParams = new Hashtable();
			passingParams.Add("callback", callback);
			passingParams.Add("hash", hash);
			request = new API_Request(
			UnityWebRequest.Get(url),
			this,
			HandleRefreshTokenAPIDelegate,
			passingParams
			);
		}
		// RefreshTokenCoroutine stays non-null until the web request is done, which is what makes
		// concurrent Refresh calls skip. It is cleared afterwards whether the refresh succeeded or
		// not.
		while (request != null && !request.request.isDone)
			yield return null;
		RefreshTokenCoroutine = null;
		request = null;
	}

	//Handles Refresh token query result
	private void HandleRefreshTokenAPIDelegate(API_Response response, Hashtable passedParams)
	{
		// On success, tokens are stored and the API marked initialised before the callback runs.
		// On failure, the callback is never invoked and the failure is only reported.
		if (response.state == API_Response.ResponseState.OK)
		{
			Debug.Log("Refresh Token:" + response.responseCode);
			InsertAccessTokens(JsonUtility.FromJson<APIJSON.USER.AuthenticatedUser>(response.responseMessage).ChangeRootUrl());
			API_AM_Info._AM_API_Init = true;
			if (passedParams["callback"] != null)
			{
				(passedParams["callback"] as Action)();
			}
		}
		else
		{
			// An unauthorized reply only adds a log line; the failure path is the same as for any
			// other error.
			if(response.isUnauthorized())
				Debug.Log("Invalid Token");
			AM.RequestFailed("RefreshToken", response.responseMessage, passedParams["hash"] as Hashtable);
		}
	}

	public void RegisterNotifications(string userID, string pushToken)
	{
		// userID becomes the last path segment of the device update URL built in
		// RegisterPushToken.
		RegisterPushToken(userID, pushToken);
	}

	public void UnregisterPushToken()
	{
		// Uses the current session's player id, server and token.
		UnregisterPushToken(API_AM_Info._id_player, API_AM_Info.BASE_URL, API_AM_Info._access_token);
	}

	// Logout's form: the account, its server and its token are passed since the session is being cleared
	public void UnregisterPushToken(int id, string baseURL, string token)
	{
		StartCoroutine(UnregisterPushTokenRoutine(id, baseURL, token));
	}

	/// <summary>
	/// After the internet check, posts the device model to baseURL/id/device/update/deviceId with
	/// the given token. For example, id 42 and device id "abc" give baseURL +
	/// "/42/device/update/abc?access_token=" + token. Nothing is sent when offline.
	/// </summary>
	private IEnumerator UnregisterPushTokenRoutine(int id, string baseURL, string token)
	{
		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
		{
			string url = baseURL + "/" + id + "/device/update/" + API_AM_Info._deviceId + "?access_token=" + token;
			Debug.Log("UnregisterToken:" + API_AM_Info._deviceId);
			Hashtable hash = new Hashtable();
			hash.Add("deviceName", SystemInfo.deviceModel);
			API_Request request = new API_Request(
					UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)),
					this,
					HandleUnregisterPushTokenActionDelegate
				);
		}
	}

	private void HandleUnregisterPushTokenActionDelegate(API_Response response, Hashtable passedParams)
	{
		// A non-OK reply is wrapped in a BaseMessage built from the status code and text, so
		// listeners always receive the same type.
		APIJSON.GLOBAL.BaseMessage message = response.state == API_Response.ResponseState.OK
			? JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(response.responseMessage)
			: new APIJSON.GLOBAL.BaseMessage(response.responseCode, response.responseMessage);
		if (OnPushTokenUnregistered != null)
			OnPushTokenUnregistered(message);
	}

	private void RegisterPushToken(string userID, string pushToken)
	{
		// The URL ends in "?access_token=" so that CheckAccessToken can append the in-memory
		// token. Unlike unregistering, the push user id is added as an extra path segment.
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/device/update/" + API_AM_Info._deviceId + "/" + userID + "?access_token=");
		Hashtable hash = new Hashtable();
		hash.Add("deviceName", SystemInfo.deviceModel);
		API_Request request = new API_Request(
				UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)),
				this,
				HandleRegisterPushTokenActionDelegate
				);
	}

	private void HandleRegisterPushTokenActionDelegate(API_Response response, Hashtable passedParams)
	{
		// The result is only logged; no event is raised either way.
		if (response.state == API_Response.ResponseState.OK)
		{
			Debug.Log("OK");
		}
	}

	public void SaveCloud(string login, string password)
	{
		// When the Play Games user is signed in, the saved game named "login" is opened, keeping
		// the original on conflict, and overwritten. Otherwise sign-in is attempted and SaveCloud
		// retried only if it succeeds; a failed sign-in drops the save without notice.
		if (Social.localUser.authenticated)
		{
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.OpenWithAutomaticConflictResolution("login", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseOriginal, (status, game) =>
			{
				if (status == SavedGameRequestStatus.Success)
				{
					Debug.Log("Success loading login");
					SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
					// The metadata update is built with no changes, so only the data bytes are
					// replaced.
					SavedGameMetadataUpdate updatedMetadata = builder.Build();
					// Stored as the login, a semicolon, then the encrypted password, written as
					// UTF-8 bytes.
					string savedData = login + ";" + EncryptStringSample.StringCipher.Encrypt(password, "CLOUD_SAVE_KEY_PLACEHOLDER");
					byte[] savedBytes = System.Text.Encoding.UTF8.GetBytes(savedData);
					PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, updatedMetadata, savedBytes, (statusSave, gameSave) =>
					{
						if (statusSave == SavedGameRequestStatus.Success)
						{
							Debug.Log("Save login successful");
						}
						else
						{
							Debug.Log("Save failed successful");
						}
					});
				}
				else
				{
					Debug.Log("Echec");
				}
			});
		}
		else
		{
			Social.localUser.Authenticate(success =>
			{
				if (success)
				{
					SaveCloud(login, password);
				}
			});
		}
	}

	private void InsertAccessTokens(APIJSON.USER.AuthenticatedUser user)
	{
		// Session id and access token are set in memory first, so requests made right after this
		// call can use them.
		API_AM_Info.SESSION_ID = user.sessionId;
		List<SQLiteAPIData> parameters = new List<SQLiteAPIData>();
		API_AM_Info._access_token = user.access_token;

		// Only "fr" and "en" switch the UI language; any other locale leaves the current language
		// as it is.
		if (user.locale == "fr")
		{
			I2.Loc.LocalizationManager.CurrentLanguage = "French";
		}
		else if (user.locale == "en")
		{
			I2.Loc.LocalizationManager.CurrentLanguage = "English";
		}
		// Chooses insert or update by whether exactly one access-token row exists. The insert path
		// writes five rows; the update path rewrites four, and premium status only when premium is
		// present.
		if (!IsPreviousTokenExisting())
		{
			Debug.Log("InsertAccessToken");
			parameters.Add(new SQLiteAPIData("key", API_AM_Info.ACCESS_TOKEN));
			parameters.Add(new SQLiteAPIData("value", user.access_token));
			DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, parameters);

			parameters = new List<SQLiteAPIData>();
			parameters.Add(new SQLiteAPIData("key", API_AM_Info.EXPIRES_AT));
			// Expiry is stored as an absolute timestamp: now plus expires_in. For example, a
			// TimeStamp of 1000 and expires_in 3600 store "4600", which IsTokenStillValid later
			// compares against.
			parameters.Add(new SQLiteAPIData("value", (AMTools.TimeStamp(null) + user.expires_in).ToString()));
			DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, parameters);

			parameters = new List<SQLiteAPIData>();
			parameters.Add(new SQLiteAPIData("key", API_AM_Info.REFRESH_TOKEN));
			parameters.Add(new SQLiteAPIData("value", user.refresh_token));
			DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, parameters);

			parameters = new List<SQLiteAPIData>();
			parameters.Add(new SQLiteAPIData("key", "airlineId"));
			parameters.Add(new SQLiteAPIData("value", user.airlineId.ToString()));
			DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, parameters);

			parameters = new List<SQLiteAPIData>();
			parameters.Add(new SQLiteAPIData("key", "premiumStatus"));
			parameters.Add(new SQLiteAPIData("value", user.premium.status));
			DatabaseHandler.database.InsertValues(DatabaseHandler._PARAMS, parameters);
		}
		else
		{
			Debug.Log("RefreshToken");
			parameters = new List<SQLiteAPIData>();
			parameters.Add(new SQLiteAPIData("key", API_AM_Info.ACCESS_TOKEN));
			parameters.Add(new SQLiteAPIData("value", user.access_token));
			DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, parameters, "key = '" + API_AM_Info.ACCESS_TOKEN + "'");

			parameters = new List<SQLiteAPIData>();
			parameters.Add(new SQLiteAPIData("key", API_AM_Info.EXPIRES_AT));
			parameters.Add(new SQLiteAPIData("value", (AMTools.TimeStamp(null) + user.expires_in).ToString()));
			DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, parameters, "key = '" + API_AM_Info.EXPIRES_AT + "'");

			parameters = new List<SQLiteAPIData>();
			parameters.Add(new SQLiteAPIData("key", API_AM_Info.REFRESH_TOKEN));
			parameters.Add(new SQLiteAPIData("value", user.refresh_token));
			DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, parameters, "key = '" + API_AM_Info.REFRESH_TOKEN + "'");

			parameters = new List<SQLiteAPIData>();
			parameters.Add(new SQLiteAPIData("key", "airlineId"));
			parameters.Add(new SQLiteAPIData("value", user.airlineId.ToString()));
			DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, parameters, "key = 'airlineId'");

			if (user.premium != null)
			{
				parameters = new List<SQLiteAPIData>();
				parameters.Add(new SQLiteAPIData("key", "premiumStatus"));
				parameters.Add(new SQLiteAPIData("value", user.premium.status));
				DatabaseHandler.database.UpdateTable(DatabaseHandler._PARAMS, parameters, "key = 'premiumStatus'");
				API_AM_Info._premiumStatus = user.premium.status;
			}
		}
		// The static API_AM_Info fields mirror what was just stored, for code that reads them
		// instead of the database. The lockout flag also drives the on-screen indicators.
		API_AM_Info.multiplier = user.multiplier;
		API_AM_Info._id_player = user.airlineId;
		API_AM_Info._premiumStatus = user.premium.status;
		API_AM_Info.isLockout = user.isLockout;
		SetOnStrike(user.isLockout);
	}

	public static void SetOnStrike(bool onStrike)
	{
		// Both indicator objects are shown or hidden together. Nothing happens unless both
		// references are set.
		if (MainRouter.Exclamation != null && MainRouter.Exclamation2 != null)
		{
			if (onStrike)
			{
				MainRouter.Exclamation.SetActive(true);
				MainRouter.Exclamation2.SetActive(true);
			}
			else
			{
				MainRouter.Exclamation.SetActive(false);
				MainRouter.Exclamation2.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Check if the WS URL have to be parameterized in secured mode or not
	/// </summary>
	/// <param name="url">Raw url of the WS request</param>
	/// <returns>Final URL of the requests</returns>
	public string CheckAccessToken(string url)
	{
		// Appends the raw token only, so callers must end the URL with the parameter name. With no
		// token in memory, the URL comes back unchanged.
		if (API_AM_Info._access_token != null)
			url += API_AM_Info._access_token;
		return url;
	}

//Checks if the token hasn't expired
	public bool IsTokenStillValid()
	{
		Debug.Log(DatabaseHandler.database);
		// Reads the stored expiry row written by InsertAccessTokens.
		List<SQLiteAPIRow> CurrentRows = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = '" + API_AM_Info.EXPIRES_AT + "'");
		Dictionary<string, object> asdf = new Dictionary<string, object>();
		asdf.Add("rows", CurrentRows);
		asdf.Add("rows [0]", CurrentRows.Count > 0 ? CurrentRows[0] : null);
		asdf.Add("DatabaseHandler._PARAMS", DatabaseHandler._PARAMS);
		asdf.Add("API_AM_Info.ACCESS_TOKEN", API_AM_Info.ACCESS_TOKEN);

		if (CurrentRows.Count > 0)
		{
			SQLiteAPIRow CurrentRow = CurrentRows [0];
			// The token counts as expired only when now is strictly past the stored value. With a
			// stored 4600, a timestamp of 4600 is still valid and 4601 is not. A missing row also
			// yields false.
			if (AMTools.TimeStamp() > int.Parse(CurrentRow.FindData("value").ToString())) {
				Debug.Log ("Token not valid anymore");
				return false;
			}
				
			return true;
		}
		else
		{
			return false;
		}
	}

	//Checks if there is a previous token
	public bool IsPreviousTokenExisting()
	{
		// True only for exactly one access-token row. Zero rows and duplicate rows both count as
		// no token, which sends InsertAccessTokens down its insert path.
		List<SQLiteAPIRow> CurrentRows = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = '" + API_AM_Info.ACCESS_TOKEN + "'");
		Dictionary<string, object> asdf = new Dictionary<string, object>();
		asdf.Add("rows", CurrentRows);
		asdf.Add("DatabaseHandler._PARAMS", DatabaseHandler._PARAMS);
		asdf.Add("API_AM_Info.ACCESS_TOKEN", API_AM_Info.ACCESS_TOKEN);
		if (CurrentRows != null && CurrentRows.Count == 1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	private void PasswordRegen(APIJSON.GLOBAL.BaseMessage message)
	{
		if (OnPasswordRegen != null)
			OnPasswordRegen(message);
	}

	private void PasswordRegenFailedWithInfos(APIJSON.GLOBAL.BaseMessage node)
	{
		if (OnPasswordRegenFailedWithInfos != null)
		{
			OnPasswordRegenFailedWithInfos(node);
		}
	}
	private void PasswordRegenFailed(API_Response response)
	{
		if (OnPasswordRegenFailed != null)
			OnPasswordRegenFailed(response);
	}

	/// <summary>
	/// Starts a password reset request for the given email. Results arrive through OnPasswordRegen
	/// or one of the two failure events.
	/// </summary>
	public void RegenPassword(string email)
	{
		StartCoroutine(RegenPasswordRoutine(email));
	}

	private IEnumerator RegenPasswordRoutine(string email)
	{
		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
		{
			// The email is posted as the form field "regenEmail". When offline, no request is sent
			// and no event is raised.
			string url = API_AM_Info.AUTHENTIFICATION_URL + "/regenPassword";

			Hashtable hash = new Hashtable();
			hash.Add("regenEmail", email);
			Debug.Log(url);
			API_Request request = new API_Request(
					UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)),
					this,
					HandleRegenPasswordActionDelegate
					);
		}
	}

	private void HandleRegenPasswordActionDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.ResponseState.OK)
		{
			PasswordRegen(JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(response.responseMessage));
		}
		else
		{
			Debug.Log("Error in RegenPasswordRoutine:" + response);
			// A 202 reply carries a JSON body that listeners get parsed; any other failure passes
			// them the raw response.
			if(response.responseCode == (int)HttpStatusCode.Accepted)
				PasswordRegenFailedWithInfos(JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(response.responseMessage));
			else
				PasswordRegenFailed(response);
		}
	}

	/// <summary>
	/// Creates a guest account. The generated credentials reach listeners through
	/// OnSubscribeSuccess.
	/// </summary>
	public void RequestSubscribe()
	{
		StartCoroutine(RequestSubscribeRoutine());
	}


	private void SusbcribeRequestFinished(APIJSON.GLOBAL.BaseMessage json, string email, string password)
	{
		if (OnSubscribeSuccess != null)
			OnSubscribeSuccess(json, email, password);
	}
	private void SubscribeFailed()
	{
		if (OnSubscribeFailed != null)
			OnSubscribeFailed();
	}

	/// <summary>
	/// Turns four random bytes into an unsigned integer and takes it modulo the bound, so
	/// maxExclusive 6 yields 0 to 5. The bound must be positive, since 0 would divide by zero.
	/// </summary>
	private static int SecureRange(int maxExclusive)
	{
		byte[] bytes = new byte[4];
		SecureRandom.GetBytes(bytes);
		return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxExclusive);
	}

	private IEnumerator RequestSubscribeRoutine()
	{
		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
		{
			string url = API_AM_Info.REGISTER_URL;
			// The guest email is "guest" followed by a hash of the current timestamp and a random
			// number.
			string email = "guest" + AMTools.HashStringArray(new string[] { AMTools.TimeStamp().ToString(), UnityEngine.Random.Range(0, 99999).ToString() }) + "@guestplayer.example";
			string password = string.Empty;
			string consonnes = "bcdfghjkmnpqrstvwxz";
			string voyelles = "aeiouy";
			// Even positions take a vowel and odd positions a consonant until six letters exist;
			// one digit is then appended. A possible result is "abeciq7", seven characters in all.
			while (password.Length < 6)
			{
				if (password.Length%2 == 0)
				{
					password += voyelles[SecureRange(voyelles.Length)];
				}
				else
				{
					password += consonnes[SecureRange(consonnes.Length)];
				}
			}

			password += SecureRange(10).ToString();

			// Only French and English map to a locale code; any other language sends an empty
			// locale.
			string locale = string.Empty;
			if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
			{
				locale = "fr";
			}
			else if (I2.Loc.LocalizationManager.CurrentLanguage == "English")
			{
				locale = "en";
			}

			// The server id comes from CurrentServerList by a name chosen from IsSpeed, so that
			// list must be loaded. Optional extra data is read from PlayerPrefs and is empty when
			// absent.
			APIJSON.USER.RegisterData registerData = new APIJSON.USER.RegisterData(email,
				password, locale,
				API_AM_Info.IsSpeed ? CurrentServerList["prod_tycoon_amazon"].id : CurrentServerList["prod_amazon"].id,
				PlayerPrefs.HasKey("FBAdditionnalData") ? PlayerPrefs.GetString("FBAdditionnalData") : string.Empty);

			string datas = JsonUtility.ToJson(registerData);
			Debug.Log(url);
			Hashtable hash = new Hashtable();
			// The registration JSON is encrypted with EncryptRJ256 and sent as the single form
			// field "data".
			string dataCrypted = EncryptStringSample.StringCipher.EncryptRJ256(datas, "REGISTER_DATA_KEY_PLACEHOLDER");
			hash.Add("data", dataCrypted);

			// Email and password are kept so the success handler can pass the generated
			// credentials to listeners. The encrypted form is kept for failure reports.
			Hashtable passingParams = new Hashtable();
			passingParams.Add("email", email);
			passingParams.Add("password", password);
			passingParams.Add("hash", hash);
			API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)),
				this,
				HandleSubscribeDelegate,
				passingParams
			);
		}
	}

	private void HandleSubscribeDelegate(API_Response response, Hashtable passedParams)
	{
		// On success, the reply is parsed and listeners notified before the "Suscribe" event is
		// sent. On failure, listeners hear first and the request is then reported with its
		// encrypted form.
		if (response.state == API_Response.ResponseState.OK)
		{
			string result = response.responseMessage;
			Debug.Log(result);
			APIJSON.GLOBAL.BaseMessage result_json = JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(result);
			SusbcribeRequestFinished(result_json, passedParams["email"].ToString(), passedParams["password"].ToString());
			AM.SendEvent("Suscribe", -1f);
		}
		else
		{
			SubscribeFailed();
			Debug.Log("Error in RequestSubscribeRoutine:" + response);
			AM.RequestFailed("Suscribe", response.responseMessage, passedParams["hash"] as Hashtable);
		}
	}

	public void RequestServerList()
	{
		// Results arrive through OnServerListGot or OnServerListFailed; CurrentServerList holds
		// the data.
		StartCoroutine(RequestServerListRoutine());
	}

	private void ServerListGot()
	{
		if (OnServerListGot != null)
			OnServerListGot();
	}
	private void ServerListFailed()
	{
		if (OnServerListFailed != null)
			OnServerListFailed();
	}

	private IEnumerator RequestServerListRoutine()
	{

		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
		{
			// A plain GET with no token, sent only after the internet check passes.
			string url = API_AM_Info.AUTHENTIFICATION_URL + "/server/list";
			Debug.Log("Requesting:" + url);
			API_Request request = new API_Request(
				UnityWebRequest.Get(url),
				this,
				HandleServerListActionDelegate
				);
		}
	}

	private void HandleServerListActionDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.ResponseState.OK)
		{
			string result = response.responseMessage;
			Debug.Log("Result:" + result);
			// A successful reply replaces the whole list, which is then logged before listeners
			// are told.
			CurrentServerList = JsonUtility.FromJson<APIJSON.USER.ServerList>(result);
			CurrentServerList.Log();
			ServerListGot();
		}
		else
		{
			// Clearing the list on failure means an older list is not left in place for
			// RequestSubscribeRoutine to use.
			CurrentServerList = null;
			GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Error, "No Server found in /server/list because of error:" + response);
			Debug.Log("Erreur serveur:" + response);
			ServerListFailed();
		}
	}
}
