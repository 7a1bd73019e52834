/*
 * Loads a replacement atlas font from an asset bundle once the loading screen reports bundles
 * initialized, and counts loaded fonts in shared static state. Each load sets
 * referenceFont.replacement to the UIFont on the first listed asset and bumps NbFontLoaded.
 * Reaching maxFont (3) sets isAllAtlasLoaded, which AssetBundledFont waits on.
 */
using AssetBundles;
using System.Collections;
using UnityEngine;

public class RefAtlasFont : MonoBehaviour
{
    public string slug;

    public UIFont referenceFont;

    public bool keepLoaded = false;

    AssetBundleOperationsLoaded assetBundle;

    [Header("Asset Bundle")]
    public string assetBundleName;
    public AssetData[] assetDatas;

    private static int nbFontLoaded = 0;
    private static int maxFont = 3;

    public static bool isAllAtlasLoaded = false;

    public static int NbFontLoaded
    {
        get => nbFontLoaded;
        set
        {
            // The assigned value is ignored; each set, as from ++NbFontLoaded, adds exactly one.
            ++nbFontLoaded;
            if (nbFontLoaded >= RefAtlasFont.maxFont)
            {
                RefAtlasFont.isAllAtlasLoaded = true;
            }
        }
    }

    IEnumerator LoadAssetBundle()
    {
        assetBundle = AssetBundleManager.LoadAssetBundleAsync(assetBundleName, assetDatas);
        yield return StartCoroutine(assetBundle);
        referenceFont.replacement = assetBundle.GetAsset<GameObject>(assetDatas[0].name).GetComponent<UIFont>();
        ++NbFontLoaded;
    }

    IEnumerator AwakeRoutine()
    {
        while (!LoadingScreen.BundleInitialized)
        {
            yield return null;
        }
        StartCoroutine(LoadAssetBundle());
        yield break;
    }

    void Awake()
    {
        if (keepLoaded && this != null)
        {
            DontDestroyOnLoad(transform.parent.gameObject);
        }
        RefAtlasFont[] res = GameObject.FindObjectsOfType<RefAtlasFont>();
        foreach (RefAtlasFont t in res)
        {
            // This object destroys itself before loading when another instance shares its slug.
            if (t.slug == slug && t != this)
            {
                DestroyImmediate(gameObject);
                return;
            }
        }

        StartCoroutine(AwakeRoutine());
    }
}
