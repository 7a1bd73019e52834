// Members of the newer AMPopupManager that its callers use: 3- and 6-argument opens, the current popup, the back key,
// transition popups and CloseAllPopup with options.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class AMPopupManager
{
	// Where a popup stands on screen (the tutorial waits for "center" before going on).
	public enum PopupPosition
	{
		center
	}

	private readonly Dictionary<string, TransitionPopup> _transitionPopups = new Dictionary<string, TransitionPopup>();

	// withLoadingEnd: the full-screen loader shown while the popup was asked for ends once it stands in the middle.
	public void OpenPopup(string name, bool closeAllBefore, bool withLoadingEnd)
	{
		OpenPopup(name, closeAllBefore);
		if (withLoadingEnd)
		{
			StartCoroutine(EndLoadingWhenOpened(name));
		}
	}

	// skipToBackward is taken for the callers' sake: this manager always moves the popup below to the back.
	// withLoadingBegin/withLoadingEnd: the full-screen loader runs from the request until the popup stands in the middle.
	public void OpenPopupWithParams(string name, Hashtable hash, bool closeAllBefore, bool skipToBackward, bool withLoadingBegin, bool withLoadingEnd)
	{
		if (API_AM_Info._isInTuto && GetPopup(name) != null && !GetPopup(name).canOpenInTuto)
		{
			return;   // as OpenPopupWithParams does when it opens at once: a popup that cannot open in the tutorial does not, even when it waits its turn
		}
		if (withLoadingBegin && GetLoadedPopup(name) == null)
		{
			FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
		}
		TransitionPopup transition;
		if (_transitionPopups.TryGetValue(name, out transition) && transition != null && GetLoadedPopup(name) != null)
		{
			transition.InitWithParams(hash);
		}
		else
		{
			OpenPopupWithParams(name, hash, closeAllBefore);
		}
		if (withLoadingEnd || withLoadingBegin)
		{
			StartCoroutine(EndLoadingWhenOpened(name));
		}
	}

	private IEnumerator EndLoadingWhenOpened(string name)
	{
		float waited = 0f;
		while ((GetLoadedPopup(name) == null || isCreating || popupMoving) && waited < 30f)
		{
			waited += Time.deltaTime;
			yield return null;
		}
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
	}

	// The popup on top of the stack, or null on the home page.
	public AMPopup GetCurrentPopup()
	{
		if (popupOpenList == null || popupOpenList.Count == 0)
		{
			return null;
		}
		GameObject popupObject = popupOpenList[popupOpenList.Count - 1].popupObject;
		return popupObject != null ? popupObject.GetComponent<AMPopup>() : null;
	}

	// A transition popup (a popup made of categories) is kept by name: opening it again switches its category.
	public void RegisterTransitionPopup(TransitionPopup transitionPopup)
	{
		_transitionPopups[transitionPopup.popupName ?? transitionPopup.name] = transitionPopup;
	}

	// The back key / footer back button: the top micro popup first, then the top popup's own back behaviour.
	public static void BackButtonPressed()
	{
		if (MicroPopup.IsMicroPopupOpen)
		{
			MicroPopup.ReturnButtonUse();
			return;
		}
		if (instance == null)
		{
			return;
		}
		AMPopup current = instance.GetCurrentPopup();
		if (current != null && !instance.popupMoving)
		{
			current.ReturnButtonUse();
		}
	}

	// forceFade: a popup still moving does not stop the closing, it is waited for;
	// waitForAllOpening: the popups being opened are waited for first.
	public static void CloseAllPopup(bool forceFade = false, bool waitForAllOpening = false)
	{
		if (instance == null)
		{
			return;
		}
		if (waitForAllOpening || (forceFade && instance.popupMoving))
		{
			instance.StartCoroutine(instance.CloseAllWhenSettled(waitForAllOpening));
			return;
		}
		CloseAllPopup();
	}

	private IEnumerator CloseAllWhenSettled(bool waitForAllOpening)
	{
		while (popupMoving || (waitForAllOpening && (isCreating || ticketGiven != currentTicket)))
		{
			yield return null;
		}
		CloseAllPopup();
	}
}
