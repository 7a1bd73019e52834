/*
 * Tutorial slide whose advice label is filled from localization in Start and again on every
 * language change. Its bubble, label and confirm button scale in on Init, and confirming advances
 * the tutorial.
 */
using System;
using I2.Loc;
using UnityEngine;

public class TutoElement22 : ATutoElement
{
	public override int _serverStep
	{
		get
		{
			return 14;
		}
	}

	public override int _positionStep
	{
		get
		{
			return 22;
		}
	}

	private void Start()
	{
		LocalizationManager.OnLocalizeEvent += new LocalizationManager.OnLocalizeCallback(this.LocalizeEvent);
		// The six-digit NGUI color tag sets the label's RGB color.
		base.transform.Find("Conseil/Sprite/Label").GetComponent<UILabel>().text = "[575D69]" + ScriptLocalization.Get("Popup/PopupTuto22/Conseil/Label2");
		base.transform.Find("BtnSkip").gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();
		base.transform.Find("Conseil/Sprite").GetComponent<TweenScale>().PlayForward();
		base.transform.Find("Conseil/Label").GetComponent<TweenScale>().PlayForward();
		base.transform.Find("BtnValider").GetComponent<TweenScale>().PlayForward();
	}

	public override void Action()
	{
		Debug.Log("Tuto22");
		this._myManager.GoToNextSlide(true);
	}

	private void OnDestroy()
	{
		// Unhooks the static localization event so it no longer reaches this destroyed slide.
		LocalizationManager.OnLocalizeEvent -= new LocalizationManager.OnLocalizeCallback(this.LocalizeEvent);
	}

	private void LocalizeEvent()
	{
		base.transform.Find("Conseil/Sprite/Label").GetComponent<UILabel>().text = "[575D69]" + ScriptLocalization.Get("Popup/PopupTuto22/Conseil/Label2");
	}
}
