/*
 * Serializable inspector record for one popup: its name, a flag for opening during the tutorial,
 * its prefab and live instance, and asset-bundle loading data.
 */
using UnityEngine;

[System.Serializable]
public class AMPopupData
{
    [Header("Datas")]
    public string name;
    public bool canOpenInTuto;
	[HideInInspector]
	public GameObject popupPrefab;
	[HideInInspector]
	public GameObject popupObject;

	[Header("Asset Bundle")]
	public string assetBundleName;
	public AssetBundles.AssetData assetsData;
	[HideInInspector]
	public AssetBundles.AssetBundleOperationsLoaded assetBundle;
}
