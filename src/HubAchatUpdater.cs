/*
 * Starts the hub-buying flow on the map. BuyHub runs a coroutine that shows a loading indicator
 * and loads the asset bundle in the hd or sd variant. It then takes the warning panel prefab and
 * the helper prefab from that bundle. Players with fewer than 3 stars first get the warning panel,
 * whose two buttons either go on to pick a continent or open the line-buying popup. Picking a
 * continent opens the planisphere buttons and shows the helper with a return button. A chosen
 * country opens the country popup with its slug, while the return button undoes the planisphere
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using I2.Loc;
using UnityEngine;

public class HubAchatUpdater : MonoBehaviour {

	public GameObject PrefabLoading;
	LoadingIndicator indicator;

	GameObject warningPopupPrefab;
	GameObject womanPrefab;

	GameObject warningPopup;
	GameObject woman;


	[Header("Asset Bundle")]
	public string                               assetBundleName;
	public AssetData[]                     assetsData;

	AssetBundleOperationsLoaded assetBundle;

	private IEnumerator LoadAssetBundle()
	{
		// The variant must be set before the load so that the matching hd or sd bundle is fetched.
		AssetBundleManager.ActiveVariants = new [] { AMTools.isHD ? "hd" : "sd" };
		assetBundle = AssetBundleManager.LoadAssetBundleAsync(assetBundleName, assetsData);
		yield return StartCoroutine(assetBundle);
		
		warningPopupPrefab = assetBundle.GetAsset<GameObject>("HubWarningPanel");
		womanPrefab = assetBundle.GetAsset<GameObject>("WaitingRatingHubAchat");
	}

	private IEnumerator Initialize()
	{
		if(indicator == null)
		{
			indicator =  AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1.0f, 11000);
		}

		yield return StartCoroutine(LoadAssetBundle());

		BugHandler.SetCurrentPosition("Achat de Hub(Carte)");

		Debug.Log("SelectHubToBuy");
		// With at least 3 stars the warning is skipped. The indicator is removed right after the
		// panel or the map appears, not after the player chooses.
		if(API_AM_Info.NbStars < 3)
		{
			warningPopup = NGUITools.AddChild(GetComponentInChildren<UICamera>().gameObject, warningPopupPrefab);

			EventDelegate.Add(warningPopup.transform.Find("LeftSide/BuyHubButton").GetComponent<UIEventTrigger>().onClick, delegate() {
				CloseWarningPanel(SelectContinent);
			});

			EventDelegate.Add(warningPopup.transform.Find("RightSide/BuyLineButton").GetComponent<UIEventTrigger>().onClick, delegate() {
				CloseWarningPanel(delegate() {
					AMPopupManager.instance.OpenPopup("Ligne Achat", false);
				});
			});
		}
		else
		{
			SelectContinent();
		}

		if(indicator)
		{
			AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
		}
	}

	public void BuyHub()
	{
		StartCoroutine(Initialize());
	}

	private void CloseWarningPanel(Action action)
	{
		StartCoroutine(CloseWarningPanelRoutine(action));
	}

	/// <summary>
	/// Plays the scale tween backwards and waits for its duration so the panel shrinks before it is
	/// destroyed. Only after that does it run the chosen next step.
	/// </summary>
	private IEnumerator CloseWarningPanelRoutine(Action action)
	{
		warningPopup.GetComponent<TweenScale>().PlayReverse();
		
		yield return new WaitForSeconds(warningPopup.GetComponent<TweenScale>().duration);
		
		Destroy(warningPopup);

		action.Invoke();
	}

	private void SelectContinent()
	{
		MainRouter.Bars.PlayTweenForward();


		
		// The planisphere buttons call SelectCountry by name through this delegate, so the string
		// must match that public method's name.
		EventDelegate delegateAction = new EventDelegate(this, "SelectCountry");
		PlanisphereButtonManager.OpenButton(delegateAction);

		woman = NGUITools.AddChild(GetComponentInChildren<UICamera>().gameObject, womanPrefab);

		woman.transform.Find("Woman/Sprite/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatLigne/Woman/Label2");
		woman.transform.Find("Woman/Sprite/Timer").GetComponent<UILabel>().text = string.Empty;
		
		// HD doubles every size: a font of 52 instead of 26, a label offset of (84, 12) instead of
		// (42, 6), and a helper y of -400 instead of -200.
		woman.transform.Find("Woman/Sprite/Label").GetComponent<UILabel>().fontSize = AMTools.isHD ? 52 : 26;
		
		woman.transform.Find("Woman/Sprite/Label").localPosition = new Vector3(AMTools.isHD ? 84 : 42, AMTools.isHD ? 12 : 6, 0);

		woman.transform.localPosition = new Vector3(0, AMTools.isHD ? -400 : -200, 0);

		EventDelegate.Add(woman.transform.Find("Woman/ReturnButton").GetComponent<UIEventTrigger>().onClick, ReturnFromPlanisphereMenu);

		woman.SetActive(true);

		StartCoroutine(DesactivateTextureHD());

		Zoom.SetZoom(1);
	}

	public void SelectCountry(string name)
	{
		Debug.Log("SLUG : " + name);

		// The helper is only hidden here, while ReturnFromPlanisphereMenu destroys it.
		woman.SetActive(false);

		PlanisphereButtonManager.CloseButton();

		Hashtable hash = new Hashtable();
		hash.Add("slug", name);

		AMPopupManager.instance.OpenPopupWithParams("Hub Achat Country", hash, false);
	}


	/// <summary>
	/// Waits a short moment before turning off the TextureHD component on the helper sprite, so the
	/// spawned object runs its first frame before the change.
	/// </summary>
	private IEnumerator DesactivateTextureHD()
	{
		yield return new WaitForSeconds(0.01f);
		woman.transform.Find("Woman/Sprite").GetComponent<TextureHD>().enabled = false;
	}

	private void ReturnFromPlanisphereMenu()
	{
		woman.SetActive(false);
		Destroy(woman);

		PlanisphereButtonManager.CloseButton();

		MainRouter.Bars.PlayTweenReverse(false);
	}
}
