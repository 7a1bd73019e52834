/*
 * Keeps a stack of popups loaded from asset bundles and drives their slide animations and
 * teardown; the last entry of popupOpenList is the visible popup. Open requests are serialised by
 * tickets. A request that arrives while a popup is moving, or while another request is pending,
 * waits in WaitTickerNumber until currentTicket reaches its number, and CreatePopup advances
 * currentTicket when it finishes. Opening slides the current top left and then either resets it or
 * closes everything. Closing slides the top right, unloads its bundle, destroys it and brings the
 * next popup back to the middle. The shared flags popupMoving and destroyingAll block new opens
 * and closes while a tween or bulk close runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;

/// <summary>
/// Direction of a slide in MovePopup: LEFT calls GoBackward and hides the panel afterwards, MIDDLE
/// calls GoMiddle, RIGHT calls GoForward.
/// </summary>
public enum AMPopupMovement
{
	LEFT,
	MIDDLE,
	RIGHT
}

public partial class AMPopupManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake only; the static open and close methods all go through it.
	/// </summary>
	public static AMPopupManager instance = null;
	/// <summary>
	/// True when no manager exists yet, or when the top popup has the FOREGROUND position; an empty
	/// stack or a non-foreground top gives false.
	/// </summary>
	public static bool isPopupOpen
	{
		get
		{
			if (instance == null)
				return true;
			
			if (instance.popupOpenList.Count > 0 && instance.popupOpenList[instance.popupOpenList.Count - 1].popupObject.GetComponent<AMPopup>().PopupPosition == AMPopup.Position.FOREGROUND)
				return true;

			return false;
		}
	}

	public GameObject prefabLoading;
	
	private LoadingIndicator indicator;
	
	public List<AMPopupData> popupList;
	/// <summary>
	/// Open popups in stacking order; the last entry is the one on screen, and it is the one
	/// MovePopup and the no-argument destroy routines act on.
	/// </summary>
	[HideInInspector] public List<AMPopupData> popupOpenList;

	/// <summary>
	/// True while a slide tween runs, or for the whole of a bulk close; open requests queue and
	/// close requests are ignored while it is set.
	/// </summary>
	private bool popupMoving = false;
	/// <summary>
	/// Set during bulk closes so MovePopup leaves popupMoving alone and the destroy routines skip
	/// restarting each newly uncovered popup.
	/// </summary>
	private bool destroyingAll = false;

	/// <summary>
	/// Stays true while a bulk close runs ahead of opening a new popup, so emptying the stack does
	/// not play the bars' reverse tween.
	/// </summary>
	private bool openAfterDestroy = false;

	/// <summary>
	/// ticketGiven is the next number to hand out and currentTicket is the number allowed to
	/// proceed; the two are equal when no request is pending.
	/// </summary>
	private int ticketGiven = 1;
	private int currentTicket = 1;

	private bool isCreating = false;
	/// <summary>
	/// Name of the popup whose creation is in progress, used to drop duplicate open requests before
	/// that popup reaches popupOpenList.
	/// </summary>
	private string currentPopupCreationName;

	public static bool isChosingContinent = false;

	#region INIT
	
	void Awake()
	{
		if (instance == null)
			instance = this;
		
		popupOpenList = new List<AMPopupData>();
	}

	/// <summary>
	/// Finds a configured popup by name and returns the first match or null; GetPopup instead
	/// returns the last match and logs an error.
	/// </summary>
	public AMPopupData this[string name]
	{
		get
		{
			for (int i = 0; i < popupList.Count; i++)
			{
				if (popupList[i].name == name)
					return popupList[i];
			}
			
			return null;
		}
	}

	public void OpenPopup(string name, bool closeAllBefore = false)
	{
		// A popup that is already open or is being created is ignored.
		if (GetLoadedPopup(name) != null || name == currentPopupCreationName)
			return;

		// Runs at once only when nothing is moving and no earlier ticket is pending. Example: with
		// both counters at 1, opening A makes ticketGiven 2. Opening B before A finishes queues B
		// with ticket 2 and makes ticketGiven 3. A's CreatePopup then raises currentTicket to 2,
		// which releases B.
		if (!popupMoving && ticketGiven == currentTicket)
		{
			AMPopupData popup = GetPopup(name);

			// A popup barred in the tutorial returns before a ticket is taken, so the counters
			// stay equal.
			if (!popup.canOpenInTuto && API_AM_Info._isInTuto)
				return;

			ticketGiven++;
			
			currentPopupCreationName = name;

			// The bars tween forward only when the first popup opens.
			if (popupOpenList.Count == 0)
				MainRouter.Bars.PlayTweenForward();
			
			StartCoroutine(CreatePopup(popup, closeAllBefore));
		}
		else
		{
			StartCoroutine(WaitTickerNumber(ticketGiven, name));
			ticketGiven++;
		}
	}

	public void OpenPopupWithParams(string name, Hashtable hash, bool closeAllBefore = false)
	{
		// Params sent to a popup that is already open reinitialise it in place; a popup still
		// being created ignores them.
		if (GetLoadedPopup(name) != null || name == currentPopupCreationName)
		{
			if (GetLoadedPopup(name) != null)
				GetLoadedPopup(name).popupObject.GetComponent<AMPopup>().InitWithParams(hash);
			return;
		}
		
		if (!popupMoving && ticketGiven == currentTicket)
		{
			AMPopupData popup = GetPopup(name);
			
			if (!popup.canOpenInTuto && API_AM_Info._isInTuto)
				return;
			
			ticketGiven++;
			
			currentPopupCreationName = name;
			
			if (popupOpenList.Count == 0)
				MainRouter.Bars.PlayTweenForward();
			
			StartCoroutine(CreatePopup(popup, closeAllBefore, hash));
		}
		else
		{
			StartCoroutine(WaitTickerNumber(ticketGiven, name, hash));
			ticketGiven++;
		}
	}

	private IEnumerator LoadPopupAssetBundle(AMPopupData popup)
	{
		// Picks the hd or sd variant before loading so the bundle manager resolves the matching
		// bundle.
		AssetBundleManager.ActiveVariants = new string[] { AMTools.isHD ? "hd" : "sd" };

		popup.assetBundle = AssetBundleManager.LoadAssetBundleAsync(popup.assetBundleName, popup.assetsData);
		yield return StartCoroutine(popup.assetBundle);
		
		// The prefab is the asset in the bundle named after assetsData.
		popup.popupPrefab = popup.assetBundle.GetAsset<GameObject>(popup.assetsData.name);
	}

	private IEnumerator CreatePopup(AMPopupData popup, bool closeAllBefore = false, Hashtable hash = null)
	{
		isCreating = true;

		if (indicator == null)
			indicator = AMTools.SpawnLoadingPrefab(prefabLoading, gameObject, 1f, 11000);
			
		// The current top slides left and ends hidden at alpha 0. It is then either reset and left
		// under the new popup, or, with closeAllBefore, the whole stack is closed with
		// openAfterDestroy set so the bars stay up.
		if (popupOpenList.Count > 0)
		{
			yield return StartCoroutine(MovePopup(AMPopupMovement.LEFT));
			
			if (closeAllBefore)
			{
				openAfterDestroy = true;
				yield return StartCoroutine(CloseAllPopupRoutine());
			}
			else
			{
				AMPopupData currentPopup = popupOpenList[popupOpenList.Count - 1];
				currentPopup.popupObject.GetComponent<AMPopup>().Reset();
			}
		}
		
		yield return StartCoroutine(LoadPopupAssetBundle(popup));
		
		// The popup is parented under the object holding the UICamera, then pushed so it becomes
		// the top for the MIDDLE slide below.
		popup.popupObject = NGUITools.AddChild(GetComponentInChildren<UICamera>().gameObject, popup.popupPrefab);
		popupOpenList.Add(popup);
		
		currentPopupCreationName = string.Empty;

		if (hash == null)
			popup.popupObject.GetComponent<AMPopup>().Init();
		else
			popup.popupObject.GetComponent<AMPopup>().InitWithParams(hash);

		Debug.Log("[AMPopupManager] Popup " + popup.name + " is created");

		if (indicator != null)
			AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
		
		yield return StartCoroutine(MovePopup(AMPopupMovement.MIDDLE));

		isCreating = false;

		// Advancing the ticket last releases the next queued WaitTickerNumber, so a queued open
		// starts only after this slide has finished.
		currentTicket++;
	}

	#endregion
	
	#region DESTROY OR CLOSE
	
	public static void ClosePopupWithoutDestroy()
	{
		instance.StartCoroutine(instance.ClosePopupWithoutDestroyRoutine());
	}

	/// <summary>
	/// Slides the top popup left and resets it but keeps it in the stack; OpenPopupNotDestroyed
	/// later restarts it and slides it back to the middle.
	/// </summary>
	private IEnumerator ClosePopupWithoutDestroyRoutine()
	{
		if (indicator == null)
			indicator = AMTools.SpawnLoadingPrefab(prefabLoading, gameObject, 1f, 11000);
		
		if (popupOpenList.Count > 0)
		{
			yield return StartCoroutine(MovePopup(AMPopupMovement.LEFT));

			AMPopupData currentPopup = popupOpenList[popupOpenList.Count - 1];
			currentPopup.popupObject.GetComponent<AMPopup>().Reset();
		}

		if (indicator != null)
			AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
	}

	public static void ClosePopupWithoutOpen()
	{
		instance.StartCoroutine(instance.ClosePopupWithoutOpenRoutine());
	}
	/// <summary>
	/// Removes the top popup like DestroyPopup, but does not restart the popup underneath or
	/// reverse the bars. It reads the top entry without checking the count, so at least one popup
	/// must be open.
	/// </summary>
	private IEnumerator ClosePopupWithoutOpenRoutine()
	{
		yield return StartCoroutine(MovePopup(AMPopupMovement.RIGHT));

		AMPopupData popup = popupOpenList[popupOpenList.Count - 1];
		popup.popupObject.GetComponent<AMPopup>().Close();
		
		popup.assetBundle = null;
		AssetBundleManager.UnloadAssetBundle(popup.assetBundleName);
		Resources.UnloadUnusedAssets();
		
		Object.Destroy(popup.popupObject);
		popupOpenList.Remove(popup);
		Debug.Log("[AMPopupManager] Popup " + popup.name + " is destroyed");
	}  
	
	public static void OpenPopupNotDestroyed()
	{
		instance.OpenPopupNotDestroyedRoutine();
	}
	private void OpenPopupNotDestroyedRoutine()
	{
		AMPopupData popup = popupOpenList[popupOpenList.Count - 1];
		popup.popupObject.GetComponent<AMPopup>().StartAfterReset();
		StartCoroutine(MovePopup(AMPopupMovement.MIDDLE));
	}
	
	/// <summary>
	/// The public close entry points do nothing while a tween or bulk close runs or when the stack
	/// is empty. They clear openAfterDestroy so that emptying the stack reverses the bars.
	/// </summary>
	public static void ClosePopup()
	{
		if (!instance.popupMoving && instance.popupOpenList.Count > 0)
		{
			instance.openAfterDestroy = false;
			instance.StartCoroutine(instance.DestroyPopup());
		}
	}

	public static void CloseTutoPopup()
	{
		if (!instance.popupMoving && instance.popupOpenList.Count > 0)
		{
			instance.openAfterDestroy = false;
			instance.StartCoroutine(instance.DestroyTutoPopup());
		}
	}
	public static void CloseTutoPopup(int nbr)
	{
		if (!instance.popupMoving && instance.popupOpenList.Count > 0)
		{
			instance.openAfterDestroy = false;
			instance.StartCoroutine(instance.CloseAllTutoPopupRoutine(nbr));
		}
	}
	public static void CloseAllPopup()
	{
		if (!instance.popupMoving && instance.popupOpenList.Count > 0)
		{
			instance.openAfterDestroy = false;
			instance.StartCoroutine(instance.CloseAllPopupRoutine());
		}
	}

	public static void CloseAllPopupWithoutAnimation(bool animateFirst)
	{
		if (!instance.popupMoving && instance.popupOpenList.Count > 0)
		{
			instance.openAfterDestroy = false;
			instance.StartCoroutine(instance.CloseAllPopupWithoutAnimationRoutine(animateFirst));
		}
	}
	
	public static void ClosePopup(int nbr)
	{
		if (!instance.popupMoving && instance.popupOpenList.Count > 0)
		{
			instance.openAfterDestroy = false;
			instance.StartCoroutine(instance.CloseAllPopupRoutine(nbr));
		}
	}

	public static void ClosePopup(string name)
	{
		AMPopupData popup = instance.GetPopup(name);

		if (popup != null && !instance.popupMoving && instance.popupOpenList.Contains(popup))
		{
			instance.openAfterDestroy = false;
			instance.StartCoroutine(instance.DestroyPopup(popup));
		}
	}
	
	/// <summary>
	/// Slides the top right, closes it, drops and unloads its bundle, destroys it and pops it.
	/// Outside a bulk close the newly uncovered popup is restarted, and it slides back to the
	/// middle either way. An empty stack reverses the bars unless a bulk close is running ahead of
	/// an open.
	/// </summary>
	private IEnumerator DestroyPopup()
	{
		yield return StartCoroutine(MovePopup(AMPopupMovement.RIGHT));
		
		AMPopupData popup = popupOpenList[popupOpenList.Count - 1];
		popup.popupObject.GetComponent<AMPopup>().Close();

		popup.assetBundle = null;
		AssetBundleManager.UnloadAssetBundle(popup.assetBundleName);
		Resources.UnloadUnusedAssets();
		
		Object.Destroy(popup.popupObject);
		popupOpenList.Remove(popup);

		if (popupOpenList.Count > 0)
		{
			if (!destroyingAll)
			{
				popup = popupOpenList[popupOpenList.Count - 1];
				popup.popupObject.GetComponent<AMPopup>().StartAfterReset();
			}

			StartCoroutine(MovePopup(AMPopupMovement.MIDDLE));
		}
		else if(!destroyingAll || !openAfterDestroy)
		{
			MainRouter.Bars.PlayTweenReverse(false);
		}
		
		Debug.Log("[AMPopupManager] Popup " + popup.name + " is destroyed");
	}

	/// <summary>
	/// Same sequence as DestroyPopup, except that the asset bundle is not unloaded and
	/// Resources.UnloadUnusedAssets is not called.
	/// </summary>
	private IEnumerator DestroyTutoPopup()
	{
		yield return StartCoroutine(MovePopup(AMPopupMovement.RIGHT));

		AMPopupData popup = popupOpenList[popupOpenList.Count - 1];
		popup.popupObject.GetComponent<AMPopup>().Close();
		
		popup.assetBundle = null;

		Object.Destroy(popup.popupObject);
		popupOpenList.Remove(popup);
		
		if (popupOpenList.Count > 0)
		{
			if (!destroyingAll)
			{
				popup = popupOpenList[popupOpenList.Count - 1];
				popup.popupObject.GetComponent<AMPopup>().StartAfterReset();
			}
			
			StartCoroutine(MovePopup(AMPopupMovement.MIDDLE));
		}
		else if(!destroyingAll || !openAfterDestroy)
		{
			MainRouter.Bars.PlayTweenReverse(false);
		}
		
		Debug.Log("[AMPopupManager] Popup " + popup.name + " is destroyed");
	}
	
	/// <summary>
	/// Closes a named popup that may lie anywhere in the stack. Only a popup on top slides out
	/// first, and an empty stack always reverses the bars, whatever openAfterDestroy holds.
	/// </summary>
	private IEnumerator DestroyPopup(AMPopupData popup)
	{
		if (popup == popupOpenList[popupOpenList.Count - 1])
		{
			yield return StartCoroutine(MovePopup(AMPopupMovement.RIGHT));
		}
		
		popup.popupObject.GetComponent<AMPopup>().Close();

		popup.assetBundle = null;
		AssetBundleManager.UnloadAssetBundle(popup.assetBundleName);
		Resources.UnloadUnusedAssets();
		
		Object.Destroy(popup.popupObject);
		popupOpenList.Remove(popup);

		if (popupOpenList.Count > 0)
		{
			if (!destroyingAll)
			{
				popup = popupOpenList[popupOpenList.Count - 1];
				popup.popupObject.GetComponent<AMPopup>().StartAfterReset();
			}
			
			StartCoroutine(MovePopup(AMPopupMovement.MIDDLE));
		}
		else
		{
			MainRouter.Bars.PlayTweenReverse(false);
		}
		
		Debug.Log("[AMPopupManager] Popup " + popup.name + " is destroyed");
	}

	/// <summary>
	/// Removes the top popup with no slide and does not move the next popup to the middle.
	/// </summary>
	private IEnumerator DestroyPopupWithoutAnimation()
	{
		AMPopupData popup = popupOpenList[popupOpenList.Count - 1];
		popup.popupObject.GetComponent<AMPopup>().Close();

		popup.assetBundle = null;
		AssetBundleManager.UnloadAssetBundle(popup.assetBundleName);
		Resources.UnloadUnusedAssets();
		
		Object.Destroy(popup.popupObject);

		// Object.Destroy takes effect at the end of the frame; waiting one frame means the entry
		// leaves the list only after its object is gone.
		yield return null;

		popupOpenList.Remove(popup);
		
		if (popupOpenList.Count > 0)
		{
			if (!destroyingAll)
			{
				popup = popupOpenList[popupOpenList.Count - 1];
				popup.popupObject.GetComponent<AMPopup>().StartAfterReset();
			}
		}
		else if(!destroyingAll || !openAfterDestroy)
		{
			MainRouter.Bars.PlayTweenReverse(false);
		}
		
		Debug.Log("[AMPopupManager] Popup " + popup.name + " is destroyed");
	}

	/// <summary>
	/// Animates only the top popup and waits the forward tween duration whatever the direction, so
	/// every slide takes that long.
	/// </summary>
	private IEnumerator MovePopup(AMPopupMovement move)
	{
		// During bulk closes the calling routine owns popupMoving, so it is neither set nor
		// cleared here.
		if (!destroyingAll)
			popupMoving = true;
		
		AMPopupData popup = popupOpenList[popupOpenList.Count - 1];
		
		if (move == AMPopupMovement.MIDDLE)
		{
			popup.popupObject.GetComponent<UIPanel>().alpha = 1;
			popup.popupObject.GetComponent<AMPopup>().GoMiddle();
		}
		else if (move == AMPopupMovement.LEFT)
		{
			popup.popupObject.GetComponent<AMPopup>().GoBackward();
		}
		else if (move == AMPopupMovement.RIGHT)
		{
			popup.popupObject.GetComponent<AMPopup>().GoForward();
		}

		yield return new WaitForSeconds(popup.popupObject.GetComponent<AMPopup>().GetMoveScript().GetForwardTweenDuration());

		if (move == AMPopupMovement.LEFT)
		{
			popup.popupObject.GetComponent<UIPanel>().alpha = 0;
		}

		if (!destroyingAll)
			popupMoving = false;
	}

	/// <summary>
	/// The count is read once, so the loop runs one DestroyPopup for each popup open at the start;
	/// i is only a counter. popupMoving stays true throughout, so public closes and new opens wait
	/// until the end.
	/// </summary>
	private IEnumerator CloseAllPopupRoutine()
	{
		destroyingAll = true;
		popupMoving = true;

		if (indicator == null)
			indicator = AMTools.SpawnLoadingPrefab(prefabLoading, gameObject, 1f, 11000);
		
		for (int i = popupOpenList.Count - 1; i >= 0; i--)
		{
			yield return StartCoroutine(DestroyPopup());
		}

		if (indicator != null)
			AMTools.DestroyIndicator(indicator.transform.parent.gameObject);

		popupMoving = false;
		destroyingAll = false;
	}

	private IEnumerator CloseAllPopupWithoutAnimationRoutine(bool animateFirst)
	{
		destroyingAll = true;
		popupMoving = true;

		if (indicator == null)
			indicator = AMTools.SpawnLoadingPrefab(prefabLoading, gameObject, 1f, 11000);
		
		for (int i = popupOpenList.Count - 1; i >= 0; i--)
		{
			// Only the first popup may get the slide; the rest are removed one frame apart without
			// animation.
			if (animateFirst)
			{
				animateFirst = false;
				yield return StartCoroutine(DestroyPopup());
			}
			else
			{
				yield return StartCoroutine(DestroyPopupWithoutAnimation());
			}
		}
		
		if (indicator != null)
			AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
		
		popupMoving = false;
		destroyingAll = false;
	}

	private IEnumerator CloseAllPopupRoutine(int nbr)
	{
		destroyingAll = true;
		popupMoving = true;

		if (indicator == null)
			indicator = AMTools.SpawnLoadingPrefab(prefabLoading, gameObject, 1f, 11000);
		
		// Closes the nbr topmost popups. Example: with 5 open and nbr 2, indexLastPopup is 2, so i
		// takes 4 and 3 and two popups close. nbr must not exceed the open count, since each pass
		// pops one entry; nbr 0 or less closes none.
		int indexLastPopup = popupOpenList.Count - 1 - nbr;
		
		for (int i = popupOpenList.Count - 1; i > indexLastPopup; i--)
		{
			yield return StartCoroutine(DestroyPopup());
		}

		if (indicator != null)
			AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
		
		popupMoving = false;
		destroyingAll = false;
	}

	/// <summary>
	/// Tutorial form of the routine above; it closes with DestroyTutoPopup, so bundles stay loaded.
	/// </summary>
	private IEnumerator CloseAllTutoPopupRoutine(int nbr)
	{
		destroyingAll = true;
		popupMoving = true;

		if (indicator == null)
			indicator = AMTools.SpawnLoadingPrefab(prefabLoading, gameObject, 1f, 11000);
		
		int indexLastPopup = popupOpenList.Count - 1 - nbr;
		
		for (int i = popupOpenList.Count - 1; i > indexLastPopup; i--)
		{
			yield return StartCoroutine(DestroyTutoPopup());
		}

		if (indicator != null)
			AMTools.DestroyIndicator(indicator.transform.parent.gameObject);
		
		popupMoving = false;
		destroyingAll = false;
	}

	#endregion

	#region PRIVATE METHODS
	
	private AMPopupData GetPopup(string name)
	{
		// Searches from the end, so with duplicate names the last configured entry wins; a missing
		// name logs an error and returns null.
		for (int i = popupList.Count - 1; i >= 0; i--)
		{
			if (popupList[i].name == name)
				return popupList[i];
		}

		Debug.LogError("Popup " + name + " doesn't exist.");
		return null;
	}

	/// <summary>
	/// Polls each frame until this request's ticket comes up. If the popup is by then open or
	/// barred in the tutorial, the request advances currentTicket itself so later requests are not
	/// stuck. Otherwise CreatePopup advances it when done.
	/// </summary>
	private IEnumerator WaitTickerNumber(int ticketNumber, string name, Hashtable hash = null)
	{
		while (ticketNumber != currentTicket)
			yield return null;
		
		AMPopupData popup = GetPopup(name);

		if (GetLoadedPopup(name) != null || (!popup.canOpenInTuto && API_AM_Info._isInTuto))
		{
			currentTicket++;
			yield break;
		}

		currentPopupCreationName = name;
		StartCoroutine(CreatePopup(popup, false, hash));
	}
	
	/// <summary>
	/// Searches the open stack from the top and returns null when the popup is not open.
	/// </summary>
	public AMPopupData GetLoadedPopup(string name)
	{
		for (int i = popupOpenList.Count - 1; i >= 0; i--)
		{
			if (popupOpenList[i].name == name)
				return popupOpenList[i];
		}
		
		return null;
	}

	#endregion
}
