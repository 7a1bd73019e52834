/*
 * Drives the startup loading screen: when enabled it loads the main scene additively while a gauge
 * shows progress, then waits for asset bundle initialization and atlas loading before logging the
 * elapsed time and starting the connection. The bundle coroutine, started from Start, reports
 * completion only through the static BundleInitialized flag, which the scene coroutine polls.
 * Other code reports progress and toggles icons through the static Instance, and removes the
 * loading scene by fading it out.
 */
using System;
using System.Collections;
using AssetBundles;
using DG.Tweening;
using Firebase.Analytics;
using Firebase.Crashlytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Exception = System.Exception;
public class LoadingScreen : MonoBehaviour
{
    private const int LoadingSceneBuildIndex = 0;
    private const int MainSceneBuildIndex = 1;

    private const float MaxLoadingPercentage = 0.75f;

    public static LoadingScreen Instance;
    private Texture2D texture2D;
    public                  UIPanel RootPanel;
    public                  UIGauge LoadingProgress;

    private bool  _loadingOk;
    private float _loadingValue;
    private bool  _resized;

    public static bool BundleInitialized = false;

    [SerializeField] private GameObject _tycoonSubTitleIcon;
    [SerializeField] private GameObject _proSubTitleIcon;
    private LoadingHelpSwitcher _loadingHelpSwitcher;

    void Awake()
    {
        // Keeps the first instance; a later one removes only its own component, not its
        // GameObject, and leaves Instance unchanged.
        if (Instance != null)
        {
            DestroyImmediate(this);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        _loadingHelpSwitcher = GetComponent<LoadingHelpSwitcher>();
        GameAnalyticsSDK.GameAnalytics.Initialize();
        ForceDeviceInTabletsResolutionModeIfNeeded();
        InitializeICloudIfNeeded();
        // OnEnable runs before Start, so LoadMainScene is already running and polls
        // BundleInitialized until this coroutine sets it.
        StartCoroutine(InitializeAssetBundle(this));
    }

    private void ForceDeviceInTabletsResolutionModeIfNeeded()
    {
        // Matches by substring of the device model; several matches only repeat the same windowed
        // 2048x1536 call.
        foreach (string tablet in Constants.ForcedTablet)
        {
            if (SystemInfo.deviceModel.Contains(tablet))
            {
                _resized = true;
                Screen.SetResolution(2048, 1536, false);
            }
        }
    }

    private void InitializeICloudIfNeeded()
    {
    }

    public static IEnumerator InitializeAssetBundle(MonoBehaviour behaviour)
    {
        // Clears cached bundles when no version is stored or the stored one differs from the
        // expected string, then records the version so the clear happens once per change.
        if (!SettingsPlayerPrefs.HasAssetBundleVersionKey || SettingsPlayerPrefs.AssetBundleVersion != "V_3_00_60")
        {
            Caching.ClearCache();
            SettingsPlayerPrefs.UpdateAssetBundleVersion();
        }

        // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
        AssetBundleManager.SetSourceAssetBundleURL("/AssetBundles/");
        var request = AssetBundleManager.Initialize();
        if (request != null)
        {
            yield return behaviour.StartCoroutine(request);
        }
        else
        {
            // A null request is only logged; the flag below is still set, so loading continues
            // without the manifest.
            Crashlytics.LogException(new AssetBundleCustomException("Initialize request of AssetBundleManager is null", null));
        }

        BundleInitialized = true;
    }

    private void OnEnable()
    {

        // The stored key limits this event to the first enable on which the key is absent.
        if (!TrackingConstants.HasStep1TrackingKey)
        {
            AMTools.AnalyticsTrackEvent("step1_splashscreen_1");
            TrackingConstants.SetStep1TrackingKey();
        }

        StartCoroutine(LoadMainScene());
    }

    private void MaybeLoadIOSSave() { }

    private IEnumerator LoadMainScene(string defaultLogin = "", string defaultPassword = "")
    {
        float loadingTime = Time.time;
        yield return new WaitForSeconds(0.5f);

        var sceneLoading = SceneManager.LoadSceneAsync(MainSceneBuildIndex, LoadSceneMode.Additive);

        while (!sceneLoading.isDone)
        {
            // Each frame halves the gap to the load progress and then scales by 0.75, e.g. from 0
            // with progress 0.9: (0+0.9)/2*0.75 = 0.3375, next frame (0.3375+0.9)/2*0.75 ≈ 0.464.
            _loadingValue = Mathf.Lerp(_loadingValue, sceneLoading.progress, 0.5f) * MaxLoadingPercentage;
            FillLoadingGauge();
            yield return null;
        }

        while (!BundleInitialized)
        {
            yield return null;
        }

        // Each fixed step is followed by a one-frame yield so the gauge redraws before the next
        // wait; 0.7125 shows as 71% because the text truncates.
        _loadingValue = 0.7125f;
        FillLoadingGauge();
        yield return null;

        while (!RefAtlasTool.AreAllAtlasLoaded)
        {
            yield return null;
        }

        _loadingValue = MaxLoadingPercentage;
        FillLoadingGauge();
        yield return null;


        // The time difference is in seconds and includes the initial 0.5 s delay and every wait
        // above.
        FirebaseAnalytics.LogEvent("Game_Loading",
                                   new Parameter("time", (double)(Time.time - loadingTime)));

        _loadingValue = 0.77f;
        FillLoadingGauge();
        yield return null;


        Connection.Connect(defaultLogin, defaultPassword);
    }


    private void FillLoadingGauge()
    {
        FillLoadingGauge(_loadingValue, (int)(_loadingValue * 100) + "%");
    }

    private void FillLoadingGauge(float loadingValue, string loadingText)
    {
        LoadingProgress.SetGaugeFill(loadingValue, loadingText, true);
    }

    public static void UpdateLoadingInfo(float loadingValue, string loadingText)
    {
        // Does nothing when no instance exists or it was destroyed, since a Unity object converts
        // to false then.
        if (!Instance) return;
        Instance._loadingValue = loadingValue;
        Instance.FillLoadingGauge();
        Instance.UpdateLoadingText(loadingText);
    }

    private void UpdateLoadingText(string loadingText)
    {
        _loadingHelpSwitcher.SetText(loadingText);
    }

    private void OnDisable()
    {
        texture2D = null;
        Resources.UnloadAsset(texture2D);
        GC.Collect();
    }

    public void FadeOutDestroyLoadingScene()
    {
        DOTween.To(x =>
        {
            RootPanel.alpha = x;
        }, 1, 0, 0.2f)
               .OnComplete(() =>
                {
                    // Unloads only build index 0; the main scene was loaded additively, so it
                    // stays.
                    SceneManager.UnloadSceneAsync(LoadingSceneBuildIndex);
                });
    }

    public static void SetIconMode(bool isTycoon)
    {
        if (!Instance) return;
        Instance._tycoonSubTitleIcon.SetActive(isTycoon);
        Instance._proSubTitleIcon.SetActive(!isTycoon);
    }
}
