/*
 * Shows the final tutorial slide. Init sets it up, plays its star and button tweens and sends the
 * welcome-end request. When the reply arrives, the base setup runs again and a star-drop sound
 * plays 0.3 seconds later. Its action ends the tutorial instead of advancing to another slide.
 */
using System;
using System.Collections;
using UnityEngine;

public class TutoElement26 : ATutoElement
{
	public override int _serverStep
	{
		get
		{
			return 15;
		}
	}

	public override int _positionStep
	{
		get
		{
			return 26;
		}
	}

	private void Start()
	{
	}

	public override void Init()
	{
		base.Init();
		AM.API.Welcome.OnWelcomeEndRequestFinished += new API_AM_WELCOME.OnWelcomeEndFinishedHandler(this.OnEndFinished);
		AM.API.Welcome.RequestWelcomeEnd();
		base.transform.Find("Star").GetComponent<TweenScale>().PlayForward();
		base.transform.Find("BtnValider").GetComponent<TweenScale>().PlayForward();
	}

	private void OnEndFinished(APIJSON.GLOBAL.BaseMessage json)
	{
		base.Init();
		base.StartCoroutine(this.WaitBeforeStartSound());
	}

	private IEnumerator WaitBeforeStartSound()
	{
		yield return new WaitForSeconds(0.3f);
		AudioManager.Instance.PlayOneShot("event:/Specials/starDrop");
		yield break;
	}

	public override void Action()
	{
		Debug.Log("Tuto26");
		this._myManager.EndTuto();
	}
}
