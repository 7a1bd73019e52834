/*
 * Tutorial step (server step 3, position 6) where the player picks one planisphere button. Init
 * wires each button's click to Select with that button's string value and pulses Btn0. Select
 * stores the value on the manager, unhooks and hides every button, then advances the slide.
 * StartAfterReset reruns Init to rewire the clicks.
 */
using UnityEngine;

public class TutoElement6 : ATutoElement
{
	GameObject _btns;

	public override int _serverStep
	{
		get
		{
			return 3;
		}
	}

	public override int _positionStep
	{
		get
		{
			return 6;
		}
	}

	void Start()
	{

	}

	public override void Init()
	{
		base.Init();

		_btns = GameObject.Find("PlanisphereRoot/Child/PanelPlanisphere/Planisphere/Btn").gameObject;

		foreach(Transform child in _btns.transform)
		{
			// Select's single string parameter is filled per button, so each click passes its own
			// value.
			EventDelegate del = new EventDelegate(this, "Select");
			del.parameters[0].value = child.GetComponent<StringParameter>()._value;
			EventDelegate.Add(child.GetComponent<UIEventTrigger>().onClick, del);
		}

		_btns.transform.Find("Btn0").GetComponent<TweenScale>().PlayForward();
	}

	public override void Action() 
	{
		Debug.Log("Tuto4");
		_myManager.GoToNextSlide(true);
	}

	public void Select(string name)
	{
		_myManager._selectedSlug = name;

		// Clearing every onClick stops a second pick, and zero scale plus a rewound, disabled
		// tween hides the buttons until Init runs again.
		foreach (Transform child in _btns.transform)
		{
			child.GetComponent<UIEventTrigger>().onClick.Clear();
			child.localScale = Vector3.zero;
			child.GetComponent<TweenScale>().enabled = false;
			child.GetComponent<TweenScale>().ResetToBeginning();
		}

		_myManager.GoToNextSlide(false);

	}

	public override void StartAfterReset() 
	{
		base.StartAfterReset();
		Init ();
	}

}
