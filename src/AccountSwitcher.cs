/*
 * Drives a popup that switches the user to the account of the other login mode, which is either
 * the speed account or the regular one. It first tries credentials stored in the local Parametres
 * table, then a Google Play saved game, and otherwise falls back to the "Base" screen. Each login
 * attempt subscribes the success and failure handlers, and whichever handler fires removes both
 * again. A sub-screen is shown by hiding every entry of `screens` except the one whose object name
 * matches.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using AccountSwitcherNamespace;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using System.Text;
using APIJSON.Menu.BEYONDMENU;

using API;
using HomePage;
using GooglePlayGames.BasicApi;

[Obsolete]
public class AccountSwitcher : MonoBehaviour {
		private const string CloudSaveKey = "CLOUD_SAVE_KEY_PLACEHOLDER";

		public TweenScale PopupTweenScale;
		/// <summary>
		/// Looked up by GameObject name, so the strings "Loading", "Base", "Link" and
		/// "WrongAccount" must match object names in the scene.
		/// </summary>
		public AccountSwitcherScreen[] screens;

		public static AccountSwitcher instance;

		public UILabel CurrentAccountLabel;
		public UILabel ErrorLoginLabel;
		public UILabel LoadingLabel;
		private void Start() {
		instance = this;
		}

		private void OnEnable() {
		// Collapses the popup so that PlayForward in OpenAccountSwitcher grows it from nothing.
		transform.localScale = Vector3.zero;
		}


		public void OpenAccountSwitcher() {
		AMPopupManager.CloseAllPopup(true);
		PopupTweenScale.PlayForward();
		GoToScreen("Loading");
		AutoSwitchIfAvailable();
		}

		private void AutoSwitchIfAvailable() {
		AM.API.User.Refresh(null, true);

		// The local shortcut runs only when both a 'login' row and a 'loginSpeed' row exist,
		// meaning both accounts are known on this device.
		if(DatabaseHandler.Database.CountLinesFromTable("Parametres", "key", "key = 'login'") > 0
			&& DatabaseHandler.Database.CountLinesFromTable("Parametres", "key", "key = 'loginSpeed'") > 0) {
			string login = string.Empty;
			string password = string.Empty;
			// The credentials come from the mode that is not active: in speed mode it reads
			// 'login'/'password', otherwise 'loginSpeed'/'passwordSpeed'.
			if(API_AM_Info.IsSpeed) {
				login = DatabaseHandler.Database.SelectAllFromTable("Parametres", "key = 'login'")[0].FindData("value").ToString();
				password = DatabaseHandler.Database.SelectAllFromTable("Parametres", "key = 'password'")[0].FindData("value").ToString();
				AM.API.User.Authenticate(login, password);
			} else {
				login = DatabaseHandler.Database.SelectAllFromTable("Parametres", "key = 'loginSpeed'")[0].FindData("value").ToString();
				password = DatabaseHandler.Database.SelectAllFromTable("Parametres", "key = 'passwordSpeed'")[0].FindData("value").ToString();
				AM.API.User.Authenticate(login, password);
			}
			AM.API.User.OnLoginFailed += AM_API_User_OnLoginFailed;
			AM.API.User.OnLoginSuccess += AM_API_User_OnLoginSuccess;
			GoToScreen("Loading");
			return;
		}

		if(!Social.localUser.authenticated)
		{
			// After a successful platform sign-in, the method calls itself again to continue to
			// the saved-game lookup.
			Social.localUser.Authenticate((bool success) => {
				if(success) {
					AutoSwitchIfAvailable();
				} else {
					GoToScreen("Base");
					GetScreen("Base").SetLabels().AutoSetMode();
				}
			});
			return;
		}

		var savedGame = PlayGamesPlatform.Instance.SavedGame;
		// The saved-game name is chosen with the same inversion as the local rows, so speed mode
		// reads the "login" save.
		string cloudId = API_AM_Info.IsSpeed ? "login" : "loginSpeed";
		savedGame.OpenWithAutomaticConflictResolution(cloudId, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseOriginal, (status, game) => {
			if(status == SavedGameRequestStatus.Success) {
				savedGame.ReadBinaryData(game, (statusOpening, data) => {
					if(statusOpening == SavedGameRequestStatus.Success) {
						if(data.Length == 0) {
							GoToScreen("Base");
							GetScreen("Base").SetLabels().AutoSetMode();
							return;
						}

						// The payload is "login;cipherText". The second part is decrypted with
						// CloudSaveKey before authenticating.
						string stringData = Encoding.UTF8.GetString(data);
						AM.API.User.OnLoginFailed += AM_API_User_OnLoginFailed;
						AM.API.User.OnLoginSuccess += AM_API_User_OnLoginSuccess;
						AM.API.User.Authenticate(stringData.Split(';')[0],
							EncryptStringSample.StringCipher.Decrypt(stringData.Split(';')[1], CloudSaveKey));
						return;
					} else {
						GoToScreen("Base");
						GetScreen("Base").SetLabels().AutoSetMode();
					}
				});
			} else {
				GoToScreen("Base");
				GetScreen("Base").SetLabels().AutoSetMode();
				return;
			}
		});
	}

	/// <summary>
	/// Takes the same "login;cipherText" format as the saved game. It unsubscribes itself on both
	/// the empty path and the login path, so each subscription serves one value.
	/// </summary>
	void ICloudBinding_OniCloudKeyGot(string value) {
		if(string.IsNullOrEmpty(value)) {
			GoToScreen("Base");
			GetScreen("Base").SetLabels().AutoSetMode();
			iCloudBinding.OniCloudKeyGot -= ICloudBinding_OniCloudKeyGot;
			return;
		}
							AM.API.User.OnLoginFailed += AM_API_User_OnLoginFailed;
							AM.API.User.OnLoginSuccess += AM_API_User_OnLoginSuccess;
							AM.API.User.Authenticate(value.Split(';')[0],
								EncryptStringSample.StringCipher.Decrypt(value.Split(';')[1], CloudSaveKey));
		iCloudBinding.OniCloudKeyGot -= ICloudBinding_OniCloudKeyGot;
    }

	public void GoToLinkScreen() {
		GoToScreen("Link");
		GetScreen("Link").SetLabels();
		if(API_AM_Info.IsSpeed) {
			// Speed mode shows the 'loginSpeed' row, and regular mode shows 'login'.
			CurrentAccountLabel.text = DatabaseHandler.Database.SelectAllFromTable("Parametres", "key = 'loginSpeed'")[0].FindData("value").ToString();
		} else {
			CurrentAccountLabel.text = DatabaseHandler.Database.SelectAllFromTable("Parametres", "key = 'login'")[0].FindData("value").ToString();
		}
	}

	public void LinkAccount(string login, string password) {
		AM.API.User.OnLoginFailed += AM_API_User_OnLoginFailed;
		AM.API.User.OnLoginSuccess += AM_API_User_OnLoginSuccess;
		AM.API.User.Authenticate(login, password);
		GoToScreen("Loading");
	}

	void AM_API_User_OnLoginSuccess() {
		// Both handlers are removed here and in the failure handler, so the next attempt starts
		// with exactly one subscription of each.
		Connection.SwitchAccount();
		AM.API.User.OnLoginFailed -= new API_AM_USER.OnLoginFailedHandler(AM_API_User_OnLoginFailed);
		AM.API.User.OnLoginSuccess -= new API_AM_USER.OnLoginSuccessHandler(AM_API_User_OnLoginSuccess);
	}

	void AM_API_User_OnLoginFailed(int code, string message = null) {
		GoToScreen("WrongAccount");
		GetScreen("WrongAccount").SetLabels();
		// For example, code 401 with message "Bad" gives "Bad(401)". A null message concatenates
		// as empty and gives "(401)".
		ErrorLoginLabel.text = message+"("+code+")";
		AM.API.User.OnLoginFailed -= new API_AM_USER.OnLoginFailedHandler(AM_API_User_OnLoginFailed);
		AM.API.User.OnLoginSuccess -= new API_AM_USER.OnLoginSuccessHandler(AM_API_User_OnLoginSuccess);
	}

	public void CloseAccountSwitcher() {
		PopupTweenScale.PlayReverse();
	}

	/// <summary>
	/// If no screen matches the name, every screen is hidden.
	/// </summary>
	private void GoToScreen(string name) {
		for(int i = 0; i < screens.Length; i++) {
			if(screens[i].name == name) {
				screens[i].Display();
			} else {
				screens[i].Hide();
			}
		}
	}

	/// <summary>
	/// Returns the first match, or null if none matches. Callers chain SetLabels() onto the result,
	/// so an unknown name throws a NullReferenceException.
	/// </summary>
	private AccountSwitcherScreen GetScreen(string name) {
		for(int i = 0; i < screens.Length; i++) {
			if(screens[i].name == name) {
				return screens[i];
			}
		}
		return null;
	}

  
}
