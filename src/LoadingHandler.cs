using System;
using System.Collections;
using APIJSON.BFA_HUBS;
using APIJSON.BFA_MODEL;
using APIJSON.BFA_SKINS;
using APIJSON.LOADING;
using I2.Loc;
using UnityEngine;

// The root controller of the main scene: after a login it loads the account (loading/1, loading/2, the hubs and skins
// caches, the notifications, the airline) and leaves the start screen for the tutorial or the home page; it shows the
// launch screen when no one is signed in.
public class LoadingHandler : MonoBehaviour
{
	public static LoadingHandler Instance;

	public GameNotificationHandler gameNotificationHandler;

	[SerializeField] private GameObject _startObject;
	[SerializeField] private GameObject _menuRoot;

	[NonSerialized] public Loading1 loading1;

	public static HubsListResult Hubs { get; set; }
	public static SkinsListResult Skins { get; set; }
	public static ModelsListResult Models { get; set; } = new ModelsListResult { modelList = new Model[0] };

	public static event Action OnAmPlusStatusUpdated;

	// The server lets this airline freeze hubs (loading/1's line distance rules)
	public static bool IsHubFreezingAvailable
	{
		get { return Instance && Instance.loading1?.lineDistance != null && Instance.loading1.lineDistance.freezeEnabled; }
	}

	private const string GenericErrorKey = "Start/LoaderPrefabFullScreen/Bot/Error3";
	private Coroutine _loading;

	private void Awake()
	{
		if (Instance)
		{
			DestroyImmediate(this);
			return;
		}
		Instance = this;
	}

	private void Start()
	{
		if (SceneLoader.LoadingParameters["from"] != null)
		{
			EnableMenuRoot(false);
			RequestAllLoading(); // back from a mini-game's scene (QuitMiniGameHandler): the signed-in account's home page
			return;
		}
		if (!LaunchScreen.Instance)
		{
			LaunchScreenCreator.Instance.InstantiateLaunchScreen();
		}
		EnableMenuRoot(false);
	}

	public static void ClearBFA()
	{
		Hubs = null;
		Skins = null;
		Models = new ModelsListResult { modelList = new Model[0] };
	}

	public void EnableMenuRoot(bool enable)
	{
		_menuRoot.SetActive(enable);
	}

	// The start object shown again (a logout) shows the launch screen again, as at the start
	public void EnableStartObject(bool enable)
	{
		_startObject.SetActive(enable);
		if (enable && !LaunchScreen.Instance)
		{
			LaunchScreenCreator.Instance.InstantiateLaunchScreen();
		}
	}

	// No account signed in (or its login failed): the launch screen, with the message
	public void ShowLaunchScreenWithMessage(string message)
	{
		if (_loading != null)
		{
			StopCoroutine(_loading);
			_loading = null;
		}
		EnableMenuRoot(false);
		EnableStartObject(true);
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
		StartLoader.StaticKillLoading();
		FadeOutLoadingScene();
		LaunchScreen.Instance.SetMessage(message);
	}

	public void RequestAllLoading()
	{
		if (_loading != null)
		{
			StopCoroutine(_loading);
		}
		_loading = StartCoroutine(LoadAccount());
	}

	private IEnumerator LoadAccount()
	{
		Loading1 first = null;
		Loading2 second = null;
		APIJSON.GLOBAL.BaseMessage error = null;

		API_AM_LOADING.OnLoading1FinishedHandler onLoading1 = result => first = result;
		API_AM_LOADING.OnLoading1TimedOutOrUnknownErrorHandler onLoading1Error = result => error = result;
		AM.API.Loading.OnLoading1RequestFinished += onLoading1;
		AM.API.Loading.OnLoading1TimedOut += onLoading1Error;
		AM.API.Loading.RequestLoading1();
		yield return new WaitUntil(() => first != null || error != null);
		AM.API.Loading.OnLoading1RequestFinished -= onLoading1;
		AM.API.Loading.OnLoading1TimedOut -= onLoading1Error;
		if (error != null)
		{
			ShowLaunchScreenWithMessage(LocalizationManager.GetTermTranslation(GenericErrorKey));
			yield break;
		}
		loading1 = first;
		API_AM_Info.IsInTuto = first.stepTuto != null && first.stepTuto.status == 0;
		LoadingScreen.UpdateLoadingInfo(0.85f, LocalizationManager.GetTermTranslation("Start/LoaderPrefabFullScreen/Bot/Error1"));

		API_AM_LOADING.OnLoading2FinishedHandler onLoading2 = (l1, l2) => second = l2;
		API_AM_LOADING.OnLoading2TimeoutOrUnknownErrorHandler onLoading2Error = result => error = result;
		AM.API.Loading.OnLoading2RequestFinished += onLoading2;
		AM.API.Loading.OnLoading2Error += onLoading2Error;
		AM.API.Loading.RequestLoading2(first);
		yield return new WaitUntil(() => second != null || error != null);
		AM.API.Loading.OnLoading2RequestFinished -= onLoading2;
		AM.API.Loading.OnLoading2Error -= onLoading2Error;
		if (error != null)
		{
			ShowLaunchScreenWithMessage(LocalizationManager.GetTermTranslation(GenericErrorKey));
			yield break;
		}
		OnAmPlusStatusUpdated?.Invoke(); // loading/2 told the premium status (ResourcesUpdater.SaveResources kept it)
		if (ObjectiveManager.Instance != null && !AMTools.IsNullEmpty(second.agenda))
		{
			ObjectiveManager.Instance.OnAgendaObjectiveListRequestFinished(second.agenda); // the agenda's objectives (agenda/objectives answers the same shape)
		}

		yield return LoadBFA();
		LoadingScreen.UpdateLoadingInfo(0.95f, LocalizationManager.GetTermTranslation("Start/LoaderPrefabFullScreen/Bot/Error1"));

		gameNotificationHandler.isLoading = false; // a request of before the login belongs to no account
		gameNotificationHandler.Initialize();
		yield return WaitAtMost(() => gameNotificationHandler.isLoaded, API_Request.TIMEOUT);
		AirlineInfo.RefreshAirlineInfo(true);
		yield return WaitAtMost(() => AirlineInfo.AirlineProfileLoaded, API_Request.TIMEOUT);

		_loading = null;
		ShowTutorialOrHomePage();
	}

	// The hubs, skins and aircraft models of the account, kept for every screen (a failed request leaves its cache empty)
	private IEnumerator LoadBFA()
	{
		bool hubsDone = false, skinsDone = false, modelsDone = false;
		API_AM_HUBS.OnAllHubsOptimizedRequestFinishedHandler onHubs = result => { Hubs = result; hubsDone = true; };
		API_AM_SKINSSHOP.OnAllSkinsOptimizedFinishedHandler onSkins = result => { Skins = result; skinsDone = true; };
		API_AM_SKINSSHOP.OnAllSkinsOptimizedTimeoutOrUnknownErrorHandle onSkinsError = result => skinsDone = true;
		AM.API.Hubs.OnAllHubsOptimizedRequestFinished += onHubs;
		AM.API.SkinsShop.OnAllSkinsOptimizedRequestFinished += onSkins;
		AM.API.SkinsShop.OnAllSkinsOptimizedErrorHandler += onSkinsError;
		API_AM_AIRCRAFTS.OnAllModelsOptimizedRequestFinishedHandler onModels = result => { Models = result; modelsDone = true; };
		Action<APIJSON.GLOBAL.BaseMessage> onModelsError = result => modelsDone = true;
		AM.API.Aircrafts.OnAllModelsOptimizedRequestFinished += onModels;
		AM.API.Aircrafts.OnAllModelsOptimizedError += onModelsError;
		AM.API.Hubs.RequestAllHubsOptimized();
		AM.API.SkinsShop.RequestAllSkinsOptimized();
		AM.API.Aircrafts.RequestAllModelsOptimized();
		yield return WaitAtMost(() => hubsDone && skinsDone && modelsDone, API_Request.TIMEOUT + 1f);
		AM.API.Aircrafts.OnAllModelsOptimizedRequestFinished -= onModels;
		AM.API.Aircrafts.OnAllModelsOptimizedError -= onModelsError;
		AM.API.Hubs.OnAllHubsOptimizedRequestFinished -= onHubs;
		AM.API.SkinsShop.OnAllSkinsOptimizedRequestFinished -= onSkins;
		AM.API.SkinsShop.OnAllSkinsOptimizedErrorHandler -= onSkinsError;
	}

	private static IEnumerator WaitAtMost(Func<bool> done, float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (!done() && Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
	}

	private void ShowTutorialOrHomePage()
	{
		LoadingScreen.UpdateLoadingInfo(1f, "");
		EnableStartObject(false);
		EnableMenuRoot(true);
		LaunchScreenCreator.Instance.DestroyLaunchScreen();
		StartLoader.StaticKillLoading();
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
		FadeOutLoadingScene();
		AudioManager.Instance.StartMainTheme();
		API_AM_Info.IsInGame = true;
		FlightsInit.instance.InitFlights(); // the home map's planes (planning/current); once they are up, FlightsInit.Wait asks whether the luggage mini-game is open today

		if (API_AM_Info.IsInTuto)
		{
			PopupOpener.OpenTutoIntroduction(true);
			return;
		}
		HomePageLayoutManager.Display();
		WordOfTheDayReconnectionPopup.Instance.OpenFromTransitionToHomepage();
	}

	private static void FadeOutLoadingScene()
	{
		if (LoadingScreen.Instance)
		{
			LoadingScreen.Instance.FadeOutDestroyLoadingScene();
		}
	}
}
