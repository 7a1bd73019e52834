/*
 * Shows the line purchase celebration and offers three exits. The background closes all popups,
 * the planning button opens the hub agenda for the bought line, and the buy button opens the
 * aircraft buying popup. Pop starts the animations before storing the line id and hub, which works
 * because only click handlers read those values, and they run later. Every exit first runs
 * CloseWithoutFadeBars and waits just under the scale tween's duration before acting.
 */
using UnityEngine;
using System.Collections;
using System;
using APIJSON.HUBS;

public class BuyLineCongrats : CongratsAnimations
{
	public UIProgressBar[] 	objectsToAnimate;
	private string _lineId;
	private APIJSON.HUBS.Hubs _hub;

	private void Awake ()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
	}

	public void Pop(string id, APIJSON.HUBS.Hubs hub)
	{
		PopBase();
		StartAnimations();
		_lineId = id;
		_hub = hub;
		
	}
	
	public void Close()
	{
		AudioManager.Instance.StopSound("event:/Specials/installation_done");
		CloseWithoutFadeBars();
		
		StartCoroutine(WaitBeforeClosing(() =>
		                                 {			
			AMPopupManager.CloseAllPopup();
		}));
		
	}

	private IEnumerator WaitBeforeClosing(Action action)
	{
		yield return new WaitForSeconds(tweenScale.duration - 0.1f);
		action.Invoke ();
	}

	private void StartAnimations()
	{
		AnimateText(I2.Loc.ScriptLocalization.Get("Prefab/IllustrationAchatLigne/WaitingRating/Label"));

		for (int i = 0; i < objectsToAnimate.Length; i++)
		{
			// Bars fill from their current value to 1, each over its own random 30 to 60 seconds.
			iTween.ValueTo(objectsToAnimate[i].gameObject, iTween.Hash("from", objectsToAnimate[i].value, "to", 1.0f, "time", UnityEngine.Random.Range(30.0f, 60), "onupdate", "UpdateProgressBar"));
		}

		AudioManager.Instance.PlayOneShot("event:/Specials/installation_done");
		EventDelegate.Add(transform.Find ("Panel/WaitingRating/Woman/Sprite/BtnPlaning").GetComponent<UIEventTrigger>().onClick, Planning);
		EventDelegate.Add(transform.Find ("Panel/WaitingRating/Woman/Sprite/BtnBuy").GetComponent<UIEventTrigger>().onClick, Buy);
		EventDelegate.Add(transform.Find ("Panel").GetComponent<UIEventTrigger>().onClick, Close);
	}

	private void Planning()
	{
		CloseWithoutFadeBars();
		
		StartCoroutine(WaitBeforeClosing(()=>
         {
			GoToPlanning();
		}));


	}

	private void GoToPlanning()
	{
		Debug.Log("here");
		// The hub reaches the agenda popup through a shared JSON string in API_AM_Info, while the
		// line id goes in the popup's parameter table under the key "id".
		API_AM_Info.HubJSONSave = JsonUtility.ToJson(_hub);
		
		System.Collections.Hashtable h = new System.Collections.Hashtable();
		h.Add("id", _lineId);
		AMPopupManager.instance.OpenPopupWithParams("Hub Agenda", h);
		CloseWithoutFadeBars();
	}

	private void Buy()
	{
		CloseWithoutFadeBars();

		StartCoroutine(WaitBeforeClosing(()=>
		{
			AMPopupManager.instance.OpenPopup("Aircraft Buying");
		}));
	}

	private void LocalizeEvent()
	{
		transform.Find("Panel/WaitingRating/Woman/Sprite/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/IllustrationAchatLigne/WaitingRating/Label");
	}
	
	private void OnDestroy()
	{
		// Releases assets that are no longer referenced once this popup is gone, then drops the
		// localization handler.
		Resources.UnloadUnusedAssets();
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}
}
