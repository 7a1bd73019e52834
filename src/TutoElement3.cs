/*
 * Runs the tutorial step in which the player names a secretary and picks one of four avatars
 * before sending both to the server. The avatar arrows change a shared index and the matching
 * sprite. Action reads the typed name and hides the confirm button. An empty name is rejected
 * locally; otherwise response handlers are subscribed and the request is sent. The response either
 * shows the server's refusal message or moves to the next slide.
 */
using UnityEngine;
using System.Collections;
using static AM; // AM is the API root class
using SimpleJSON;

public class TutoElement3 : ATutoElement
{


	public GameObject _loaderPref;
	GameObject _loading;
	string _secretaryName;
	/// <summary>
	/// Avatar index kept in 1..4 by the arrows; it selects the sprite "bloc_avatar"+n and is sent
	/// as "avatar"+n.
	/// </summary>
	int _secretaryAvatar = 2;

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

	public override void Init()
	{
		base.Init();
		this.transform.Find("Conseil/Sprite").GetComponent<TweenScale>().PlayForward();
	}

	public void SetSecretaryName()
	{
		_secretaryName = GetComponentInChildren<UIInput>().value;
	}

	public void AvatarNext()
	{
		_secretaryAvatar++;
		// Wraps forward: from 4 the increment gives 5, which resets to 1.
		if(_secretaryAvatar>=5)
		{
			_secretaryAvatar = 1;
		}
		this.transform.Find("Avatar").GetComponent<UISprite>().spriteName = "bloc_avatar" + _secretaryAvatar;
	}

	public void AvatarPrev()
	{
		_secretaryAvatar--;
		// Wraps backward: from 1 the decrement gives 0, which becomes 4.
		if (_secretaryAvatar <= 0)
		{
			_secretaryAvatar = 4;
		}
		this.transform.Find("Avatar").GetComponent<UISprite>().spriteName = "bloc_avatar" + _secretaryAvatar;
	}

	public override void Action() 
	{
		Debug.Log("Tuto2");

		SetSecretaryName();

		this.transform.Find("BtnValider").gameObject.SetActive(false);
		
		// The loader is added before the name check, so the empty-name path has to destroy it
		// again.
		_loading = NGUITools.AddChild(this.gameObject, _loaderPref);

		if(string.IsNullOrEmpty(_secretaryName))
		{
			SecretaryNameEmpty();
			return;
		}

		// Both handlers are removed in OnSendSecretaryInfoFinished once the response arrives.
		AM.API.User.OnBadConnection += HandleOnBadConnection;
		AM.API.Welcome.OnWelcomeStep1SecretarySendFinished += OnSendSecretaryInfoFinished;
		
		AM.API.Welcome.SendWelcomeStep1Secretary (_secretaryName, "avatar"+_secretaryAvatar);
	}

	void SecretaryNameEmpty()
	{
		Destroy(_loading);

		Debug.Log("Empty");

		this.transform.Find("BtnValider").gameObject.SetActive(true);
		this.transform.Find("SecretaryName/Validity").GetComponent<UISprite>().spriteName = "fiabilite_100";
		this.transform.Find("Conseil/Sprite").GetComponentInChildren<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupTuto3/NameEmpty");
		this.transform.Find("SecretaryName").GetComponent<UISprite>().color = API_AM_Info._negativeFigureColor;
	}

	void OnSendSecretaryInfoFinished (JSONNode json)
	{
		Debug.Log (json);

		Destroy(_loading);

		// Status 0 is a refusal: the server's message replaces the advice text, the field takes
		// the negative colour and the button comes back for another try.
		if(json["status"].AsInt == 0)
		{
			Debug.Log("Nop");

			this.transform.Find("BtnValider").gameObject.SetActive(true);
			this.transform.Find("SecretaryName/Validity").GetComponent<UISprite>().spriteName = "fiabilite_100";
			this.transform.Find("Conseil/Sprite").GetComponentInChildren<UILabel>().text = json["message"].Value;
			this.transform.Find("SecretaryName").GetComponent<UISprite>().color = API_AM_Info._negativeFigureColor;
		}
		else
		{
			_myManager.GoToNextSlide(true);
		}

		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		AM.API.Welcome.OnWelcomeStep1SecretarySendFinished -= OnSendSecretaryInfoFinished;
	}

	void HandleOnBadConnection ()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		Hashtable param = new Hashtable();
		param.Add("Request", "WelcomeSecretary");
		param.Add("secretaryName", _secretaryName);
		param.Add("secretaryAvatar", "avatar"+_secretaryAvatar);
		errorHandler.OpenError(param);
	}
}
