/*
 * Tutorial slide that scales in its advice bubbles and button, fills the first advice label from
 * localization, and moves an icon inside the second label to suit the language. Start hooks the
 * language-change event and OnDestroy unhooks it, so LocalizeEvent reapplies both on every
 * language switch.
 */
using System;
using I2.Loc;
using UnityEngine;

public class TutoElement21 : ATutoElement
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
			return 21;
		}
	}

	private void Start()
	{
		LocalizationManager.OnLocalizeEvent += new LocalizationManager.OnLocalizeCallback(this.LocalizeEvent);
		base.transform.Find("BtnSkip").gameObject.SetActive(false);
	}

	public override void Init()
	{
		base.Init();
		base.transform.Find("Conseil/Sprite").GetComponent<TweenScale>().PlayForward();
		base.transform.Find("Conseil/Sprite2").GetComponent<TweenScale>().PlayForward();
		base.transform.Find("BtnValider").GetComponent<TweenScale>().PlayForward();
		// Only English is placed here. HD coordinates are twice the standard ones (667 vs 333.5).
		if (LocalizationManager.CurrentLanguage == "English")
		{
			if (AMTools.isHD)
			{
				base.transform.Find("Conseil/Sprite2/Label/Sprite").localPosition = new Vector3(667f, 2.4f, 0f);
			}
			else
			{
				base.transform.Find("Conseil/Sprite2/Label/Sprite").localPosition = new Vector3(333.5f, 1.2f, 0f);
			}
		}
		// "[575D69FF]" is an NGUI color tag, so the localized text is drawn in that RGBA color.
		base.transform.Find("Conseil/Sprite/Label").GetComponent<UILabel>().text = "[575D69FF]" + ScriptLocalization.Get("Popup/PopupTuto21/Conseil/Label1");
	}

	public override void Action()
	{
		Debug.Log("Tuto21");
		this._myManager.GoToNextSlide(true);
	}

	private void LocalizeEvent()
	{
		// Languages other than French and English keep whatever position the icon already has.
		if (LocalizationManager.CurrentLanguage == "French")
		{
			if (AMTools.isHD)
			{
				base.transform.Find("Conseil/Sprite2/Label/Sprite").localPosition = new Vector3(840f, 20f, 0f);
			}
			else
			{
				base.transform.Find("Conseil/Sprite2/Label/Sprite").localPosition = new Vector3(420f, 10f, 0f);
			}
		}
		else if (LocalizationManager.CurrentLanguage == "English")
		{
			if (AMTools.isHD)
			{
				base.transform.Find("Conseil/Sprite2/Label/Sprite").localPosition = new Vector3(667f, 2.4f, 0f);
			}
			else
			{
				base.transform.Find("Conseil/Sprite2/Label/Sprite").localPosition = new Vector3(333.5f, 1.2f, 0f);
			}
		}
		base.transform.Find("Conseil/Sprite/Label").GetComponent<UILabel>().text = "[575D69FF]" + ScriptLocalization.Get("Popup/PopupTuto21/Conseil/Label1");
	}

	private void OnDestroy()
	{
		// Unhooking stops the static event from calling LocalizeEvent on a destroyed slide.
		LocalizationManager.OnLocalizeEvent -= new LocalizationManager.OnLocalizeCallback(this.LocalizeEvent);
	}
}
