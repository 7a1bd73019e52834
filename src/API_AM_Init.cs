using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using I2.Loc;
using UnityEngine;
using System.Collections;
using APIJSON.GLOBAL;
using System.Collections.Generic;

public class API_AM_Init : MonoBehaviour {
	private bool loggingIn = false;

	public GameObject login;
	public GameObject password;
	public GameObject playButton;
	public GameObject sub;
	public GameObject loader;
	public GameObject resetPopup;
	public LoginAdHandler loginAdHandler;
	public UILabel error;
	public AlertsHandler alertsHandler;
	public GameObject startRoot;
	public GameObject menuRoot;
	public TweenAlpha startAlphaTween;
	public FlightsInit flightInit;
	public GameObject loadingIndicator;
	public GameObject loginButton;
	public TweenScale loginScreenScaleTween;
	public TweenScale buttonsTweenScale;
	public GameObject rootAnimationDecors;

	public GameObject MissingPasswordPopup;
	public GameObject MissingPasswordSubmitPanel;
	public GameObject MissingPasswordResultPanel;
	public GameObject MissingPasswordLoading;

	public UIButton ConnexionButton;
	public UIButton RegisterButton;

	public MainRouter mainRouter;

	public UIPanel noAccountPopup;

	public TweenScale PopupServerChoice;
	public TweenScale PopupNoServer;

	IEnumerator RepeatingRegisterCoroutine;

	private string inscriptionMail;
	private string inscriptionPassword;

	void FBInitCallback ()
	{
		if (FB.IsInitialized) {
			FB.Mobile.FetchDeferredAppLinkData (FBDeferredDeepLinkCallback);
			FB.ActivateApp ();
		}
	}

	void FBDeferredDeepLinkCallback (IAppLinkResult result)
	{
		if (result != null && !string.IsNullOrEmpty (result.TargetUrl)) {
			Debug.Log ("INSTALL URL:" + result.TargetUrl);
			string input = result.TargetUrl.Remove (0, 6);

			if (input.Contains ("additionnalData=")) {
				input = input.Replace ("additionnalData=", string.Empty);
				PlayerPrefs.SetString ("FBAdditionnalData", input);
			} else if (input.Contains ("speedavailable=")) {
				input = input.Replace ("speedavailable=", string.Empty);
				PlayerPrefs.SetString ("SpeedAvailable", input);
			}
		}
	}

	void PushNotifReceived (OSNotificationOpenedResult result)
	{
		Dictionary <string, object> logdic = new Dictionary<string, object> ();

		if (result != null) {
			logdic.Add ("result", result);
			if (result.notification != null) {
				logdic.Add ("result.notification", result.notification);
				if (result.notification.payload != null) {
					logdic.Add ("result.notification.payload", result.notification.payload);
					if (result.notification.payload.additionalData != null) {
						logdic.Add ("result.notification.payload.additionalData", result.notification.payload.additionalData);
					} else {
						Debug.Log ("result.notification.payload.additionalData is null");
					}
				} else {
					Debug.Log ("result.notification.payload is null");
				}
			} else {
				Debug.Log ("result.notification is null");
			}
		} else {
			Debug.Log ("result is null");
		}


		AMTools.CallBackFunction<System.NullReferenceException> ("PushNotifReceived", this.gameObject, logdic, () => {
			OSNotificationPayload payload = result.notification.payload;
			Dictionary<string, object> addit = payload.additionalData;
			foreach (KeyValuePair<string, object> var in addit) {
				Debug.Log ("Notif received, with Key:" + var.Key + " Value:" + var.Value.ToString ());
			}

			if (addit != null && addit.ContainsKey ("goto")) {
				OriginManager.OriginParameter = addit ["goto"].ToString ();
			}
		});


	}

	void Awake ()
	{
		#if (UNITY_ANDROID || UNITY_EDITOR)
		FB.Init (FBInitCallback);
		OneSignal.StartInit ("ONESIGNAL_APP_ID", "GOOGLE_PROJECT_NUMBER").HandleNotificationOpened (PushNotifReceived).EndInit ();
		#endif

		OneSignal.ClearOneSignalNotifications ();
		QualitySettings.vSyncCount = 2;
		Application.targetFrameRate = 30;
		mainRouter.Init ();
		sub.SetActive (true);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		loginScreenScaleTween.ResetToBeginning ();
		ConnexionButton.SetState (UIButtonColor.State.Disabled, true);
		ConnexionButton.GetComponent<BoxCollider> ().enabled = false;
		RegisterButton.SetState (UIButtonColor.State.Disabled, true);
		RegisterButton.GetComponent<BoxCollider> ().enabled = false;
		API_AM_Info.adLoaded = false;

		LocalizeEvent ();

	}

	public void Load (string defaultLogin = "", string defaultMdp = "")
	{
		ConnexionButton.SetState (UIButtonColor.State.Normal, true);
		ConnexionButton.GetComponent<BoxCollider> ().enabled = true;
		RegisterButton.SetState (UIButtonColor.State.Normal, true);
		RegisterButton.GetComponent<BoxCollider> ().enabled = true;

		BugHandler.buttonsEnabled = true;
		BugHandler.SetCurrentPosition ("Login");

		foreach (TweenPosition item in rootAnimationDecors.GetComponentsInChildren<TweenPosition>()) {
			item.PlayForward ();
		}

		PlanisphereProperties.PLANISPHERE_WIDTH = 2048;
		PlanisphereProperties.PLANISPHERE_HEIGHT = 1024;
		if (Screen.width >= 1500) {
			PlanisphereProperties.PLANISPHERE_WIDTH = 2867;
			PlanisphereProperties.PLANISPHERE_HEIGHT = 1434;
		} 
		if(Screen.width <= 1000) {
			PlanisphereProperties.PLANISPHERE_WIDTH = 1512;
			PlanisphereProperties.PLANISPHERE_HEIGHT = 756;
		}

		bool databaseReady = DatabaseHandler.database != null;
		if (!databaseReady) {
			AskAndroidPermission (defaultLogin, defaultMdp);
			CacheHandler.InitCachePool (20);
		}

		Debug.Log ("PERSISTANT DATA PATH:" + PathHolder.SavePath);

		/// reset notif count to 0
		AMLocalNotification.ResetNotifCount ();

		if (databaseReady) {
			Login (defaultLogin, defaultMdp);
		}


	}

	void AskAndroidPermission (string defaultLogin = "", string defaultMdp = "")
	{
		if (!UniAndroidPermission.IsPermitted (AndroidPermission.READ_EXTERNAL_STORAGE) || !UniAndroidPermission.IsPermitted (AndroidPermission.READ_PHONE_STATE) || !UniAndroidPermission.IsPermitted (AndroidPermission.ACCESS_COARSE_LOCATION)) {
			
			UniAndroidPermission.RequestPremissions (
				(string permission) => {
					if (permission == UniAndroidPermission.GetPermittionStr (AndroidPermission.WRITE_EXTERNAL_STORAGE)) {
						SQLiteAPI database = new SQLiteAPI ("MainDatabase.db");
						DatabaseHandler.database = database;
						CacheHandler.CacheCleaner ();
						Login (defaultLogin, defaultMdp);
					}

					if (permission == UniAndroidPermission.GetPermittionStr (AndroidPermission.READ_PHONE_STATE)) {
						Debug.Log ("DEVICE ID:" + SystemInfo.deviceUniqueIdentifier);
					}

				},
				(string permission) => {
					if (permission == UniAndroidPermission.GetPermittionStr (AndroidPermission.WRITE_EXTERNAL_STORAGE)) {
						SQLiteAPI database = new SQLiteAPI ("MainDatabase.db");
						DatabaseHandler.database = database;
						CacheHandler.CacheCleaner ();
						Login (defaultLogin, defaultMdp);
					}

					if (permission == UniAndroidPermission.GetPermittionStr (AndroidPermission.READ_PHONE_STATE)) {
						Debug.Log ("DEVICE ID:" + SystemInfo.deviceUniqueIdentifier);
					}
				},
				AndroidPermission.READ_EXTERNAL_STORAGE,
				AndroidPermission.WRITE_EXTERNAL_STORAGE,
				AndroidPermission.ACCESS_COARSE_LOCATION,
				AndroidPermission.READ_PHONE_STATE);
		} else {
			SQLiteAPI database = new SQLiteAPI ("MainDatabase.db");
			DatabaseHandler.database = database;
			CacheHandler.CacheCleaner ();
			Login (defaultLogin, defaultMdp);
		}
	}

	void Login (string defaultLogin = "", string defaultMdp = "")
	{
		Debug.Log ("Start login operations");

		AM.API.User.OnLoginSuccess -= HandleOnLoginSuccess;
		AM.API.User.OnLoginFailed -= HandleOnLoginFailed;
		AM.API.User.OnLoginSuccess += HandleOnLoginSuccess;
		AM.API.User.OnLoginFailed += HandleOnLoginFailed;

		if (SceneLoader.LoadingParameters ["from"] == null) {
			login.GetComponent<UIWidget> ().alpha = 0.6f;
			login.GetComponent<Collider> ().enabled = false;
			password.GetComponent<UIWidget> ().alpha = 0.6f;
			password.GetComponent<Collider> ().enabled = false;
			playButton.GetComponent<UIWidget> ().alpha = 0.6f;
			playButton.GetComponent<Collider> ().enabled = false;

			if (DatabaseHandler.database.CountLinesFromTable (DatabaseHandler._PARAMS, DatabaseHandler.ColumParam.key.ToString (), DatabaseHandler.ColumParam.key.ToString () + " = 'login'") > 0) {
				ConnexionButton.SetState (UIButtonColor.State.Disabled, true);
				ConnexionButton.GetComponent<BoxCollider> ().enabled = false;
				RegisterButton.SetState (UIButtonColor.State.Disabled, true);
				RegisterButton.GetComponent<BoxCollider> ().enabled = false;
				loadingIndicator.GetComponent<TweenScale> ().PlayForward ();
				error.color = API_AM_Info._neutralFigureColor;
				error.text = ScriptLocalization.Get ("Start/LoaderPrefabFullScreen/Bot/Error1");
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					Debug.Log ("No Connection");
					BackToLogin ();
					string localMail = DatabaseHandler.database.SelectAllFromTable (DatabaseHandler._PARAMS, DatabaseHandler.ColumParam.key.ToString () + " = 'login'") [0].FindData (DatabaseHandler.ColumParam.value.ToString ()).ToString ();
					string localPassword = DatabaseHandler.database.SelectAllFromTable (DatabaseHandler._PARAMS, DatabaseHandler.ColumParam.key.ToString () + " = 'password'") [0].FindData (DatabaseHandler.ColumParam.value.ToString ()).ToString ();
	
					login.GetComponent<UIInput> ().value = localMail;
					password.GetComponent<UIInput> ().value = localPassword;
					//Nous ne pouvons pas atteindre le serveur pour le moment. (Verifiez votre connexion)
					error.color = API_AM_Info._negativeFigureColor;
					error.text = ScriptLocalization.Get ("Start/LoaderPrefabFullScreen/Bot/Error15");
				} else {
					Debug.Log ("Connected");
					string localMail = DatabaseHandler.database.SelectAllFromTable (DatabaseHandler._PARAMS, DatabaseHandler.ColumParam.key.ToString () + " = 'login'") [0].FindData (DatabaseHandler.ColumParam.value.ToString ()).ToString ();
					string localPassword = DatabaseHandler.database.SelectAllFromTable (DatabaseHandler._PARAMS, DatabaseHandler.ColumParam.key.ToString () + " = 'password'") [0].FindData (DatabaseHandler.ColumParam.value.ToString ()).ToString ();
	
					login.GetComponent<UIInput> ().value = localMail;
					password.GetComponent<UIInput> ().value = localPassword;

					loggingIn = true;
					AM.API.User.Authenticate (localMail, localPassword, "LOGIN FROM LOCAL:" + localMail + " AND GPG CONTAINS:" + defaultLogin);
					loginButton.GetComponent<TweenScale> ().PlayForward ();
				}
			} else {
				if (!string.IsNullOrEmpty (defaultLogin) && !string.IsNullOrEmpty (defaultMdp)) {
	
					ConnexionButton.SetState (UIButtonColor.State.Disabled, true);
					ConnexionButton.GetComponent<BoxCollider> ().enabled = false;
					RegisterButton.SetState (UIButtonColor.State.Disabled, true);
					RegisterButton.GetComponent<BoxCollider> ().enabled = false;
					loadingIndicator.GetComponent<TweenScale> ().PlayForward ();
					error.color = API_AM_Info._neutralFigureColor;
					error.text = ScriptLocalization.Get ("Start/LoaderPrefabFullScreen/Bot/Error1");
					if (Application.internetReachability == NetworkReachability.NotReachable) {
						BackToLogin ();
						Debug.Log ("No Connection");
						login.GetComponent<UIInput> ().value = defaultLogin;
						password.GetComponent<UIInput> ().value = defaultMdp;
						//Nous ne pouvons pas atteindre le serveur pour le moment. (Verifiez votre connexion)
						error.color = API_AM_Info._negativeFigureColor;
						error.text = ScriptLocalization.Get ("Start/LoaderPrefabFullScreen/Bot/Error15");
					} else {
						login.GetComponent<UIInput> ().value = defaultLogin;
						password.GetComponent<UIInput> ().value = defaultMdp;
	
						loggingIn = true;
						AM.API.User.Authenticate (defaultLogin, defaultMdp, "LOGIN FROM GPG:" + defaultLogin + " NOTHING IN LOCAL");
						loginButton.GetComponent<TweenScale> ().PlayForward ();
					}	
				} else {
					loadingIndicator.GetComponent<TweenScale> ().PlayReverse ();
					BackToLogin ();
				}
			}
		} else if (SceneLoader.LoadingParameters ["from"] != null && SceneLoader.LoadingParameters ["from"] == "Valises") {
			Debug.Log ("Will init flights");
			startAlphaTween.GetComponent<UIPanel> ().alpha = 0f;
			flightInit.InitFlights ();
		}
	
	}

	public void OpenMissingPassword ()
	{
		MissingPasswordPopup.GetComponent<TweenAlpha> ().PlayForward ();

		MissingPasswordSubmitPanel.SetActive (true);
		MissingPasswordResultPanel.SetActive (false);
	}

	public void CloseMissingPassword ()
	{
		MissingPasswordPopup.GetComponent<TweenAlpha> ().PlayReverse ();
	}

	public void SubmitMailForMissingPassword (string value)
	{
		AM.API.User.OnPasswordRegen += AM_API_User_OnPasswordRegen;
		AM.API.User.OnPasswordRegenFailed += User_OnPasswordRegenFailed;
		AM.API.User.OnPasswordRegenFailedWithInfos += AM_API_User_OnPasswordRegenFailedWithInfos;

		AM.API.User.RegenPassword (value);

		MissingPasswordSubmitPanel.SetActive (false);
		MissingPasswordLoading.SetActive (true);
	}

	void OnDestroy ()
	{
		AM.API.User.OnLoginSuccess -= HandleOnLoginSuccess;
		AM.API.User.OnLoginFailed -= HandleOnLoginFailed;
	}

	private void User_OnPasswordRegenFailed (API_Response response)
	{
		MissingPasswordLoading.SetActive (false);
		MissingPasswordResultPanel.SetActive (true);
		MissingPasswordResultPanel.transform.Find ("Label").GetComponent<UILabel> ().text = ScriptLocalization.Get ("Start/MissingPasswordPanel/Error") + " : " + response.responseCode;

		//Dispose before leaving
		AM.API.User.OnPasswordRegen -= AM_API_User_OnPasswordRegen;
		AM.API.User.OnPasswordRegenFailed -= User_OnPasswordRegenFailed;
		AM.API.User.OnPasswordRegenFailedWithInfos -= AM_API_User_OnPasswordRegenFailedWithInfos;
	}

	private void AM_API_User_OnPasswordRegenFailedWithInfos (APIJSON.GLOBAL.BaseMessage message)
	{
		MissingPasswordLoading.SetActive (false);
		MissingPasswordResultPanel.SetActive (true);
		MissingPasswordResultPanel.transform.Find ("Label").GetComponent<UILabel> ().text = message.message;
		if (!string.IsNullOrEmpty (message.fullErrorMessage)) {
			//Open an inApp panel to display the maintenance page.
			InAppBrowser.DisplayOptions options;
			options = new InAppBrowser.DisplayOptions ();
			options.displayURLAsPageTitle = false;
			options.backButtonText = "Back";
			options.pageTitle = "Maintenance";
			options.barBackgroundColor = "#ff9e4e";
			options.textColor = "#000000";
			InAppBrowser.OpenURL ("https://" + message.fullErrorMessage, options);
		}
		//Dispose before leaving
		AM.API.User.OnPasswordRegen -= AM_API_User_OnPasswordRegen;
		AM.API.User.OnPasswordRegenFailed -= User_OnPasswordRegenFailed;
		AM.API.User.OnPasswordRegenFailedWithInfos -= AM_API_User_OnPasswordRegenFailedWithInfos;
	}

	private void AM_API_User_OnPasswordRegen (APIJSON.GLOBAL.BaseMessage message)
	{
		if (message.status == 1) {
			MissingPasswordLoading.SetActive (false);
			MissingPasswordResultPanel.SetActive (true);
			MissingPasswordResultPanel.transform.Find ("Label").GetComponent<UILabel> ().text = message.message;
		} else {
			MissingPasswordLoading.SetActive (false);
			MissingPasswordResultPanel.SetActive (true);
			MissingPasswordResultPanel.transform.Find ("Label").GetComponent<UILabel> ().text = message.fullErrorMessage;
		}

		//Dispose before leaving
		AM.API.User.OnPasswordRegen -= AM_API_User_OnPasswordRegen;
		AM.API.User.OnPasswordRegenFailed -= User_OnPasswordRegenFailed;
		AM.API.User.OnPasswordRegenFailedWithInfos -= AM_API_User_OnPasswordRegenFailedWithInfos;
	}

	public void CloseNoAccountPopup ()
	{
		noAccountPopup.GetComponent<TweenAlpha> ().PlayReverse ();
		noAccountPopup.transform.Find ("AskPanel/Submit").gameObject.SetActive (false);
		noAccountPopup.transform.Find ("AskPanel/Deny").gameObject.SetActive (false);
	}

	public void HandleOnLoginFailed (int code, string message = null)
	{
		loggingIn = false;
		if (message == null) {
			error.color = API_AM_Info._negativeFigureColor;
			//Le mot de passe semble érroné ... (Vérifiez votre saisie)
			error.text = ScriptLocalization.Get ("Start/LoaderPrefabFullScreen/Bot/Error3");
		} else {
			error.color = API_AM_Info._negativeFigureColor;
			error.text = message;
		}

		if (code == 10) {
			noAccountPopup.GetComponent<TweenAlpha> ().PlayForward ();
			noAccountPopup.transform.Find ("AskPanel/Submit").gameObject.SetActive (true);
			noAccountPopup.transform.Find ("AskPanel/Deny").gameObject.SetActive (true);
		}
		loginButton.GetComponent<TweenScale> ().enabled = false;
		loginButton.GetComponent<TweenScale> ().ResetToBeginning ();
		loadingIndicator.GetComponent<TweenScale> ().PlayReverse ();
		login.GetComponent<UIWidget> ().alpha = 1f;
		login.GetComponent<Collider> ().enabled = true;
		password.GetComponent<UIWidget> ().alpha = 1f;
		password.GetComponent<Collider> ().enabled = true;
		playButton.GetComponent<UIWidget> ().alpha = 1f;
		playButton.GetComponent<Collider> ().enabled = true;

		ConnexionButton.SetState (UIButtonColor.State.Normal, true);
		ConnexionButton.GetComponent<BoxCollider> ().enabled = true;
		RegisterButton.SetState (UIButtonColor.State.Normal, true);
		RegisterButton.GetComponent<BoxCollider> ().enabled = true;

		loginScreenScaleTween.PlayForward ();
		buttonsTweenScale.PlayForward ();
	}

	//Gestion de tout les handler et evenement a charger apres la connexion reussi a un serveur
	private void HandleOnLoginSuccess ()
	{
		if (BugHandler.instance.opened) {
			BugHandler.instance.OpenbugSubmitter ();
		}
		BugHandler.instance.ChangeSyncAccountState (false);
		StartCoroutine (UpdateBugHandlerContenu (true));
		Debug.Log ("VERIFYALERTS");
		alertsHandler.VerifyAlerts ();
	}

	void HandleTutoOut ()
	{
		if (API_AM_Info._isInTuto) {
			Debug.Log ("STOPPING DISABLE COROUTINE");
			loadingIndicator.GetComponent<TweenScale> ().PlayReverse ();
			API_AM_Info.loggingOut = false;
			API_AM_Info._isInTuto = false;
			flightInit.StopCoroutine (FlightsInit.DisableCorObject);
			if (TutoManager.CurrentTutoPanel != null) {
				Destroy (TutoManager.CurrentTutoPanel);
			}
			if (TutoManager.CurrentLoadingPanel != null) {
				Destroy (TutoManager.CurrentLoadingPanel);
			}
			MainRouter.Bars.PlayTweenReverse (false);
			TutoManager.HideLogout ();
		}
	}

	public IEnumerator UpdateBugHandlerContenu (bool active)
	{
		yield return new WaitForSeconds (2f - 0.5f);
	}

	public void Logout ()
	{
		AudioManager.Instance.StartIntroTheme ();

		if (CompanyInfoUpdater.instance == null) {
			API_AM_Info.loggingOut = false;
		} else if (CompanyInfoUpdater.instance.gameObject == null) {
			API_AM_Info.loggingOut = false;
		}

		SceneLoader.LoadingParameters ["from"] = null;

		if (BugHandler.instance.opened) {
			BugHandler.instance.OpenbugSubmitter ();
		}
		if (MainRouter.DrawerMover.isOpened) {
			MainRouter.DrawerMover.OpenDrawer ();
		}
		if (MainRouter.AgendaUpdater.isOpened) {
			MainRouter.AgendaUpdater.OpenDrawer ();
		}
		if (MainRouter.WaitingListMover.isOpened) {
			MainRouter.WaitingListMover.OpenDrawer ();
		}
	
		PlayerPrefs.DeleteKey ("GUEST");
		OneSignal.DeleteTag ("Guest");
		PlayerPrefs.DeleteKey ("TutoAirlineID");
		PlayerPrefs.DeleteKey ("LastIDAsked");
		PlayerPrefs.DeleteKey ("MailChanged");
		PlayerPrefs.DeleteKey ("PasswordChanged");
		PlayerPrefs.DeleteKey ("AvionNewHub");
		PlayerPrefs.DeleteKey ("LastConnexionGazette");
		PlayerPrefs.DeleteKey ("HubJSONSave");
		PlayerPrefs.DeleteKey ("lastEventNodeTuto");
		PlayerPrefs.DeleteKey ("lastEventServerDateTuto");
		PlayerPrefs.DeleteKey ("TutoPlanningDisplayed");

		BugHandler.instance.resetCompany.SetActive (false);
		BugHandler.instance.deconnexion.SetActive (false);
		BugHandler.instance.profil.SetActive (false);
		BugHandler.instance.gestionDuCompte.SetActive (false);
		BugHandler.instance.planeDisabler.SetActive (false);
		BugHandler.instance.videoWeb.SetActive (false);
		BugHandler.instance.ChangeSyncAccountState (true);
		StartCoroutine (UpdateBugHandlerContenu (false));

		ConnexionButton.SetState (UIButtonColor.State.Normal, true);
		ConnexionButton.GetComponent<BoxCollider> ().enabled = true;
		RegisterButton.SetState (UIButtonColor.State.Normal, true);
		RegisterButton.GetComponent<BoxCollider> ().enabled = true;

		AM.SendEvent ("Logout");
		AM.API.User.UnregisterPushToken ();
		API_AM_Info.enableFlash = false;

		login.GetComponent<UIWidget> ().alpha = 1f;
		login.GetComponent<UIWidget> ().MarkAsChanged ();
		login.GetComponent<Collider> ().enabled = true;
		password.GetComponent<UIInput> ().value = string.Empty;
		password.GetComponent<UIWidget> ().alpha = 1f;
		password.GetComponent<Collider> ().enabled = true;
		playButton.GetComponent<UIWidget> ().alpha = 1f;
		playButton.GetComponent<Collider> ().enabled = true;

		Debug.Log ("SETTING ALPHA OF ROOTPANEL");
		startRoot.SetActive (true);
		startAlphaTween.GetComponent<UIPanel> ().alpha = 0f;
		startAlphaTween.ResetToBeginning ();
		startAlphaTween.PlayReverse ();

		if (PlayerPrefs.HasKey ("lastDollarAmount")) {
			PlayerPrefs.DeleteKey ("lastDollarAmount");
		}

		if (PlayerPrefs.HasKey ("LastConnexionGazette")) {
			PlayerPrefs.DeleteKey ("LastConnexionGazette");
		}

		if (PlayerPrefs.HasKey ("LastConnexion")) {
			PlayerPrefs.DeleteKey ("LastConnexion");
		}

		loginButton.GetComponent<TweenScale> ().enabled = false;
		loginButton.GetComponent<TweenScale> ().ResetToBeginning ();

		if (Social.localUser.authenticated) {
			ISavedGameClient savedGame = PlayGamesPlatform.Instance.SavedGame;
			savedGame.OpenWithAutomaticConflictResolution ("login", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,
				GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseOriginal, (status, game) => {
					if (status == SavedGameRequestStatus.Success) {
						// handle reading or writing of saved game.
						SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder ();
						SavedGameMetadataUpdate updatedMetadata = builder.Build ();
						byte[] savedData = new byte[0];
						PlayGamesPlatform.Instance.SavedGame.CommitUpdate (game, updatedMetadata, savedData, (statusSave, gameSave) => {
							if (statusSave == SavedGameRequestStatus.Success) {
								Debug.Log ("Save login successful");
							} else {
								Debug.Log ("Save failed successful");
							}
						});
					} else {
						//handle error
						Debug.Log ("Echec");
					}
				});
		}
			
		DatabaseHandler.database.DeleteFromWhere (DatabaseHandler._PARAMS, DatabaseHandler.ColumParam.key.ToString () + " ='login'");
		DatabaseHandler.database.DeleteFromWhere (DatabaseHandler._PARAMS, DatabaseHandler.ColumParam.key.ToString () + " ='password'");

		error.text = string.Empty;

		if (API_AM_Info.luggageGift != null) {
			DestroyImmediate (API_AM_Info.luggageGift);
		}

		HandleTutoOut ();

		menuRoot.SetActive (false);
		startRoot.SetActive (true);
		loadingIndicator.GetComponent<TweenScale> ().PlayReverse ();
	}

	IEnumerator DisableGame ()
	{
		yield return new WaitForSeconds (startAlphaTween.duration);
		menuRoot.SetActive (false);
		startRoot.SetActive (true);
	}

	public void AuthenticateManually ()
	{
		loadingIndicator.GetComponent<TweenScale> ().PlayForward ();

		Authenticate ();
	}

	public void Authenticate (string loginDefault = "", string passwordDefault = "")
	{
		login.GetComponent<UIWidget> ().alpha = 0.6f;
		login.GetComponent<Collider> ().enabled = false;
		password.GetComponent<UIWidget> ().alpha = 0.6f;
		password.GetComponent<Collider> ().enabled = false;
		playButton.GetComponent<UIWidget> ().alpha = 0.6f;
		playButton.GetComponent<Collider> ().enabled = false;

		Debug.Log ("Authenticate");
		error.color = API_AM_Info._neutralFigureColor;
		error.text = ScriptLocalization.Get ("Start/LoaderPrefabFullScreen/Bot/Error1");
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			string currentMail = login.GetComponent<UIInput> ().value;
			string currentMdp = password.GetComponent<UIInput> ().value;
			BackToLogin ();
			error.color = API_AM_Info._negativeFigureColor;
			//Nous ne pouvons pas atteindre le serveur pour le moment. (Verifiez votre connexion)
			error.text = ScriptLocalization.Get ("Start/LoaderPrefabFullScreen/Bot/Error2");
			login.GetComponent<UIInput> ().value = currentMail;
			password.GetComponent<UIInput> ().value = currentMdp;
			loadingIndicator.GetComponent<TweenScale> ().PlayReverse ();
		} else {
			if (!string.IsNullOrEmpty (loginDefault) && !string.IsNullOrEmpty (passwordDefault)) {
				AM.API.User.Authenticate (loginDefault, passwordDefault, "");
			} else {
				string mail = login.GetComponentInChildren<UIInput> ().value;
				string mdp = password.GetComponentInChildren<UIInput> ().value;
				AM.API.User.Authenticate (mail, mdp, "MANUAL LOGIN:" + mail + " NOTHING IN LOCAL");
			}
		}
	}

	public void BackToLogin ()
	{
		ConnexionButton.SetState (UIButtonColor.State.Normal, true);
		ConnexionButton.GetComponent<BoxCollider> ().enabled = true;
		RegisterButton.SetState (UIButtonColor.State.Normal, true);
		RegisterButton.GetComponent<BoxCollider> ().enabled = true;

		login.GetComponent<UIInput> ().value = ScriptLocalization.Get ("Start/Background/Login");
		login.GetComponentInChildren<UILabel> ().text = ScriptLocalization.Get ("Start/Background/Login");

		login.GetComponent<UIWidget> ().alpha = 1f;
		login.GetComponent<Collider> ().enabled = true;
		password.GetComponent<UIWidget> ().alpha = 1f;
		password.GetComponent<Collider> ().enabled = true;
		playButton.GetComponent<UIWidget> ().alpha = 1f;
		playButton.GetComponent<Collider> ().enabled = true;

		loadingIndicator.GetComponent<TweenScale> ().PlayReverse ();
	}

	public void SubscribeGame ()
	{
		if (AM.API.User.CurrentServerList != null && AM.API.User.CurrentServerList.serveurList != null && AM.API.User.CurrentServerList.serveurList.Length > 0) {
			error.color = API_AM_Info._neutralFigureColor;
			error.text = ScriptLocalization.Get ("Start/RegisterInProgress");
			ConnexionButton.SetState (UIButtonColor.State.Disabled, true);
			RegisterButton.SetState (UIButtonColor.State.Disabled, true);
			ConnexionButton.GetComponent<BoxCollider> ().enabled = false;
			RegisterButton.GetComponent<BoxCollider> ().enabled = false;
			loadingIndicator.GetComponent<TweenScale> ().PlayForward ();

			if (PlayerPrefs.HasKey ("SpeedAvailable") && PlayerPrefs.GetString ("SpeedAvailable").Equals ("1")) {
				PopupServerChoice.PlayForward ();
			} else {
				SelectMode ("Classic");
			}
		} else {
			loadingIndicator.GetComponent<TweenScale> ().PlayForward ();
			error.color = API_AM_Info._neutralFigureColor;
			error.text = ScriptLocalization.Get ("Start/RegisterInProgress");
			AM.API.User.RequestServerList ();
			AM.API.User.OnServerListGot -= User_OnServerListGot;
			AM.API.User.OnServerListGot += User_OnServerListGot;
			AM.API.User.OnServerListFailed -= User_OnServerListFailed;
			AM.API.User.OnServerListFailed += User_OnServerListFailed;
			PopupNoServer.transform.Find ("Buttons").gameObject.SetActive (true);
			PopupNoServer.transform.Find ("Loader").gameObject.SetActive (false);
		}

	}

	public void DisableSubscribe ()
	{
		error.text = string.Empty;
		loadingIndicator.GetComponent<TweenScale> ().PlayReverse ();
		ConnexionButton.SetState (UIButtonColor.State.Normal, true);
		RegisterButton.SetState (UIButtonColor.State.Normal, true);
		ConnexionButton.GetComponent<BoxCollider> ().enabled = true;
		RegisterButton.GetComponent<BoxCollider> ().enabled = true;
	}

	void User_OnServerListGot ()
	{
		PopupNoServer.PlayReverse ();
		SubscribeGame ();
	}

	private void User_OnServerListFailed ()
	{
		PopupNoServer.PlayForward ();
		PopupNoServer.transform.Find ("Buttons").gameObject.SetActive (true);
		PopupNoServer.transform.Find ("Loader").gameObject.SetActive (false);
		error.color = API_AM_Info._negativeFigureColor;
		error.text = ScriptLocalization.Get ("Start/NoServerFoundNotice");
	}

	public void ReloadServers ()
	{
		PopupNoServer.transform.Find ("Buttons").gameObject.SetActive (false);
		PopupNoServer.transform.Find ("Loader").gameObject.SetActive (true);
		AM.API.User.RequestServerList ();
	}

	public void SelectMode (string mode)
	{
		if (mode.ToUpper () == "SPEED") {
			API_AM_Info.IsSpeed = true;
		} else {
			API_AM_Info.IsSpeed = false;
		}
		PopupServerChoice.PlayReverse ();

		AM.API.User.OnSubscribeSuccess -= OnSubscribeSuccessFinished;
		AM.API.User.OnSubscribeFailed -= AM_API_User_OnSubscribeFailed;
		AM.API.User.OnSubscribeSuccess += OnSubscribeSuccessFinished;
		AM.API.User.OnSubscribeFailed += AM_API_User_OnSubscribeFailed;
		AM.API.User.RequestSubscribe ();
	}

	void AM_API_User_OnSubscribeFailed ()
	{
		loadingIndicator.GetComponent<TweenScale> ().PlayReverse ();
		ConnexionButton.SetState (UIButtonColor.State.Normal, true);
		RegisterButton.SetState (UIButtonColor.State.Normal, true);
		ConnexionButton.GetComponent<BoxCollider> ().enabled = true;
		RegisterButton.GetComponent<BoxCollider> ().enabled = true;
		error.color = API_AM_Info._negativeFigureColor;
		//Impossible de vous inscrire en ce moment, reesayez plus tard.
		error.text = ScriptLocalization.Get ("Start/LoaderPrefabFullScreen/Bot/Error18");
	}

	private void OnSubscribeSuccessFinished (BaseMessage node, string email, string password)
	{
		if (node.status == 1) {
			PlayerPrefs.SetString ("GUEST", "GUEST");
			OneSignal.SendTag ("Guest", "Guest");
			AM.API.User.Authenticate (email, password, "LOGIN AFTER SUBSCRIBE:" + email);
		} else {
			ConnexionButton.SetState (UIButtonColor.State.Normal, true);
			RegisterButton.SetState (UIButtonColor.State.Normal, true);
			ConnexionButton.GetComponent<BoxCollider> ().enabled = true;
			RegisterButton.GetComponent<BoxCollider> ().enabled = true;
			error.color = API_AM_Info._negativeFigureColor;
			//Impossible de vous inscrire en ce moment, reesayez plus tard.
			error.text = ScriptLocalization.Get ("Start/LoaderPrefabFullScreen/Bot/Error18");
		}
		AM.API.User.OnSubscribeSuccess -= OnSubscribeSuccessFinished;
	}

	public void DisplayLoginScreen ()
	{
		buttonsTweenScale.PlayForward ();
		loginScreenScaleTween.PlayForward ();
	}

	public void HideLoginScreen ()
	{
		loginScreenScaleTween.PlayReverse ();
		StartCoroutine (WaitBeforeDisplayButtons ());
	}

	IEnumerator WaitBeforeDisplayButtons ()
	{
		yield return new WaitForSeconds (1f);
		buttonsTweenScale.PlayReverse ();
	}

	IEnumerator ShouldDisplaySub ()
	{
		if (PlayerPrefs.HasKey ("LastServerInstruction")) {
			if (PlayerPrefs.GetString ("LastServerInstruction") == "YES") {
				sub.SetActive (true);
			} else {
				sub.SetActive (false);
			}
		} else {
			WWW bonus_GUI = new WWW (
				                "https://centrals.example/check_app.php?version=" +
				                API_AM_Info.VERSION_CODE + "&platform=" + Application.platform
			                );
		
			yield return bonus_GUI;
		
			if (string.IsNullOrEmpty (bonus_GUI.error)) {
				SimpleJSON.JSONNode node = null;
				try {
					node = SimpleJSON.JSON.Parse (bonus_GUI.text);
				} catch (System.Exception e) {
					Debug.Log ("Error Parsing JSON:" + e);
					PlayerPrefs.SetString ("LastServerInstruction", "NO");
					sub.SetActive (false);
				}
				if (node != null) {
					if (node ["maintenance"].Value == new string[] { "NO", "SALT_PLACEHOLDER" }.HashStringArray ()) {
						PlayerPrefs.SetString ("LastServerInstruction", "NO");
						sub.SetActive (false);
					} else if (node ["maintenance"].Value == new string[] { "YES", "SALT_PLACEHOLDER" }.HashStringArray ()) {
						PlayerPrefs.SetString ("LastServerInstruction", "YES");
						sub.SetActive (true);
					} else {
						PlayerPrefs.SetString ("LastServerInstruction", "NO");
						sub.SetActive (false);
					}
				}
			} else {
				PlayerPrefs.SetString ("LastServerInstruction", "NO");
				sub.SetActive (false);
			}
		}
	}

	public void ResetAccount (string text)
	{
		Debug.Log (text);
		if (text.ToUpper () != "RESET") {
			return;
		}
		AM.API.Account.OnAccountReset -= ResetAccountFinised;
		AM.API.User.OnBadConnection -= HandleOnBadConnectionResetAccount;
		AM.API.Account.OnAccountReset += ResetAccountFinised;
		AM.API.User.OnBadConnection += HandleOnBadConnectionResetAccount;
		AM.API.Account.ResetAccount ();
	}

	public void ResetAccountFinised (APIJSON.ACCOUNT.RESET.Reset reset)
	{
		if (reset.status == 0) {
			resetPopup.transform.Find ("Error").GetComponent<UILabel> ().text = !string.IsNullOrEmpty (reset.fullErrorMessage) ? reset.fullErrorMessage : reset.message;
			AM.API.Account.OnAccountReset -= ResetAccountFinised;
			AM.API.User.OnBadConnection -= HandleOnBadConnectionResetAccount;
		} else {
			BugHandler.instance.CloseResetCompanyPanel ();
			if (CompanyInfoUpdater.instance == null) {
				API_AM_Info.loggingOut = false;
			} else if (CompanyInfoUpdater.instance.gameObject == null) {
				API_AM_Info.loggingOut = false;
			}

			if (BugHandler.instance.opened) {
				BugHandler.instance.OpenbugSubmitter ();
			}

			PlayerPrefs.DeleteKey ("GUEST");
			OneSignal.DeleteTag ("Guest");
			PlayerPrefs.DeleteKey ("TutoAirlineID");
			PlayerPrefs.DeleteKey ("LastIDAsked");
			PlayerPrefs.DeleteKey ("MailChanged");
			PlayerPrefs.DeleteKey ("PasswordChanged");
			PlayerPrefs.DeleteKey ("LastConnexionGazette");
			PlayerPrefs.DeleteKey ("FirstTimeAgenda");
			PlayerPrefs.DeleteKey ("AvionNewHub");
			PlayerPrefs.DeleteKey ("HubJSONSave");
			PlayerPrefs.DeleteKey ("lastEventNodeTuto");
			PlayerPrefs.DeleteKey ("lastEventServerDateTuto");
			PlayerPrefs.DeleteKey ("TutoPlanningDisplayed");

			PlayerPrefs.DeleteKey (API_AM_Info._id_player + "_LastConnexionGazette");
			PlayerPrefs.DeleteKey (API_AM_Info._id_player + "_LastConnexion");

			BugHandler.instance.resetCompany.SetActive (false);
			BugHandler.instance.deconnexion.SetActive (false);
			BugHandler.instance.profil.SetActive (false);
			BugHandler.instance.gestionDuCompte.SetActive (false);
			BugHandler.instance.planeDisabler.SetActive (false);
			BugHandler.instance.videoWeb.SetActive (false);
			StartCoroutine (UpdateBugHandlerContenu (false));

			ConnexionButton.SetState (UIButtonColor.State.Normal, true);
			ConnexionButton.GetComponent<BoxCollider> ().enabled = true;
			RegisterButton.SetState (UIButtonColor.State.Normal, true);
			RegisterButton.GetComponent<BoxCollider> ().enabled = true;

			AM.SendEvent ("Logout");
			AM.API.User.UnregisterPushToken ();
			API_AM_Info.enableFlash = false;

			login.GetComponent<UIWidget> ().alpha = 1f;
			login.GetComponent<UIWidget> ().MarkAsChanged ();
			login.GetComponent<Collider> ().enabled = true;
			password.GetComponent<UIInput> ().value = string.Empty;
			password.GetComponent<UIWidget> ().alpha = 1f;
			password.GetComponent<Collider> ().enabled = true;
			playButton.GetComponent<UIWidget> ().alpha = 1f;
			playButton.GetComponent<Collider> ().enabled = true;

			Debug.Log ("SETTING ALPHA OF ROOTPANEL");
			startAlphaTween.GetComponent<UIPanel> ().alpha = 0f;
			startRoot.SetActive (true);
			startAlphaTween.GetComponent<UIPanel> ().alpha = 0f;
			startAlphaTween.ResetToBeginning ();
			startAlphaTween.PlayReverse ();

			loginButton.GetComponent<TweenScale> ().enabled = false;
			loginButton.GetComponent<TweenScale> ().ResetToBeginning ();

			error.text = ScriptLocalization.Get ("Start/LoaderPrefabFullScreen/Bot/Error20");

			if (API_AM_Info.luggageGift != null) {
				DestroyImmediate (API_AM_Info.luggageGift);
			}

			AM.API.Account.OnAccountReset -= ResetAccountFinised;
			AM.API.User.OnBadConnection -= HandleOnBadConnectionResetAccount;

			HandleTutoOut ();
			StartCoroutine (DisableGameAndLoad ());
		}
	}

	void HandleOnBadConnectionResetAccount ()
	{
		ErrorHandler errorH = MainRouter.ErrorHandler;
		Hashtable param = new Hashtable ();
		param.Add ("Request", "ResetAccount");
		AM.API.User.OnBadConnection -= HandleOnBadConnectionResetAccount;
		errorH.OpenError (param);
	}

	IEnumerator DisableGameAndLoad ()
	{
		startRoot.SetActive (true);
		startAlphaTween.ResetToBeginning ();
		startAlphaTween.PlayReverse ();
		yield return new WaitForSeconds (startAlphaTween.duration);
		menuRoot.SetActive (false);
		Load ();
	}

	void LocalizeEvent ()
	{
		login.GetComponent<UIInput> ().value = ScriptLocalization.Get ("Start/Background/Login");
		login.GetComponentInChildren<UILabel> ().text = ScriptLocalization.Get ("Start/Background/Login");
	}
}
