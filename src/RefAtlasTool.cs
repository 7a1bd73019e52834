using System.Collections;
using UnityEngine;

// On each UI atlas: counts the atlas as loaded once the asset bundles are initialized, so that the loading screen
// waits for every atlas that AtlasesManager started.
public class RefAtlasTool : MonoBehaviour
{
	private static int _maxAtlas;
	private static int _loadedAtlas;

	public static int MaxAtlas
	{
		set
		{
			_maxAtlas = value;
			_loadedAtlas = 0;
		}
	}

	public static bool AreAllAtlasLoaded { get { return _loadedAtlas >= _maxAtlas; } }

	public static bool isAllAtlasLoaded { get { return AreAllAtlasLoaded; } }

	public void StartLoading()
	{
		StartCoroutine(Load());
	}

	private IEnumerator Load()
	{
		while (!LoadingScreen.BundleInitialized)
		{
			yield return null;
		}
		_loadedAtlas++;
	}
}
