/*
 * Two-phase tutorial step (server step 4, position 8) driven by two flags. The first phase plays
 * the category example animation, the second the plane-and-runway animation, and Action moves
 * between them. Init and Replay rewind tweens before restarting a coroutine that waits one second
 * and starts the phase's first tween. Label sprite offsets are set per language and resolution in
 * Start and LocalizeEvent, and OnDestroy drops the subscription.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class TutoElement8 : ATutoElement
{

	public GameObject _avion1;
	public GameObject _avion2;
	public GameObject _piste1;
	public GameObject _piste2;
	public GameObject _catExple1;
	public GameObject _catExple2;
	/// <summary>
	/// Set by the second Action call; once true, the next Action advances the slide.
	/// </summary>
	bool _isActionDone;
	/// <summary>
	/// False during the category phase; the first Action call sets it and switches to the plane
	/// animation.
	/// </summary>
	bool _isCatExplain;

	public override int _serverStep
	{
		get
		{
			return 4;
		}
	}
	
	public override int _positionStep
	{
		get
		{
			return 8;
		}
	}

	void Start()
	{
		_isActionDone = false;
		_isCatExplain = false;
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;

		// Only the English offsets are applied here; other languages keep their scene positions
		// until LocalizeEvent runs.
		if (I2.Loc.LocalizationManager.CurrentLanguage == "English")
		{
			if(AMTools.isHD)
			{
				this.transform.Find("Conseil/Sprite/Label/Sprite1").localPosition = new Vector3(584.4f, -4, 0);
				this.transform.Find("Conseil/Sprite/Label/Sprite2").localPosition = new Vector3(716, -4, 0);
				this.transform.Find("Navions/Piste2/Toogle/Label/Cat").localPosition = new Vector3(207, -2, 0);
			}
			else
			{
				this.transform.Find("Conseil/Sprite/Label/Sprite1").localPosition = new Vector3(292.2f, -2, 0);
				this.transform.Find("Conseil/Sprite/Label/Sprite2").localPosition = new Vector3(358, -2, 0);
				this.transform.Find("Navions/Piste2/Toogle/Label/Cat").localPosition = new Vector3(103.5f, -1, 0);
			}
		}

		this.transform.Find("BtnSkip").gameObject.SetActive(false);
	}
	
	public override void Init()
	{
		base.Init();
		this.transform.Find("Conseil/Sprite").GetComponent<TweenScale>().PlayForward();
		RallbackAnim();
		StartCoroutine(CategoryAnim());
	}

	public override void Action() 
	{
		Debug.Log("Tuto8");

		// Press sequence: the first press sets _isCatExplain and starts Anim; the second hides
		// Navions, shows Sprite2 and sets _isActionDone; the third advances the slide, then reruns
		// the hide branch because _isCatExplain stays true.
		if(_isActionDone)
		{
			_myManager.GoToNextSlide(false);
		}
		else 
		{
			this.transform.Find("BtnReplay").GetComponent<TweenScale>().PlayReverse();
		}

		if (_isCatExplain)
		{
			this.transform.Find("Navions").gameObject.SetActive(false);
			this.transform.Find("Conseil/Sprite2").GetComponent<TweenScale>().PlayForward();
			this.transform.Find("BtnValider").GetComponent<TweenScale>().enabled = false;
			_isActionDone = true;
		}
		else
		{
			_isCatExplain = true;
			RallbackAnim();
			StartCoroutine(Anim());
		}
	}

	public void Replay()
	{
		// Before the first Action the category example replays; afterwards the plane animation is
		// rewound and restarted.
		if(_isCatExplain)
		{
			ResetAnim();
		}
		else
		{
			RallbackAnim();
			StartCoroutine(CategoryAnim());
		}
	}

	public void ResetAnim()
	{
		// Every plane, runway and toggle tween is rewound to its start so Anim replays from the
		// initial layout.
		_avion2.GetComponent<TweenPosition>().ResetToBeginning();

		_avion1.GetComponent<TweenPosition>().ResetToBeginning();
		_avion1.transform.GetChild(0).GetComponent<TweenPosition>().ResetToBeginning();
		_avion1.transform.GetChild(0).GetComponent<TweenRotation>().ResetToBeginning();
		_avion1.transform.Find("Sprite/Cat").GetComponent<TweenScale>().ResetToBeginning();
		_avion1.GetComponent<TweenScale>().ResetToBeginning();
		_piste1.transform.Find("Toogle").GetComponent<TweenScale>().ResetToBeginning();
		_piste1.GetComponent<TweenScale>().ResetToBeginning();

		_avion2.transform.Find("Cat").GetComponent<TweenScale>().ResetToBeginning();
		_avion2.GetComponent<TweenScale>().ResetToBeginning();
		_piste2.transform.Find("Toogle").GetComponent<TweenScale>().ResetToBeginning();
		_piste2.GetComponent<TweenScale>().ResetToBeginning();


		// Both buttons scale back out while the replay runs.
		this.transform.Find("BtnValider").GetComponent<TweenScale>().PlayReverse();
		this.transform.Find("BtnReplay").GetComponent<TweenScale>().PlayReverse();

		StartCoroutine(Anim());
	}

	void RallbackAnim()
	{
		// Children of either example root may lack a scale or position tween, so each is checked
		// before rewinding.
		foreach(Transform child in _catExple1.transform)
		{
			if (child.GetComponent<TweenScale>() != null)
			{
				child.GetComponent<TweenScale>().ResetToBeginning();
			}
			if (child.GetComponent<TweenPosition>() != null)
			{
				child.GetComponent<TweenPosition>().ResetToBeginning();
			}
		}

		foreach(Transform child in _catExple2.transform)
		{
			if (child.GetComponent<TweenScale>() != null)
			{
				child.GetComponent<TweenScale>().ResetToBeginning();
			}
			if (child.GetComponent<TweenPosition>() != null)
			{
				child.GetComponent<TweenPosition>().ResetToBeginning();
			}
		}

		this.transform.Find("BtnValider").GetComponent<TweenScale>().PlayReverse();
		this.transform.Find("BtnReplay").GetComponent<TweenScale>().PlayReverse();
	}

	IEnumerator CategoryAnim()
	{
		// A one-second pause precedes the first tween; only that first tween is started here.
		yield return new WaitForSeconds(1);
		
		_catExple1.transform.Find("Avion1").GetComponent<TweenScale>().PlayForward();
	}

	IEnumerator Anim()
	{
		yield return new WaitForSeconds(1);
		
		_piste1.GetComponent<TweenScale>().PlayForward();
	}

	void OnDestroy()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}
	
	void LocalizeEvent()
	{
		// Offsets differ per language and halve outside HD, e.g. Sprite1 x goes from 793.4 to
		// 396.7 and y from -4 to -2; languages other than French and English leave positions
		// untouched.
		if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
		{
			if(AMTools.isHD)
			{
				this.transform.Find("Conseil/Sprite/Label/Sprite1").localPosition = new Vector3(793.4f, -4, 0);
				this.transform.Find("Conseil/Sprite/Label/Sprite2").localPosition = new Vector3(906, -4, 0);
				this.transform.Find("Navions/Piste2/Toogle/Label/Cat").localPosition = new Vector3(411.6f, -2, 0);
			}
			else
			{
				this.transform.Find("Conseil/Sprite/Label/Sprite1").localPosition = new Vector3(396.7f, -2, 0);
				this.transform.Find("Conseil/Sprite/Label/Sprite2").localPosition = new Vector3(453, -2, 0);
				this.transform.Find("Navions/Piste2/Toogle/Label/Cat").localPosition = new Vector3(205.8f, -1, 0);
			}
		}
		else if (I2.Loc.LocalizationManager.CurrentLanguage == "English")
		{
			if(AMTools.isHD)
			{
				this.transform.Find("Conseil/Sprite/Label/Sprite1").localPosition = new Vector3(584.4f, -4, 0);
				this.transform.Find("Conseil/Sprite/Label/Sprite2").localPosition = new Vector3(716, -4, 0);
				this.transform.Find("Navions/Piste2/Toogle/Label/Cat").localPosition = new Vector3(207, -2, 0);
			}
			else
			{
				this.transform.Find("Conseil/Sprite/Label/Sprite1").localPosition = new Vector3(292.2f, -2, 0);
				this.transform.Find("Conseil/Sprite/Label/Sprite2").localPosition = new Vector3(358, -2, 0);
				this.transform.Find("Navions/Piste2/Toogle/Label/Cat").localPosition = new Vector3(103.5f, -1, 0);
			}
		}
	}

	public void Skip()
	{
		// Advances directly, bypassing the flags that Action steps through.
		_myManager.GoToNextSlide(false);
	}
}
