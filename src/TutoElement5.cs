/*
 * Asks the server for the player's starting money when this tutorial step opens and shows it in a
 * localized message with the company name. The response is animated with tweens, a particle effect
 * and a sound. The formatted amount is cached on the manager so the text can be rebuilt whenever
 * the language changes, without a new request.
 */
using UnityEngine;
using System.Collections;
using static AM; // AM is the API root class
using SimpleJSON;

public class TutoElement5 : ATutoElement
{

	public override int _serverStep
	{
		get
		{
			return 2;
		}
	}
	
	public override int _positionStep
	{
		get
		{
			return 4;
		}
	}

	public ParticleSystem particleSystemBillet;

	/// <summary>
	/// Subscribed here and removed in OnDestroy, so the language hook lasts as long as this object.
	/// </summary>
	void Start()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
	}

	public override void Init()
	{
		base.Init();
		AM.API.Welcome.OnWelcomeStep2RequestFinished += OnRequestWelcomeStep2Finished;
		AM.API.User.OnBadConnection += HandleOnBadConnection;
		AM.API.Welcome.RequestWelcomeStep2();
	}

	void OnRequestWelcomeStep2Finished (APIJSON.WELCOME.Step2 json)
	{

		// Removed before the result is handled, so a later bad-connection signal no longer opens
		// the error dialog for this request.
		AM.API.User.OnBadConnection -= HandleOnBadConnection;

		if (json.status == 0) 
		{
			Debug.Log("Error stauts 0 on tuto4 step2");
		}
		else
		{
			// Stored on the manager because LocalizeEvent reuses it to rebuild the text.
			_myManager._moneyAmount = AMTools.FormatNumberWithSpace(json.list.startingMoneyAmount, false, false) + "$";

			string text = I2.Loc.ScriptLocalization.Get("Popup/PopupTuto5/Text");
			text = text.Replace("#MONEYAMOUNT", _myManager._moneyAmount);
			text = text.Replace("#COMPANYNAME", _myManager._companyName);
			this.transform.Find("Text").GetComponent<UILabel>().text = text;
			
			this.transform.Find("Text").GetComponent<TweenScale>().PlayForward();
			this.transform.Find("BtnValider").GetComponent<TweenScale>().PlayForward();
			
			_myManager.transform.Find("Camera/Particle System Notif").GetComponent<ParticleSystem>().Play();
			
			AudioManager.Instance.PlayOneShot("event:/Specials/MoneyDrop");
			
			Debug.Log("hereee");
		}

		AM.API.Welcome.OnWelcomeStep2RequestFinished -= OnRequestWelcomeStep2Finished;
	}

	void HandleOnBadConnection ()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		Hashtable param = new Hashtable();
		param.Add("Request", "WelcomeStep2");
		errorHandler.OpenError(param);
	}

	void OnDestroy()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}

	public override void Action() 
	{
		Debug.Log("Tuto4");
		_myManager.GoToNextSlide(true);
	}

	/// <summary>
	/// Runs on each language change: it takes the new translation and fills the same placeholders
	/// from the values cached on the manager.
	/// </summary>
	void LocalizeEvent()
	{
		string text = I2.Loc.ScriptLocalization.Get("Popup/PopupTuto5/Text");
		text = text.Replace("#MONEYAMOUNT", _myManager._moneyAmount);
		text = text.Replace("#COMPANYNAME", _myManager._companyName);
		this.transform.Find("Text").GetComponent<UILabel>().text = text;
	}
}
