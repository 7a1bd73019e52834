/*
 * Plays a timed bar animation. A first plane fills its 150 seats while an airport counter drains,
 * a second plane fills until the airport is empty, then an overflow bar grows while the airport
 * count goes negative. Init starts animateAircraft after 4 s. When the animation ends, the confirm
 * button is wired to affTxt, which swaps the animation for text and rewires the button to Action a
 * second later. Replay resets every widget and restarts after 3 s.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;

public class TutoElement24 : ATutoElement
{
	/// <summary>
	/// Set in Start; Replay, LocalizeEvent and the coroutine all read it.
	/// </summary>
	private Transform explanation;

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
			return 24;
		}
	}

	private void Start()
	{
		this.explanation = base.transform.Find("Explain");
		LocalizationManager.OnLocalizeEvent += new LocalizationManager.OnLocalizeCallback(this.LocalizeEvent);
		base.transform.Find("Conseil/Sprite/Label").GetComponent<UILabel>().text = "[1d8ed5ff]" + ScriptLocalization.Get("MenuRoot/TutoDemande/Conseil/Label1");
		UILabel component = this.explanation.Find("Avion1/Label").GetComponent<UILabel>();
		component.text = ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion1/Label") + "\n0/150";
	}

	public override void Init()
	{
		base.Init();
		base.transform.Find("Conseil/Sprite").GetComponent<TweenScale>().PlayForward();
		base.transform.Find("Explain").GetComponent<TweenScale>().PlayForward();
		base.StartCoroutine(this.animateAircraft(4f));
	}

	private IEnumerator animateAircraft(float time)
	{
		yield return new WaitForSeconds(time);
		UISprite width = this.explanation.Find("Avion1/Sprite/Sprite").GetComponent<UISprite>();
		UILabel lab = this.explanation.Find("Avion1/Label").GetComponent<UILabel>();
		lab.text = ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion1/Label") + "\n0/150";
		UISprite AeroWidth = this.explanation.Find("Aeroport/Sprite").GetComponent<UISprite>();
		UILabel AeroLab = this.explanation.Find("Aeroport/Label2").GetComponent<UILabel>();
		AeroLab.text = "200";
		// Pixels added per tick. HD layouts use doubled sizes, so both the step (2.67 vs 1.32) and
		// the full width (400 vs 200) roughly double.
		float val = (!AMTools.isHD) ? 1.32f : 2.67f;
		float tmp = 2f;
		// Each 0.06 s tick widens plane 1 and shows seats as width × 150 / full width. Non-HD: tmp
		// goes 2 → 3.32, width 3, label 3*150/200 = 2 by integer division.
		while (width.width < ((!AMTools.isHD) ? 200 : 400))
		{
			tmp += val;
			width.width = (int)tmp;
			lab.text = ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion1/Label") + "\n" + (int)tmp * 150 / ((!AMTools.isHD) ? 200 : 400) + "/150";
			// The airport bar shrinks one pixel per tick (two in HD). Its label divides by the
			// same factor, so the count drops by one each tick.
			AeroWidth.width--;
			if (AMTools.isHD)
			{
				AeroWidth.width--;
			}
			AeroLab.text = (AeroWidth.width / ((!AMTools.isHD) ? 1 : 2)).ToString();
			yield return new WaitForSeconds(0.06f);
		}
		this.explanation.Find("Avion1/LabelSiege").GetComponent<TweenScale>().PlayForward();
		// Snaps to exactly full width, whatever the last float step produced.
		width.width = ((!AMTools.isHD) ? 200 : 400);
		yield return new WaitForSeconds(1f);
		this.explanation.Find("Avion2").gameObject.SetActive(true);
		width = this.explanation.Find("Avion2/Sprite/Sprite").GetComponent<UISprite>();
		lab = this.explanation.Find("Avion2/Label").GetComponent<UILabel>();
		UILabel labelSiege = this.explanation.Find("Avion2/LabelSiege").GetComponent<UILabel>();
		lab.text = ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion2/Label") + "\n0/150";
		// tmp restarts at 2 for plane 2 but is not reset before the overflow phase, so the
		// overflow bar continues from plane 2's final width.
		tmp = 2f;
		yield return new WaitForSeconds(1f);
		while (AeroWidth.width > 2)
		{
			tmp += val;
			width.width = (int)tmp;
			lab.text = ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion2/Label") + "\n" + (int)tmp * 150 / ((!AMTools.isHD) ? 200 : 400) + "/150";
			AeroWidth.width--;
			if (AMTools.isHD)
			{
				AeroWidth.width--;
			}
			AeroLab.text = (AeroWidth.width / ((!AMTools.isHD) ? 1 : 2)).ToString();
			yield return new WaitForSeconds(0.06f);
		}
		AeroWidth.enabled = false;
		AeroLab.text = "0";
		// Plane 2's label is then fixed at 50/150 instead of the computed value.
		lab.text = ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion2/Label") + "\n50/150";
		this.explanation.Find("Avion2/Sprite/Sprite/Sprite").gameObject.SetActive(true);
		width = this.explanation.Find("Avion2/Sprite/Sprite/Sprite").GetComponent<UISprite>();
		yield return new WaitForSeconds(2f);
		int ctr = 0;
		AeroLab.color = API_AM_Info._negativeFigureColor;
		// 101 ticks (i = 0..100). The airport label shows -i, or -2i in HD, in the negative color,
		// while the inner overflow bar keeps growing; the seat label fades in on the tenth tick.
		for (int i = 0; i <= 100; i++)
		{
			AeroLab.text = (i * ((!AMTools.isHD) ? -1 : -2)).ToString();
			tmp += val;
			width.width = (int)tmp;
			yield return new WaitForSeconds(0.06f);
			ctr++;
			if (ctr == 10)
			{
				labelSiege.alpha = 1f;
			}
		}
		width.width = ((!AMTools.isHD) ? 200 : 400);
		yield return new WaitForSeconds(2f);
		// The confirm button gets affTxt and is shown only after the whole sequence has played.
		EventDelegate.Add(base.transform.Find("BtnValider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(this.affTxt));
		base.transform.Find("BtnReplay").GetComponent<TweenScale>().PlayForward();
		base.transform.Find("BtnValider").GetComponent<TweenScale>().PlayForward();
		yield break;
	}

	public void Replay()
	{
		// Restores the starting state: plane bars at 2 px, airport at 200 with the neutral color,
		// and plane 2 and its overflow bar hidden.
		this.explanation.Find("Avion1/Sprite/Sprite").GetComponent<UISprite>().width = 2;
		this.explanation.Find("Avion1/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion1/Label") + "\n0/150";
		this.explanation.Find("Avion1/LabelSiege").GetComponent<TweenScale>().PlayReverse();
		this.explanation.Find("Aeroport/Sprite").GetComponent<UISprite>().width = 200;
		this.explanation.Find("Aeroport/Label2").GetComponent<UILabel>().text = "200";
		this.explanation.Find("Aeroport/Label2").GetComponent<UILabel>().color = API_AM_Info._neutralFigureColor;
		this.explanation.Find("Aeroport/Sprite").GetComponent<UISprite>().enabled = true;
		this.explanation.Find("Avion2/Sprite/Sprite").GetComponent<UISprite>().width = 2;
		this.explanation.Find("Avion2/Sprite/Sprite/Sprite").GetComponent<UISprite>().width = 2;
		this.explanation.Find("Avion2/LabelSiege").GetComponent<UILabel>().alpha = 0f;
		this.explanation.Find("Avion2/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion2/Label") + "\n0/150";
		this.explanation.Find("Avion2").gameObject.SetActive(false);
		this.explanation.Find("Avion2/Sprite/Sprite/Sprite").gameObject.SetActive(false);
		base.transform.Find("BtnValider").GetComponent<TweenScale>().PlayReverse();
		base.transform.Find("BtnReplay").GetComponent<TweenScale>().PlayReverse();
		base.StartCoroutine(this.animateAircraft(3f));
	}

	private void affTxt()
	{
		this.explanation.gameObject.SetActive(false);
		base.transform.Find("BtnReplay").gameObject.SetActive(false);
		base.transform.Find("Txt").GetComponent<TweenScale>().PlayForward();
		// Clearing drops affTxt so the next click can't re-run it. SetBtn adds Action a second
		// later.
		base.transform.Find("BtnValider").GetComponent<UIEventTrigger>().onClick.Clear();
		base.StartCoroutine(this.SetBtn());
	}

	private IEnumerator SetBtn()
	{
		yield return new WaitForSeconds(1f);
		EventDelegate.Add(base.transform.Find("BtnValider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(this.Action));
		yield break;
	}

	public override void Action()
	{
		Debug.Log("Tuto24");
		// If a planning is already set, the countdown starts and the tutorial closes here instead
		// of moving to the next slide.
		if (this._myManager._isPlanningSet)
		{
			UnityEngine.Object.FindObjectOfType<TimerScriptNextPlane>().RunCountdown();
			TutoManager.CloseCurrent();
		}
		else
		{
			this._myManager.GoToNextSlide(true);
		}
	}

	private void OnDestroy()
	{
		LocalizationManager.OnLocalizeEvent -= new LocalizationManager.OnLocalizeCallback(this.LocalizeEvent);
	}

	private void LocalizeEvent()
	{
		base.transform.Find("Conseil/Sprite/Label").GetComponent<UILabel>().text = "[1d8ed5ff]" + ScriptLocalization.Get("MenuRoot/TutoDemande/Conseil/Label1");
		// Both plane labels go back to 0/150, even if the animation is mid-run.
		this.explanation.Find("Avion1/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion1/Label") + "\n0/150";
		this.explanation.Find("Avion2/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("MenuRoot/TutoDemande/Explain/Avion2/Label") + "\n0/150";
	}
}
