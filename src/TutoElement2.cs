/*
 * Collects a CEO name and one of four avatars, sends them to the server, and either advances the
 * tutorial or shows why the name was refused. Action, or ValidationNameGiven from the name-taken
 * panel, hides the confirm button, adds a loader, subscribes to the bad-connection and step-1
 * result events, then sends. OnSendCeoInfoFinished removes the loader and unsubscribes both
 * handlers when the reply arrives. _ceoName is what the manager receives on success, so both send
 * paths set it before sending.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;

public class TutoElement2 : ATutoElement
{
	public GameObject _loaderPref;
	private GameObject _loading;
	private string _ceoName;
	private string _givenName;
	public GameObject nameTakenPanel;
	/// <summary>
	/// Avatar index kept in 1..4. It names both the sprite "bloc_avatarN" and the "avatarN" value
	/// sent to the server.
	/// </summary>
	private int _ceoAvatar = 1;
	public override int _serverStep
	{
		get
		{
			return 1;
		}
	}

	public override int _positionStep
	{
		get
		{
			return 2;
		}
	}

	public override void Init()
	{
		base.Init();
		base.transform.Find("Conseil/Sprite").GetComponent<TweenScale>().PlayForward();
	}

	public void SetCeoName()
	{
		this._ceoName = base.GetComponentInChildren<UIInput>().value;
	}

	public void AvatarNext()
	{
		// Wraps forward: from 4 the increment gives 5, which resets to 1.
		this._ceoAvatar++;
		if (this._ceoAvatar >= 5)
		{
			this._ceoAvatar = 1;
		}
		base.transform.Find("Avatar").GetComponent<UISprite>().spriteName = "bloc_avatar" + this._ceoAvatar;
	}

	public void AvatarPrev()
	{
		// Wraps backward: from 1 the decrement gives 0, which becomes 4.
		this._ceoAvatar--;
		if (this._ceoAvatar <= 0)
		{
			this._ceoAvatar = 4;
		}
		base.transform.Find("Avatar").GetComponent<UISprite>().spriteName = "bloc_avatar" + this._ceoAvatar;
	}

	private void OpenPanelNameTaken(string name)
	{
		this.nameTakenPanel.transform.Find("Name").GetComponent<UILabel>().text = name;
		// Remembered so ValidationNameGiven can resubmit the suggested name.
		this._givenName = name;
		this.nameTakenPanel.GetComponent<TweenScale>().PlayForward();
	}

	public void ClosePanelNameTaken()
	{
		this.nameTakenPanel.GetComponent<TweenScale>().PlayReverse();
	}

	public override void Action()
	{
		Debug.Log("Tuto2");
		this.SetCeoName();
		base.transform.Find("BtnValider").gameObject.SetActive(false);
		this._loading = NGUITools.AddChild(base.gameObject, this._loaderPref);
		AM.API.User.OnBadConnection += this.HandleOnBadConnection;
		AM.API.Welcome.OnWelcomeStep1CeoSendFinished += new API_AM_WELCOME.OnWelcomeStep1CeoFinishedHandler(this.OnSendCeoInfoFinished);
		// TrimEnd strips trailing spaces only, so "Bob  " is sent as "Bob" while any leading
		// spaces stay.
		AM.API.Welcome.SendWelcomeStep1Ceo(this._ceoName.TrimEnd(new char[]
		{
			' '
		}), "avatar" + this._ceoAvatar);
	}

	public void ValidationNameGiven()
	{
		Debug.Log("Tuto2");
		base.transform.Find("BtnValider").gameObject.SetActive(false);
		base.transform.Find("NameTakenPanel/BtnValider").gameObject.SetActive(false);
		this._loading = NGUITools.AddChild(base.gameObject, this._loaderPref);
		AM.API.User.OnBadConnection += this.HandleOnBadConnection;
		AM.API.Welcome.OnWelcomeStep1CeoSendFinished += new API_AM_WELCOME.OnWelcomeStep1CeoFinishedHandler(this.OnSendCeoInfoFinished);
		// Set before sending so that a successful reply hands the suggested name, not the typed
		// one, to the manager.
		this._ceoName = this._givenName.TrimEnd(new char[]
		{
			' '
		});
		AM.API.Welcome.SendWelcomeStep1Ceo(this._givenName.TrimEnd(new char[]
		{
			' '
		}), "avatar" + this._ceoAvatar);
	}

	private void OnSendCeoInfoFinished(SimpleJSON.JSONNode json)
	{
		Debug.Log(json);
		UnityEngine.Object.Destroy(this._loading);
		// Status 0 is a rejection. The buttons come back so the player can retry, and the advice
		// bubble shows the server's message.
		if (json["status"].AsInt == 0)
		{
			Debug.Log("Nop");
			base.transform.Find("BtnValider").gameObject.SetActive(true);
			base.transform.Find("NameTakenPanel/BtnValider").gameObject.SetActive(true);
			base.transform.Find("CeoName/Validity").GetComponent<UISprite>().spriteName = "fiabilite_100";
			base.transform.Find("Conseil/Sprite").GetComponentInChildren<UILabel>().text = json["message"].Value;
			base.transform.Find("CeoName").GetComponent<UISprite>().color = API_AM_Info._negativeFigureColor;
			// Only this error code opens the panel, pre-filled with the server's nameExample.
			if (json["errorCode"].Value == "11103")
			{
				this.OpenPanelNameTaken(json["nameExample"].Value);
			}
		}
		else
		{
			this._myManager._ceoName = this._ceoName;
			this._myManager.GoToNextSlide(true);
		}
		// Removing a freshly built delegate works because delegate equality compares target and
		// method.
		AM.API.User.OnBadConnection -= this.HandleOnBadConnection;
		AM.API.Welcome.OnWelcomeStep1CeoSendFinished -= new API_AM_WELCOME.OnWelcomeStep1CeoFinishedHandler(this.OnSendCeoInfoFinished);
	}

	private void HandleOnBadConnection()
	{
		// Passes the request name and its parameters to the shared error handler.
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Request", "WelcomeCeo");
		hashtable.Add("ceoName", this._ceoName);
		hashtable.Add("ceoAvatar", "avatar" + this._ceoAvatar);
		errorHandler.OpenError(hashtable);
	}
}
