/*
 * Shows the hub purchase celebration: a localized message, progress bars filled slowly to full,
 * and a sound, with the label re-localized on language change. The background click and the close
 * sprite both run Close, and a separate button opens the plane acquisition popup. Each of these
 * waits almost the length of the scale tween, then destroys the hub purchase clone found under the
 * root's first child.
 */
using System;
using UnityEngine;
using System.Collections;
using APIJSON.HUBS;

public class BuyHubCongrats : CongratsAnimations
{
	public UIProgressBar[] 	objectsToAnimate;
	public GameObject buttonBuyPlane;
	private string _hubId;

	private void Awake()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
		EventDelegate.Add(buttonBuyPlane.GetComponent<UIEventTrigger>().onClick, OpenBuyPlanePopup);
	}

	public void Pop(string id)
	{
		PopBase();
		StartAnimations();
		_hubId = id;			
	}

	public void Close()
	{
		CloseWithoutFadeBars();

		StartCoroutine(WaitBeforeClosing(() =>
		{			
			AMPopupManager.CloseAllPopup();
			// Requires an object named WaitingRatingHubAchat(Clone) under that child; if Find
			// returns null, reading gameObject throws.
			Destroy(transform.root.GetChild(0).Find("WaitingRatingHubAchat(Clone)").gameObject);
		}));
	}

	private void OpenBuyPlanePopup()
	{
		AudioManager.Instance.StopSound("event:/Specials/installation_done");
		CloseWithoutFadeBars();
		
		StartCoroutine(WaitBeforeClosing(() =>
		{
			AMPopupManager.instance.OpenPopup("Plane Acquisition Type");
			Destroy(transform.root.GetChild(0).Find("WaitingRatingHubAchat(Clone)").gameObject);
		}));
	}

	private void StartAnimations()
	{
		AnimateText(I2.Loc.ScriptLocalization.Get("Prefab/IllustrationAchatHub/WaitingRating/Label"));

		for (int i = 0; i < objectsToAnimate.Length; i++)
		{
			// Each bar gets its own random duration between 30 and 60 seconds, so the bars finish
			// out of step; iTween calls the method named UpdateProgressBar on the bar's object as
			// the value changes.
			iTween.ValueTo(objectsToAnimate[i].gameObject, iTween.Hash("from", objectsToAnimate[i].value, "to", 1.0f, "time", UnityEngine.Random.Range(30.0f, 60), "onupdate", "UpdateProgressBar"));
		}

		AudioManager.Instance.PlayOneShot("event:/Specials/installation_done");

		EventDelegate.Add(transform.Find("Panel").GetComponent<UIEventTrigger>().onClick, Close);
		EventDelegate.Add(transform.Find("PanelClose/Sprite").GetComponent<UIEventTrigger>().onClick, Close);
	}

	private void LocalizeEvent()
	{
		transform.Find("Panel/WaitingRating/Woman/Sprite/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/IllustrationAchatHub/WaitingRating/Label");
	}
	
	private void OnDestroy()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}

	private IEnumerator WaitBeforeClosing(Action action)
	{
		// Ends 0.1 seconds before the scale tween would; for example, a 0.5-second tween gives a
		// 0.4-second wait.
		yield return new WaitForSeconds(tweenScale.duration - 0.1f);
		action.Invoke ();
	}

}
