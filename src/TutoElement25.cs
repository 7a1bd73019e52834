/*
 * Runs one tutorial slide that confirms the end of the welcome flow with the server before showing
 * itself. Init attaches handlers for connection failure and for the welcome-end reply, then sends
 * the request. OnEndFinished runs the base setup and plays the scale tweens that reveal the advice
 * sprites and confirm button only when the reply status is nonzero, and detaches both handlers
 * either way. A localization callback, hooked in Start and released in OnDestroy, rewrites the
 * advice label whenever the language changes.
 */
using System;
using I2.Loc;
using SimpleJSON;
using UnityEngine;

public class TutoElement25 : ATutoElement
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
			return 25;
		}
	}

	private void Start()
	{
		LocalizationManager.OnLocalizeEvent += new LocalizationManager.OnLocalizeCallback(this.LocalizeEvent);
	}

	public override void Init()
	{
		// Both handlers are attached before RequestWelcomeEnd is sent so that its outcome reaches
		// this element.
		AM.API.User.OnBadConnection += this.HandleOnBadConnection;
		AM.API.Welcome.OnWelcomeEndRequestFinished += new API_AM_WELCOME.OnWelcomeEndFinishedHandler(this.OnEndFinished);
		AM.API.Welcome.RequestWelcomeEnd();
		base.transform.Find("Conseil/Sprite2/Label").GetComponent<UILabel>().text = "[575D69FF]" + ScriptLocalization.Get("Popup/PopupTuto25/Conseil/Label3");
	}

	private void OnEndFinished(APIJSON.GLOBAL.BaseMessage node)
	{
		Debug.Log(node);
		if (node.status == 0)
		{
			Debug.Log("Error stauts 0 on tuto15 step9");
		}
		else
		{
			base.Init();
			base.transform.Find("Conseil/Sprite").GetComponent<TweenScale>().PlayForward();
			base.transform.Find("Conseil/Sprite2").GetComponent<TweenScale>().PlayForward();
			base.transform.Find("BtnValider").GetComponent<TweenScale>().PlayForward();
		}
		// Removing with a newly built delegate still works because delegates compare equal by
		// target and method.
		AM.API.User.OnBadConnection -= this.HandleOnBadConnection;
		AM.API.Welcome.OnWelcomeEndRequestFinished -= new API_AM_WELCOME.OnWelcomeEndFinishedHandler(this.OnEndFinished);
	}

	public override void Action()
	{
		Debug.Log("Tuto25");
		this._myManager.GoToNextSlide(true);
	}

	private void HandleOnBadConnection()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
		hashtable.Add("Request", "WelcomeEnd");
		errorHandler.OpenError(hashtable);
	}

	private void OnDestroy()
	{
		LocalizationManager.OnLocalizeEvent -= new LocalizationManager.OnLocalizeCallback(this.LocalizeEvent);
	}

	private void LocalizeEvent()
	{
		base.transform.Find("Conseil/Sprite2/Label").GetComponent<UILabel>().text = "[575D69FF]" + ScriptLocalization.Get("Popup/PopupTuto25/Conseil/Label3");
	}
}
