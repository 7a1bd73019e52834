/*
 * Starts a scene directly when none of the audio, API or atlas singletons exist. It creates them
 * from prefabs, starts the asset bundle and GameAnalytics, and then connects through FakeLoad.
 */
using System.Collections;
using GameAnalyticsSDK;
using UnityEngine;

public class FakeGameStart : MonoBehaviour
{
    [SerializeField] private GameObject _audioManagerPrefab;
    [SerializeField] private GameObject _apiPrefab;

	[SerializeField] private GameObject _atlasSwitcherPrefab;

    private void Start()
    {
        // All three must be missing; if any one already exists, nothing is created and no
        // connection is made.
        if (AudioManager.Instance == null && AM.API_INSTANCE == null && AtlasesManager.Instance == null)
        {
            Instantiate(_audioManagerPrefab, Vector3.zero, Quaternion.identity);
            Instantiate(_apiPrefab, Vector3.zero, Quaternion.identity);
			Instantiate(_atlasSwitcherPrefab, Vector3.zero, Quaternion.identity);

            StartCoroutine(LoadingScreen.InitializeAssetBundle(this));
            // Game Analytics Initialization
            GameAnalytics.Initialize();
            StartCoroutine(FakeLoad());
        }
    }

    private static IEnumerator FakeLoad()
    {
        // Waits one frame at a time, first for the bundle and then for the atlases, before
        // Connection.Connect is called with empty strings.
        while (!LoadingScreen.BundleInitialized)
        {
            yield return null;
        }

        while (!RefAtlasTool.AreAllAtlasLoaded)
        {
            yield return null;
        }

        Connection.Connect("", "");
    }
}
