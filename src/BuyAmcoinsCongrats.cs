/*
 * Plays a purchase celebration whose sound and tray textures depend on a purchase kind number (1,
 * 2 or 3). It shows a localized message and keeps that message in sync with language changes. Pop
 * runs the shared CongratsAnimations opening and then StartAnimations. The overload that takes an
 * asset bundle also records it, so OnDestroy can unload it by name.
 */
using UnityEngine;
using AssetBundles;

public class BuyAmcoinsCongrats : CongratsAnimations
{
	public UITweener[] 	objectsToAnimate;
	public UITexture[] Tas;

	private AssetBundles.AssetBundleOperationsLoaded assetBundle;
	private string assetBundleName;
	/// <summary>
	/// Holds the event name last chosen in StartAnimations so Close can stop that same sound; kinds
	/// other than 1 to 3 leave the previous name in place.
	/// </summary>
	private string	currentSoundPlayed = string.Empty;

	public void Awake ()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
	}
	
	public void Pop(int i, AssetBundles.AssetBundleOperationsLoaded assetBundle, string assetBundleName)
	{
		PopBase();
		this.assetBundle = assetBundle;
		this.assetBundleName = assetBundleName;
		StartAnimations(i);
	}

	public void Pop(int i)
	{
		PopBase();
		StartAnimations(i);
	}

	public void Close()
	{
		AudioManager.Instance.StopSound(currentSoundPlayed);
		AMPopupManager.CloseAllPopup();
		CloseBase();
	}

	public void StartAnimations(int nbr)
	{
		Debug.Log("NBR PLS : " + nbr);

		if (nbr == 1)
		{
			currentSoundPlayed = "event:/Specials/anime_truck_amc";
		}
		else if (nbr == 2)
		{
			currentSoundPlayed = "event:/Specials/anime_truck_tc";
		}
		else if (nbr == 3)
		{
			currentSoundPlayed = "event:/Specials/anime_truck_pack";
		}

		AudioManager.Instance.PlayOneShot(currentSoundPlayed, 2.0f);

		// In the tutorial the message gets the tutorial coin amount appended, followed by padding
		// spaces.
		if (API_AM_Info._isInTuto) {
			AnimateText(I2.Loc.ScriptLocalization.Get("Popup/PopupTuto15/Label") + TutoElement14._amCoins + "       !");
		} else {
			AnimateText(I2.Loc.ScriptLocalization.Get("Popup/PopupTuto15/Label2"));
		}

		// Kind 2 swaps every Tas texture to the tas2 image and asks TextureHD to reload its
		// version; kind 3 swaps only Tas[1], so Tas needs at least two entries.
		if (nbr == 2) {
			foreach (UITexture t in Tas) {
				Debug.Log(t.name);
				t.mainTexture = Resources.Load("UITextureSD/tas2") as Texture2D;
				t.gameObject.GetComponent<TextureHD>().Reload();
			}
		}

		if (nbr == 3) {
			Tas[1].mainTexture = Resources.Load("UITextureSD/tas2") as Texture2D;
			Tas[1].gameObject.GetComponent<TextureHD>().Reload();
		}

		for (int i = 0; i < objectsToAnimate.Length; i++)
		{
			objectsToAnimate[i].PlayForward();
		}
	}
	
	private void OnDestroy()
	{
		// Unloading happens only when the bundle overload of Pop was used, but the localization
		// handler is removed either way.
		if (assetBundle != null)
		{
			assetBundle = null;
			AssetBundleManager.UnloadAssetBundle(assetBundleName);
			Resources.UnloadUnusedAssets();
		}
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}
	
	private void LocalizeEvent()
	{
		if(API_AM_Info._isInTuto)
		{
			// In the tutorial the amount is read from a TutoElement15 component on this same
			// object.
			transform.Find("Panel/WaitingRating/Woman/Sprite/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupTuto15/Label") + GetComponent<TutoElement15>()._amCoins + "       !";
		}
        else
        {
			transform.Find("Panel/WaitingRating/Woman/Sprite/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupTuto15/Label2");
        }
	}
}
