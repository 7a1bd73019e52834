/*
 * Runs a step-by-step guided tour in the NGUI interface: one shared box, held by
 * GuidedTourManagerLegacy, moves from step to step, shows a translated text, lights direction
 * arrows and can grow to reveal a next button. Start must run before any other method, since it
 * caches the box's tweens, label and next button and creates the tracking lists. Subclasses start
 * the tour with StartGuidedTour and then start the SetNextRoutine or SetNextRoutineEnd coroutines
 * to hook NextStep, NextStepWithIndex, Stop or the exit delegate onto UI triggers. Every hook is
 * recorded in lastTriggerNext/lastTriggerExit and nextDelegates/stopDelegates so that NextStep,
 * NextStepWithIndex and Stop can unhook it before the next step takes over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public abstract class GuidedTourLegacy : MonoBehaviour
{
	[Header("Guide related")]
	public string objectiveKey;
	[HideInInspector]
	public int stepIndex = 0;
	[System.Serializable]
	public class Step
	{
		/// <summary>
		/// Run through EventDelegate.Execute whenever the tour enters this step, before the box
		/// moves.
		/// </summary>
		public List<EventDelegate> Actions = new List<EventDelegate>();
		public List<BoxDirection> directions = new List<BoxDirection>();
		/// <summary>
		/// Local position of the box for this step. Start doubles it in place once when
		/// AMTools.IsHd is true.
		/// </summary>
		public Vector3 positionBox;
		public string keyTraduction;
		/// <summary>
		/// Filled at runtime from keyTraduction by Start and LocalizeEvent, so a value set in the
		/// inspector is overwritten.
		/// </summary>
		public string textBox;
		public BoxState boxState;
		public bool MayApplyIphoneXOffset;
	}
	public List<Step> steps = new List<Step>();

	/// <summary>
	/// Triggers that received next or Stop callbacks for the current step, kept so the callbacks
	/// can be removed later.
	/// </summary>
	[HideInInspector]public List<UIEventTrigger> lastTriggerNext;
	[HideInInspector]public List<UIEventTrigger> lastTriggerExit;
	/// <summary>
	/// Holds the exact delegate instances added to triggers. A lambda can only be removed with the
	/// instance that was added, so these lists are what make unhooking possible.
	/// </summary>
	protected List<EventDelegate.Callback> nextDelegates;
	protected List<EventDelegate.Callback> stopDelegates;

	GuidedTourManagerLegacy _managerLegacy;
	private TweenPosition boxTween;
	private TweenAlpha boxAlpha;
	private TweenHeight boxHeight;
	GameObject nextButton;
	protected UIEventTrigger nextButtonTrigger;
	protected bool isBoxOpen = false;
	protected UILabel boxLabel;

	/// <summary>
	/// Template for exit callbacks that subclasses must set before SetExitRoutine runs. Its method
	/// needs at least one parameter, because the first one is filled with the exit step index.
	/// </summary>
	protected EventDelegate exitDelegate;

	protected bool initPosition = true;

	public enum BoxState
	{
		OPEN,
		CLOSE,
	}

	/// <summary>
	/// Values are powers of two so several directions can be OR-ed into one mask by SetArrowState.
	/// </summary>
	public enum BoxDirection
	{
		NONE = 0,
		UP = 1,
		DOWN = 2,
		LEFT = 4,
		RIGHT = 8,
		TOPLEFT = 16,
		DOWNLEFT = 32,
		TOPRIGHT = 64,
		DOWNRIGHT = 128,
	}

	public abstract void ReturnButtonUsed();

	protected virtual void Start()
	{
		// Keeps textBox in step with the active language, through LocalizeEvent.
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;

		_managerLegacy = GuidedTourManagerLegacy.instance;
		boxTween = _managerLegacy.boxObject.GetComponent<TweenPosition>();
		boxLabel = _managerLegacy.boxObject.transform.Find("Label").GetComponent<UILabel>();
		boxAlpha = _managerLegacy.boxObject.GetComponent<TweenAlpha>();
		boxHeight = _managerLegacy.boxObject.GetComponent<TweenHeight>();
		nextButton = _managerLegacy.boxObject.transform.Find("NextButton").gameObject;
		nextButtonTrigger = nextButton.GetComponent<UIEventTrigger>();
		// Translates every step once and doubles its position on HD screens. The doubling changes
		// the stored step data, so it applies once per component.
		for (int i = 0; i < steps.Count; i++)
		{
			steps[i].textBox = I2.Loc.LocalizationManager.GetTermTranslation(steps[i].keyTraduction);
			if(AMTools.IsHd)
			{
				steps[i].positionBox*=2;
			}
		}
		
		lastTriggerNext = new List<UIEventTrigger>();
		lastTriggerExit = new List<UIEventTrigger>();

		nextDelegates = new List<EventDelegate.Callback>();
		stopDelegates = new List<EventDelegate.Callback>();

		stepIndex = 0;
	}

	public void InitBox()
	{
		// Places the box directly, with no tween, unlike BoxTransition.
		boxAlpha.transform.localPosition = steps[stepIndex].positionBox;
		boxLabel.text = steps[stepIndex].textBox;
		EventDelegate.Execute(steps[stepIndex].Actions);
		SetArrowState(steps[stepIndex].directions, true);
	}

	public void BoxTransition(Vector3 newPosition, bool mayApplyOffset)
	{
		// Disables and rewinds the position tween so it restarts from where the box is now, even
		// if a previous move was still running.
		boxTween.enabled = false;
		boxTween.from = boxAlpha.transform.localPosition;
		boxTween.ResetToBeginning();

		// Iphone X offset
		if (iPhoneXLayoutHandler.IsiPhoneX && mayApplyOffset)
		{
			// The vertical offset is 40, or 80 on HD screens, matching the doubling of step
			// positions in Start.
			boxTween.to = newPosition + new Vector3(0, AMTools.IsHd ? 80 : 40);
		}
		else 
		{
			boxTween.to = newPosition;
		}

		// Only one transition coroutine runs at a time, so an earlier move's delayed label and
		// arrow update cannot fire in the middle of a new move.
		if (boxTransitionCoroutine != null)
		{
			StopCoroutine(boxTransitionCoroutine);
		}

		boxTransitionCoroutine = BoxTransitionCoroutine();
		StartCoroutine(boxTransitionCoroutine);
	}

	IEnumerator boxTransitionCoroutine;

	IEnumerator BoxTransitionCoroutine()
	{
		// After the tween's duration, the label and arrows are set from stepIndex as it stands
		// then, not as it was when the move started. While the box travels, the label stays empty,
		// as NextStep set it.
		boxTween.PlayForward();
		yield return new WaitForSeconds(boxTween.duration);
		boxLabel.text = steps[stepIndex].textBox;
		SetArrowState(steps[stepIndex].directions, true);
	}

	public virtual void NextStep()
	{
		// Removes NextStep and every recorded next and stop callback from the triggers of the step
		// being left, then empties all four tracking lists, so later clicks on those triggers no
		// longer drive the tour.
		lastTriggerNext.TrimExcess();
		foreach (UIEventTrigger nextEventTrigger in lastTriggerNext)
		{
			EventDelegate.Remove(nextEventTrigger.onClick, NextStep);

			foreach (EventDelegate.Callback temp in nextDelegates)
			{
				EventDelegate.Remove(nextEventTrigger.onClick, temp);
			}
		}

		lastTriggerExit.TrimExcess();
		foreach (UIEventTrigger exitEventTrigger in lastTriggerExit)
		{
			EventDelegate.Remove(exitEventTrigger.onClick, exitDelegate);
			EventDelegate.Remove(exitEventTrigger.onClick, Stop);

			foreach (EventDelegate.Callback temp in stopDelegates)
			{
				EventDelegate.Remove(exitEventTrigger.onClick, temp);
			}
		}

		lastTriggerNext.Clear();
		lastTriggerExit.Clear();

		nextDelegates.Clear();
		stopDelegates.Clear();

		// The old step's arrows are hidden before stepIndex moves on. Afterwards the index would
		// point at the new step. stepIndex must be below steps.Count - 1 on entry, since the
		// incremented index is read without a bounds check.
		SetArrowState(steps[stepIndex].directions, false);
		stepIndex++;

		// Grows or shrinks the box only when the next step's boxState differs from the current
		// isBoxOpen, so two OPEN steps in a row do not replay the height tween.
		if (steps[stepIndex].boxState == BoxState.OPEN && !isBoxOpen)
		{
			EnableNextButton();
		}
		else if (steps[stepIndex].boxState == BoxState.CLOSE && isBoxOpen)
		{
			DisableNextButton();
		}
		
		EventDelegate.Execute(steps[stepIndex].Actions);
		boxLabel.text = "";
		BoxTransition(steps[stepIndex].positionBox, steps[stepIndex].MayApplyIphoneXOffset);
	}

	/// <summary>
	/// directions must hold at least one entry, since directions[0] is read unconditionally.
	/// Example: [UP, RIGHT] gives mask 1|8 = 9, so arrows[0] and arrows[3] are set to state. A step
	/// with only NONE gives 0 and touches no arrow. With state false, only the listed arrows are
	/// hidden.
	/// </summary>
	public void SetArrowState(List<BoxDirection> directions, bool state)
	{
		BoxDirection direct = directions[0];

		for (int i = 1; i < directions.Count; i++)
			direct = direct | directions[i];

		if ((direct & BoxDirection.UP) == BoxDirection.UP)
			_managerLegacy.arrows[0].SetActive(state);
		if ((direct & BoxDirection.DOWN) == BoxDirection.DOWN)
			_managerLegacy.arrows[1].SetActive(state);
		if ((direct & BoxDirection.LEFT) == BoxDirection.LEFT)
			_managerLegacy.arrows[2].SetActive(state);
		if ((direct & BoxDirection.RIGHT) == BoxDirection.RIGHT)
			_managerLegacy.arrows[3].SetActive(state);
		if ((direct & BoxDirection.TOPLEFT) == BoxDirection.TOPLEFT)
			_managerLegacy.arrows[4].SetActive(state);
		if ((direct & BoxDirection.DOWNLEFT) == BoxDirection.DOWNLEFT)
			_managerLegacy.arrows[5].SetActive(state);
		if ((direct & BoxDirection.TOPRIGHT) == BoxDirection.TOPRIGHT)
			_managerLegacy.arrows[6].SetActive(state);
		if ((direct & BoxDirection.DOWNRIGHT) == BoxDirection.DOWNRIGHT)
			_managerLegacy.arrows[7].SetActive(state);
	}

	/// <summary>
	/// Jumps to any step instead of the following one. Unlike NextStep, it leaves nextDelegates
	/// filled, it reads the target step's boxState before hiding the old arrows, and it fades the
	/// box in with ShowGuidedTour.
	/// </summary>
	public virtual void NextStepWithIndex(int index)
	{
		lastTriggerNext.TrimExcess();
		foreach (UIEventTrigger nextEventTrigger in lastTriggerNext)
		{
			EventDelegate.Remove(nextEventTrigger.onClick, NextStep);

			foreach (EventDelegate.Callback temp in nextDelegates)
			{
				EventDelegate.Remove(nextEventTrigger.onClick, temp);
			}
		}

		lastTriggerExit.TrimExcess();
		foreach (UIEventTrigger exitEventTrigger in lastTriggerExit)
		{
			EventDelegate.Remove(exitEventTrigger.onClick, exitDelegate);
			EventDelegate.Remove(exitEventTrigger.onClick, Stop);

			foreach (EventDelegate.Callback temp in stopDelegates)
			{
				EventDelegate.Remove(exitEventTrigger.onClick, temp);
			}
		}

		lastTriggerNext.Clear();
		lastTriggerExit.Clear();

		stopDelegates.Clear();

		if (steps[index].boxState == BoxState.OPEN && !isBoxOpen)
		{
			EnableNextButton();
		}
		else if (steps[index].boxState == BoxState.CLOSE && isBoxOpen)
		{
			DisableNextButton();
		}

		// Uses stepIndex before it is replaced, so the arrows of the step being left are the ones
		// hidden.
		SetArrowState(steps[stepIndex].directions, false);		

		stepIndex = index; 

		EventDelegate.Execute(steps[stepIndex].Actions);

		ShowGuidedTour();
		boxLabel.text = "";
		BoxTransition(steps[stepIndex].positionBox, steps[stepIndex].MayApplyIphoneXOffset);
	}

	public virtual void StartGuidedTour()
	{
		// Restarts from the first step whatever stepIndex held, places the box at once and fades
		// it in.
		stepIndex = 0;
		InitBox();
		ShowGuidedTour();
	}

	public virtual void HideGuidedTour()
	{
		// Plays the box's alpha tween backwards to fade it out. ShowGuidedTour plays the same
		// tween forward.
		boxAlpha.PlayReverse();
	}

	public virtual void ShowGuidedTour()
	{
		boxAlpha.PlayForward();
	}

	/// <summary>
	/// Ends the tour. Besides the cleanup done by NextStep, it also removes stop callbacks from
	/// next triggers, because SetNextRoutineEnd hooks Stop onto next triggers.
	/// </summary>
	public virtual void Stop()
	{
		lastTriggerNext.TrimExcess();
		foreach (UIEventTrigger nextEventTrigger in lastTriggerNext)
		{
			EventDelegate.Remove(nextEventTrigger.onClick, NextStep);

			foreach (EventDelegate.Callback temp in nextDelegates)
			{
				EventDelegate.Remove(nextEventTrigger.onClick, temp);
			}

			foreach (EventDelegate.Callback temp in stopDelegates)
			{
				EventDelegate.Remove(nextEventTrigger.onClick, temp);
			}
		}

		lastTriggerExit.TrimExcess();
		foreach (UIEventTrigger exitEventTrigger in lastTriggerExit)
		{
			EventDelegate.Remove(exitEventTrigger.onClick, exitDelegate);
			EventDelegate.Remove(exitEventTrigger.onClick, Stop);

			foreach (EventDelegate.Callback temp in stopDelegates)
			{
				EventDelegate.Remove(exitEventTrigger.onClick, temp);
			}
		}

		lastTriggerNext.Clear();
		lastTriggerExit.Clear();
		stopDelegates.Clear();

		HideGuidedTour();

		// Collapses the box only if it counts as open, so a closed box does not replay the reverse
		// height tween.
		if (isBoxOpen)
			DisableNextButton();

		// Hides all arrows, not just the current step's, because the tour may stop in the middle
		// of any step.
		foreach (GameObject arrow in _managerLegacy.arrows)
			arrow.SetActive(false);

		// Allow the user to click back
		if (_managerLegacy.isGuidedVisiteInProgress)
			_managerLegacy.isGuidedVisiteInProgress = false;
	}

	public void EnableNextButton()
	{
		// Runs as a coroutine, so the button appears only after the box has grown.
		StartCoroutine(EnableNextButtonRoutine());
	}

	public IEnumerator EnableNextButtonRoutine()
	{	
		boxHeight.PlayForward();
		
		yield return new WaitForSeconds(boxHeight.duration);
		nextButton.SetActive(true);
		// isBoxOpen turns true only after the wait, so while the box is growing it still counts as
		// closed for NextStep and Stop.
		isBoxOpen = true;	
	}

	public void DisableNextButton()
	{
		nextButton.SetActive(false);
		// Closes at once, with no wait: the button disappears first, then the box shrinks, and
		// isBoxOpen is false straight away.
		boxHeight.PlayReverse();

		isBoxOpen = false;
	}

	/// <summary>
	/// Set callback on every MenuButton to stop the tutorial
	/// </summary>
	/// <param name="menuButton">Menu button.</param>
	/// <param name="subMenuButton">Sub menu button.</param>
	protected IEnumerator SetStopButtonOnMenu(Transform menuButton, Transform subMenuButton)
	{
		// Wait for popup showing
		yield return null;

		// Wait for special popup showing

		yield return null;

		// Hooks Stop onto every non-null trigger in the manager's menuThatExitGuide except the one
		// or two given buttons, and records each for removal. If both parameters are null, as in
		// the shorter overloads, every non-null entry is hooked.
		for (int i = 0; i < _managerLegacy.menuThatExitGuide.Count; i++)
		{
			if (_managerLegacy.menuThatExitGuide[i] != null && _managerLegacy.menuThatExitGuide[i].transform != subMenuButton && _managerLegacy.menuThatExitGuide[i].transform != menuButton)
			{
				EventDelegate.Callback element = Stop;

				stopDelegates.Add(element);
				EventDelegate.Add(_managerLegacy.menuThatExitGuide[i].onClick, element);
				lastTriggerExit.Add(_managerLegacy.menuThatExitGuide[i]);
			}
		}
	}

	protected IEnumerator SetStopButtonOnMenu(Transform menuButton)
	{
		return SetStopButtonOnMenu(menuButton, null);
	}

	protected IEnumerator SetStopButtonOnMenu()
	{
		return SetStopButtonOnMenu(null, null);
	}

	/// <summary>
	/// Checks every frame for a loaded popup with this name and keeps waiting as long as none is
	/// found. Then it hands the popup's T component to callBack, if callBack is not null.
	/// </summary>
	protected IEnumerator WaitForPopup<T>(string popupName, System.Action<T> callBack) where T : AMPopup
	{
		AMPopupData data = null;

		while ((data = AMPopupManager.instance.GetLoadedPopup(popupName)) == null)
		{
			yield return null;
		}
		if (callBack != null)
		{
			callBack(data.popupObject.GetComponent<T>());
		}
	}

	/// <summary>
	/// Hooks Stop onto the trigger one frame after the coroutine starts, so clicking it ends the
	/// tour instead of advancing it. Stop is recorded in stopDelegates and the trigger in
	/// lastTriggerNext for later removal.
	/// </summary>
	protected IEnumerator SetNextRoutineEnd(UIEventTrigger nextEventTrigger)
	{
		yield return null;

		EventDelegate.Callback element = Stop;

		Debug.Log(this+" added stop action");

		stopDelegates.Add(element);
		EventDelegate.Add(nextEventTrigger.onClick, element);
		lastTriggerNext.Add(nextEventTrigger);
	}

	/// <summary>
	/// The list must not be null. Every trigger in it gets Stop and is recorded for later removal.
	/// </summary>
	protected IEnumerator SetNextRoutineEnd(List<UIEventTrigger> nextEventTrigger)
	{
		yield return null;

		foreach (UIEventTrigger temp in nextEventTrigger)
		{
			Debug.Log(this+" added stop action");
			EventDelegate.Callback element = Stop;

			stopDelegates.Add(element);
			EventDelegate.Add(temp.onClick, element);
		}
		lastTriggerNext.AddRange(nextEventTrigger);
	}

	protected IEnumerator SetNextRoutineEnd(UIEventTrigger nextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger)
	{
		yield return null;

		// A null next trigger is skipped. The exit hook is still set up if an exit index or
		// trigger is given.
		if (nextEventTrigger != null)
		{
			Debug.Log(this+" added stop action");
			EventDelegate.Callback element = Stop;

			stopDelegates.Add(element);
			EventDelegate.Add(nextEventTrigger.onClick, element);
			lastTriggerNext.Add(nextEventTrigger);
		}

		if (indexExitStep != -1 || exitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

	/// <summary>
	/// Hooks Stop onto every trigger in the list. indexExitStep takes no part here.
	/// </summary>
	protected IEnumerator SetNextRoutineEnd(List<UIEventTrigger> nextEventTrigger, int indexExitStep)
	{
		yield return null;

		foreach (UIEventTrigger temp in nextEventTrigger)
		{
			Debug.Log(this+" added stop action");
			EventDelegate.Callback element = Stop;

			stopDelegates.Add(element);
			EventDelegate.Add(temp.onClick, element);
		}
		lastTriggerNext.AddRange(nextEventTrigger);
	}

	/// <summary>
	/// Combines a list of end triggers with exit triggers. Either list may be null; a null exit
	/// list with an exit index other than -1 still reaches SetExitRoutine.
	/// </summary>
	protected IEnumerator SetNextRoutineEnd(List<UIEventTrigger> nextEventTrigger, int indexExitStep, List<UIEventTrigger> exitEventTrigger)
	{
		yield return null;

		if (nextEventTrigger != null)
		{
			foreach (UIEventTrigger temp in nextEventTrigger)
			{
				Debug.Log(this+" added stop action");
				EventDelegate.Callback element = Stop;

				stopDelegates.Add(element);
				EventDelegate.Add(temp.onClick, element);
			}
			lastTriggerNext.AddRange(nextEventTrigger);
		}

		if (indexExitStep != -1 || exitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

	protected IEnumerator SetNextRoutineEnd(UIEventTrigger nextEventTrigger, int indexExitStep, List<UIEventTrigger> exitEventTrigger)
	{
		yield return null;

		if (nextEventTrigger != null)
		{
			Debug.Log(this+" added stop action");
			EventDelegate.Callback element = Stop;

			stopDelegates.Add(element);
			EventDelegate.Add(nextEventTrigger.onClick, element);
			lastTriggerNext.Add(nextEventTrigger);
		}

		if (indexExitStep != -1 || exitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}	

	/// <summary>
	/// Unlike the other overloads with an exit trigger, the next list has no null check here and
	/// must be non-null.
	/// </summary>
	protected IEnumerator SetNextRoutineEnd(List<UIEventTrigger> nextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger)
	{
		yield return null;

		foreach (UIEventTrigger temp in nextEventTrigger)
		{
			Debug.Log(this+" added stop action");
			EventDelegate.Callback element = Stop;

			stopDelegates.Add(element);
			EventDelegate.Add(temp.onClick, element);
		}
		lastTriggerNext.AddRange(nextEventTrigger);

		if (indexExitStep != -1 || exitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

	/// <summary>
	/// Forwards with no exit trigger. The exit routine still starts when indexExitStep is not -1,
	/// then returns at once on the null trigger.
	/// </summary>
	protected IEnumerator SetNextRoutineEnd(UIEventTrigger nextEventTrigger, int indexExitStep)
	{
		return SetNextRoutineEnd(nextEventTrigger, indexExitStep, (UIEventTrigger)null);
	}

	/// <summary>
	/// Same as the single-trigger SetNextRoutineEnd but on onDrag. NextStep and Stop remove
	/// callbacks only from onClick.
	/// </summary>
	protected IEnumerator SetNextRoutineEndOnDrag(UIEventTrigger nextEventTrigger)
	{
		yield return null;

		Debug.Log(this+" added stop action");
		EventDelegate.Callback element = Stop;

		stopDelegates.Add(element);
		EventDelegate.Add(nextEventTrigger.onDrag, element);
		lastTriggerNext.Add(nextEventTrigger);
	}

	/// <summary>
	/// indexNextStep -1 means advance with NextStep. Any other value hooks a lambda that jumps to
	/// that step. Example: indexNextStep 4 makes a click run NextStepWithIndex(4).
	/// </summary>
	protected IEnumerator SetNextRoutine(int indexNextStep, UIEventTrigger nextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger)
	{
		yield return null;

		if (nextEventTrigger != null)
		{
			if (indexNextStep == -1)
			{
				// The method group is stored in nextDelegates as well, so the unhooking in
				// NextStep covers it even though NextStep is also removed directly.
				EventDelegate.Callback element = NextStep;
				nextDelegates.Add(element);
				EventDelegate.Add(nextEventTrigger.onClick, element);
			}
			else
			{
				// The lambda captures indexNextStep, and only this stored instance can later
				// remove it from onClick.
				EventDelegate.Callback element = () => { NextStepWithIndex(indexNextStep); };
				nextDelegates.Add(element);
				EventDelegate.Add(nextEventTrigger.onClick, element);
			}
			lastTriggerNext.Add(nextEventTrigger);
		}

		// An exit is set up when either an exit index or an exit trigger is given. With index -1
		// and a trigger, the exit callback receives -1.
		if (indexExitStep != -1 || exitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

	/// <summary>
	/// Same as the single-trigger version for each trigger in the list. A null list skips the next
	/// hooks but not the exit setup.
	/// </summary>
	protected IEnumerator SetNextRoutine(int indexNextStep, List<UIEventTrigger> listNextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger)
	{
		yield return null;

		if (listNextEventTrigger != null)
		{
			foreach (UIEventTrigger temp in listNextEventTrigger)
			{
				if (indexNextStep == -1)
				{
					EventDelegate.Callback element = NextStep;
					nextDelegates.Add(element);
					EventDelegate.Add(temp.onClick, element);
				}
				else
				{
					EventDelegate.Callback element = () => { NextStepWithIndex(indexNextStep); };
					nextDelegates.Add(element);
					EventDelegate.Add(temp.onClick, element);
				}
				lastTriggerNext.Add(temp);
			}
		}

		if (indexExitStep != -1 || exitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

	/// <summary>
	/// Both next and exit triggers come as lists. The exit list goes to the list form of
	/// SetExitRoutine, which needs it non-null.
	/// </summary>
	protected IEnumerator SetNextRoutine(int indexNextStep, List<UIEventTrigger> listNextEventTrigger, int indexExitStep, List<UIEventTrigger> listExitEventTrigger)
	{
		yield return null;

		if (listNextEventTrigger != null)
		{
			foreach (UIEventTrigger temp in listNextEventTrigger)
			{
				if (indexNextStep == -1)
				{
					EventDelegate.Callback element = NextStep;
					nextDelegates.Add(element);
					EventDelegate.Add(temp.onClick, element);
				}
				else
				{
					EventDelegate.Callback element = () => { NextStepWithIndex(indexNextStep); };
					nextDelegates.Add(element);
					EventDelegate.Add(temp.onClick, element);
				}
				lastTriggerNext.Add(temp);
			}
		}

		if (indexExitStep != -1 || listExitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, listExitEventTrigger));
		}
	}

	/// <summary>
	/// One next trigger with a list of exit triggers. The exit list goes to the list form of
	/// SetExitRoutine, which needs it non-null.
	/// </summary>
	protected IEnumerator SetNextRoutine(int indexNextStep, UIEventTrigger nextEventTrigger, int indexExitStep, List<UIEventTrigger> listExitEventTrigger)
	{
		yield return null;

		if (nextEventTrigger != null)
		{
			if (indexNextStep == -1)
			{
				EventDelegate.Callback element = NextStep;
				nextDelegates.Add(element);
				EventDelegate.Add(nextEventTrigger.onClick, element);
			}
			else
			{
				EventDelegate.Callback element = () => { NextStepWithIndex(indexNextStep); };
				nextDelegates.Add(element);
				EventDelegate.Add(nextEventTrigger.onClick, element);
			}

			lastTriggerNext.Add(nextEventTrigger);
		}

		if (indexExitStep != -1 || listExitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, listExitEventTrigger));
		}
	}

	/// <summary>
	/// Only the next hook, no exit. A null trigger leaves everything unchanged.
	/// </summary>
	protected IEnumerator SetNextRoutine(int indexNextStep, UIEventTrigger nextEventTrigger)
	{
		yield return null;

		if (nextEventTrigger != null)
		{
			if (indexNextStep == -1)
			{
				EventDelegate.Callback element = NextStep;
				nextDelegates.Add(element);
				EventDelegate.Add(nextEventTrigger.onClick, element);
			}
			else
			{
				EventDelegate.Callback element = () => { NextStepWithIndex(indexNextStep); };
				nextDelegates.Add(element);
				EventDelegate.Add(nextEventTrigger.onClick, element);
			}

			lastTriggerNext.Add(nextEventTrigger);
		}
	}

	/// <summary>
	/// Always advances to the following step with NextStep; there is no index form here.
	/// </summary>
	protected IEnumerator SetNextRoutine(UIEventTrigger nextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger)
	{
		yield return null;

		if (nextEventTrigger != null)
		{
			EventDelegate.Callback element = NextStep;
			nextDelegates.Add(element);
			EventDelegate.Add(nextEventTrigger.onClick, element);
			lastTriggerNext.Add(nextEventTrigger);
		}

		if (indexExitStep != -1 || exitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

	/// <summary>
	/// Hooks a lambda that calls NextStep. Removing NextStep directly does not match this lambda,
	/// so removing it depends on the copy stored in nextDelegates.
	/// </summary>
	protected IEnumerator SetNextRoutine(UIEventTrigger nextEventTrigger)
	{
		yield return null;

		if (nextEventTrigger != null)
		{
			EventDelegate.Callback element = () => { NextStep(); };
			nextDelegates.Add(element);
			EventDelegate.Add(nextEventTrigger.onClick, element);
			lastTriggerNext.Add(nextEventTrigger);
		}
	}

	/// <summary>
	/// For each trigger in the list, a lambda calling NextStep. The exit triggers go to the list
	/// form of SetExitRoutine.
	/// </summary>
	protected IEnumerator SetNextRoutine(List<UIEventTrigger> nextEventTrigger, int indexExitStep, List<UIEventTrigger> exitEventTrigger)
	{
		yield return null;

		if (nextEventTrigger != null)
		{
			foreach (UIEventTrigger temp in nextEventTrigger)
			{
				EventDelegate.Callback element = () => { NextStep(); };
				nextDelegates.Add(element);
				EventDelegate.Add(temp.onClick, element);
			}
			lastTriggerNext.AddRange(nextEventTrigger);
		}

		if (indexExitStep != -1 || exitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

	/// <summary>
	/// The list must not be null. Each trigger gets its own lambda, stored so it can be removed.
	/// </summary>
	protected IEnumerator SetNextRoutine(int indexNextStep, List<UIEventTrigger> nextEventTrigger)
	{
		yield return null;

		foreach (UIEventTrigger temp in nextEventTrigger)
		{
			if (indexNextStep == -1)
			{
				EventDelegate.Callback element = () => { NextStep(); };
				nextDelegates.Add(element);
				EventDelegate.Add(temp.onClick, element);
			}
			else
			{
				EventDelegate.Callback element = () => { NextStepWithIndex(indexNextStep); };
				nextDelegates.Add(element);
				EventDelegate.Add(temp.onClick, element);
			}
		}
		lastTriggerNext.AddRange(nextEventTrigger);
	}

	/// <summary>
	/// One next trigger as a NextStep lambda, plus a list of exit triggers.
	/// </summary>
	protected IEnumerator SetNextRoutine(UIEventTrigger nextEventTrigger, int indexExitStep, List<UIEventTrigger> exitEventTrigger)
	{
		yield return null;

		if (nextEventTrigger != null)
		{
			EventDelegate.Callback element = () => { NextStep(); };
			nextDelegates.Add(element);
			EventDelegate.Add(nextEventTrigger.onClick, element);
			lastTriggerNext.Add(nextEventTrigger);
		}

		if (indexExitStep != -1 || exitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

	/// <summary>
	/// A list of next triggers as NextStep lambdas, plus at most one exit trigger.
	/// </summary>
	protected IEnumerator SetNextRoutine(List<UIEventTrigger> nextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger)
	{
		yield return null;

		if (nextEventTrigger != null)
		{
			foreach (UIEventTrigger temp in nextEventTrigger)
			{
				EventDelegate.Callback element = () => { NextStep(); };
				nextDelegates.Add(element);
				EventDelegate.Add(temp.onClick, element);
			}
			lastTriggerNext.AddRange(nextEventTrigger);
		}

		if (indexExitStep != -1 || exitEventTrigger != null)
		{
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

	/// <summary>
	/// Forwards with a null exit trigger. A non -1 index still starts SetExitRoutine, which returns
	/// at once.
	/// </summary>
	protected IEnumerator SetNextRoutine(UIEventTrigger nextEventTrigger, int indexExitStep)
	{
		return SetNextRoutine(nextEventTrigger, indexExitStep, (UIEventTrigger)null);
	}

	/// <summary>
	/// Forwards with no exit trigger, keeping the jump-or-advance choice of indexNextStep.
	/// </summary>
	protected IEnumerator SetNextRoutine(int indexNextStep, UIEventTrigger nextEventTrigger, int indexExitStep)
	{
		return SetNextRoutine(indexNextStep, nextEventTrigger, indexExitStep, (UIEventTrigger)null);
	}

	/// <summary>
	/// Builds a new EventDelegate with exitDelegate's target and method, and sets its first
	/// parameter to index. Example: index 2 makes a click call the exit method with 2. A null
	/// trigger ends the coroutine after one frame without hooking anything.
	/// </summary>
	protected IEnumerator SetExitRoutine(int index, UIEventTrigger eventTrigger)
	{	
		yield return null;

		if (eventTrigger == null)
			yield break;

		Debug.Log("SET EXIT ROUTINE+"+eventTrigger, eventTrigger.gameObject);

		EventDelegate element = new EventDelegate(exitDelegate.target, exitDelegate.methodName);
		element.parameters[0].value = index;
		EventDelegate.Add(eventTrigger.onClick, element);
		lastTriggerExit.Add(eventTrigger);
	}

	protected IEnumerator SetExitRoutine(int index, List<UIEventTrigger> eventTrigger)
	{
		yield return null;

		// A single EventDelegate instance is shared by every trigger in the list. The list must be
		// non-null, since it is iterated without a check.
		EventDelegate element = new EventDelegate(exitDelegate.target, exitDelegate.methodName);
		element.parameters[0].value = index;
		foreach (UIEventTrigger temp in eventTrigger)
			EventDelegate.Add(temp.onClick, element);

		lastTriggerExit.AddRange(eventTrigger);
	}

	/// <summary>
	/// Updates only the stored step texts. The label already on screen keeps its old text until
	/// InitBox, BoxTransitionCoroutine or another step change writes it again.
	/// </summary>
	void LocalizeEvent()
	{
		for (int i = 0; i < steps.Count; i++)
		{
			
				steps[i].textBox = I2.Loc.LocalizationManager.GetTermTranslation(steps[i].keyTraduction);
			
		}
	}
}
