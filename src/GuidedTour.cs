/*
 * Runs one step-by-step guided tour: each serialized step places a shared box, sets its localized
 * text, fires its actions and shows arrows that belong to the GuidedTourManager on the same
 * GameObject. Start caches the box's tweens, label and next button and localizes every step, so it
 * must run before InitBox, NextStep or any wiring coroutine. StartGuidedTour resets to step 0 and
 * fades the box in. NextStep and NextStepWithIndex first detach every click handler recorded in
 * lastTriggerNext, lastTriggerExit and the delegate lists, then tween the box and fill its label
 * once it lands. The protected coroutines wait a frame, attach NextStep, NextStepWithIndex or Stop
 * to UI triggers and record them, so the next transition or Stop can detach them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GuidedTour : MonoBehaviour {
	
	/// <summary>
	/// One tour step as edited in the inspector; the steps list is indexed by stepIndex.
	/// </summary>
	[System.Serializable]
	public class Step {
		
		/// <summary>
		/// Local position of the box; Start doubles it when AMTools.isHD, so (100, -50, 0) becomes
		/// (200, -100, 0).
		/// </summary>
		public Vector3 positionBox;

		/// <summary>
		/// Localization key; textBox is overwritten from it in Start and on every localize event,
		/// so text typed into textBox itself is replaced.
		/// </summary>
		public string keyTraduction;

		public string textBox;
		
		/// <summary>
		/// Executed on entering the step (InitBox, NextStep, NextStepWithIndex) before the box
		/// starts moving, so these actions can start the wiring coroutines for the step.
		/// </summary>
		public List<EventDelegate> Actions = new List<EventDelegate>();

		/// <summary>
		/// Combined into one flag mask by SetArrowState; shown when the box lands, hidden when the
		/// step is left.
		/// </summary>
		public List<BoxDirection> directions = new List<BoxDirection>();

		/// <summary>
		/// Only acts when it differs from isBoxOpen: OPEN expands the box and reveals the next
		/// button, CLOSE hides it and shrinks the box.
		/// </summary>
		public BoxState boxState;
	}

	#region Enum
	public enum BoxState {
		OPEN,
		CLOSE
	}

	//Must be powers of 2 (bit flags)
	public enum BoxDirection {
		/// <summary>
		/// SetArrowState maps the flags in declaration order, UP to manager.arrows[0] through
		/// DOWNRIGHT to arrows[7]; NONE matches no test and toggles nothing.
		/// </summary>
		UP = 1,
		DOWN = 2,
		LEFT = 4,
		RIGHT = 8,
		TOPLEFT = 16,
		DOWNLEFT = 32,
		TOPRIGHT = 64,
		DOWNRIGHT = 128,
		NONE = 0
	}
	
	#endregion

	#region GuideTour Setup

	[Header("Guide related")]

	public int pageId;

	public int eventId;
	
	/// <summary>
	/// Zero-based index into steps; also read and written from outside through
	/// GuidedTourManager.CurrentStep.
	/// </summary>
	public int stepIndex;

	public List<Step> steps;

	// The agenda objective (appName) that the newer guided tours follow.
	public string ObjectiveId;

	public List<Step> Steps { get { return steps; } }

    [Header("Events Next/Exit")]

    public List<UIEventTrigger> lastTriggerNext;
    /// <summary>
    /// Triggers wired during the current step, kept so the next transition or Stop can detach their
    /// handlers; Start replaces both lists with empty ones, discarding inspector values.
    /// </summary>
    public List<UIEventTrigger> lastTriggerExit;
	/// <summary>
	/// EventDelegate.Remove needs the same callback instance that was added, and every anonymous
	/// delegate is a new instance, so each one is stored here until it is removed.
	/// </summary>
	protected List<EventDelegate.Callback> nextDelegates;
	protected List<EventDelegate.Callback> stopDelegates;


	#endregion

	//Local references
	GuidedTourManager manager;

    TweenPosition boxTween;

	protected UILabel boxLabel;

    TweenAlpha boxAlpha;
    TweenHeight boxHeight;

    GameObject nextButton;
    protected UIEventTrigger nextButtonTrigger;

	/// <summary>
	/// SetExitRoutine clones its target and method name into a new EventDelegate and writes the
	/// exit step index into parameters[0], so the method it names needs at least one parameter.
	/// </summary>
	protected EventDelegate exitDelegate;

    protected bool initPosition = true;

    /// <summary>
    /// Becomes true only after the expand tween has finished, but false at once on
    /// DisableNextButton.
    /// </summary>
    protected bool isBoxOpen = false;

	//Coroutine
	IEnumerator boxTransitionCoroutine;

	
	/// <summary>
	/// Needs GuidedTourManager on the same GameObject, and a box with "Label" and "NextButton"
	/// children, or the lookups below throw.
	/// </summary>
	protected virtual void Start() {
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;

        manager = GetComponent<GuidedTourManager>();

        boxTween = manager.boxObject.GetComponent<TweenPosition>();

        boxLabel = manager.boxObject.transform.Find("Label").GetComponent<UILabel>();

        boxAlpha = manager.boxObject.GetComponent<TweenAlpha>();

		boxHeight = manager.boxObject.GetComponent<TweenHeight>();
		
		nextButton = manager.boxObject.transform.Find("NextButton").gameObject;
		nextButtonTrigger = nextButton.GetComponent<UIEventTrigger>();

        for (int i = 0; i < steps.Count; i++)
        {
			steps[i].textBox = I2.Loc.ScriptLocalization.Get(steps[i].keyTraduction);
			
			// Scales positions in place, once for each run of Start.
			if(AMTools.isHD) {
				steps[i].positionBox *= 2;
			}

        }
	
		lastTriggerNext = new List<UIEventTrigger>();
		lastTriggerExit = new List<UIEventTrigger>();

		nextDelegates = new List<EventDelegate.Callback>();
		stopDelegates = new List<EventDelegate.Callback>();

		// Tours always begin at the first step; StartGuidedTour resets it again.
		stepIndex = 0;
	}

	/// <summary>
	/// Places the box at once with no tween, unlike BoxTransition, then sets the text, runs the
	/// actions and shows the arrows of the current step.
	/// </summary>
	public void InitBox() {
		
        boxAlpha.transform.localPosition = steps[stepIndex].positionBox;
		
        boxLabel.text = steps[stepIndex].textBox;
		
		EventDelegate.Execute(steps[stepIndex].Actions);
		
		SetArrowState(steps[stepIndex].directions, true);

	}

	/// <summary>
	/// Restarts the position tween from wherever the box is now, so a transition that interrupts
	/// another starts from the box's midway position.
	/// </summary>
	public void BoxTransition(Vector3 newPosition) {
		boxTween.enabled = false;
		boxTween.from = boxAlpha.transform.localPosition;
		boxTween.ResetToBeginning();
		boxTween.to = newPosition;
		// Without stopping it, the earlier coroutine would wake before the new tween ends and fill
		// the label and arrows early.
		if(boxTransitionCoroutine != null) {
			StopCoroutine(boxTransitionCoroutine);
		}
		boxTransitionCoroutine = BoxTransitionCoroutine();
		StartCoroutine(boxTransitionCoroutine);
	}
	
	/// <summary>
	/// Label and arrows are read from stepIndex when the wait ends, not when the tween starts.
	/// </summary>
	IEnumerator BoxTransitionCoroutine() {
		boxTween.PlayForward();
		yield return new WaitForSeconds(boxTween.duration);

		boxLabel.text = steps[stepIndex].textBox;

		SetArrowState(steps[stepIndex].directions, true);
	}

	/// <summary>
	/// Detaches everything the previous step wired, hides its arrows, then advances by one; steps
	/// must hold an entry at stepIndex + 1 or the indexing throws.
	/// </summary>
	public virtual void NextStep() {
		// TrimExcess only shrinks capacity; the loops below do the detaching.
		lastTriggerNext.TrimExcess();
		
		foreach(UIEventTrigger trigg in lastTriggerNext) {
			EventDelegate.Remove(trigg.onClick, NextStep);
			
			foreach(EventDelegate.Callback del in nextDelegates) {
				EventDelegate.Remove(trigg.onClick, del);
			}
		}

		lastTriggerExit.TrimExcess();

		foreach(UIEventTrigger trigg in lastTriggerExit) {
			// Exit triggers may hold the exitDelegate copy, a direct Stop handler or recorded stop
			// callbacks, so all three kinds are removed.
			EventDelegate.Remove(trigg.onClick, exitDelegate);
			EventDelegate.Remove(trigg.onClick, Stop);
			
			foreach(EventDelegate.Callback del in stopDelegates) {
				EventDelegate.Remove(trigg.onClick, del);
			}
		}

		lastTriggerNext.Clear();
		lastTriggerExit.Clear();
		
		nextDelegates.Clear();
		stopDelegates.Clear();

        // Must run before the increment so the arrows of the step being left are hidden.
        SetArrowState(steps[stepIndex].directions, false);

		stepIndex++;

		// Resizes the box only on a change: step OPEN while closed expands, step CLOSE while open
		// collapses.
		if(steps[stepIndex].boxState == BoxState.OPEN && !isBoxOpen) {
			EnableNextButton();
		} else if(steps[stepIndex].boxState == BoxState.CLOSE && isBoxOpen) {
			DisableNextButton();
		}


		EventDelegate.Execute(steps[stepIndex].Actions);

		// The label stays empty while the box travels; BoxTransitionCoroutine fills it on arrival.
		boxLabel.text = string.Empty;

		BoxTransition(steps[stepIndex].positionBox);

	}

    /// <summary>
    /// Folds the list into one mask and toggles only the arrows whose flag is set; other arrows
    /// keep their state. Example: [UP, TOPRIGHT] gives 1 | 64 = 65, so arrows[0] and arrows[6] are
    /// set to state. An empty list gives NONE and nothing changes.
    /// </summary>
    public void SetArrowState(List<BoxDirection> directions, bool state)
    {
        BoxDirection dir = directions.Count > 0 ? directions[0] : BoxDirection.NONE;

        for(int i = 1; i < directions.Count; i++) {
            dir |= directions[i];
        }
        
        if((dir & BoxDirection.UP) == BoxDirection.UP)
        {
			manager.arrows[0].SetActive(state);
        }

        if ((dir & BoxDirection.DOWN) == BoxDirection.DOWN)
        {
			manager.arrows[1].SetActive(state);
        }

        if ((dir & BoxDirection.LEFT) == BoxDirection.LEFT)
        {
			manager.arrows[2].SetActive(state);
        }

        if ((dir & BoxDirection.RIGHT) == BoxDirection.RIGHT)
        {
			manager.arrows[3].SetActive(state);
        }

        if ((dir & BoxDirection.TOPLEFT) == BoxDirection.TOPLEFT)
        {
			manager.arrows[4].SetActive(state);
        }

        if ((dir & BoxDirection.DOWNLEFT) == BoxDirection.DOWNLEFT)
        {
			manager.arrows[5].SetActive(state);
        }

        if ((dir & BoxDirection.TOPRIGHT) == BoxDirection.TOPRIGHT)
        {
			manager.arrows[6].SetActive(state);
        }
        
        if ((dir & BoxDirection.DOWNRIGHT) == BoxDirection.DOWNRIGHT)
        {
			manager.arrows[7].SetActive(state);
        }
    }
	
	/// <summary>
	/// Like NextStep but jumps to any index, for example back to an earlier step, and also fades
	/// the box in again.
	/// </summary>
	public virtual void NextStepWithIndex(int index) {
        
		lastTriggerNext.TrimExcess();

		foreach(UIEventTrigger trigg in lastTriggerNext) {
			Debug.LogWarning("REMOVING EVENT ON EVENTTRIGGER:" + trigg.name);
			EventDelegate.Remove(trigg.onClick, NextStep);
			
			foreach(EventDelegate.Callback del in nextDelegates) {
				EventDelegate.Remove(trigg.onClick, del);
			}
		}

		lastTriggerExit.TrimExcess();

		foreach(UIEventTrigger trigg in lastTriggerExit) {
			EventDelegate.Remove(trigg.onClick, exitDelegate);
			EventDelegate.Remove(trigg.onClick, Stop);
			
			foreach(EventDelegate.Callback del in stopDelegates) {
				EventDelegate.Remove(trigg.onClick, del);
			}
		}

		lastTriggerNext.Clear();
		lastTriggerExit.Clear();

		stopDelegates.Clear();

		// Box size follows the target step, checked before stepIndex changes.
		if(steps[index].boxState == BoxState.OPEN && !isBoxOpen) {
			EnableNextButton();
		} else if(steps[index].boxState == BoxState.CLOSE && isBoxOpen) {
			DisableNextButton();
		}

		// Still the old stepIndex here, so the step being left hides its arrows; it must precede
		// the assignment.
		SetArrowState(steps[stepIndex].directions, false);

		stepIndex = index;
		
		EventDelegate.Execute(steps[stepIndex].Actions);
		
		// Brings the box back if HideGuidedTour had faded it out.
		ShowGuidedTour();
		
        
		boxLabel.text = string.Empty;
		
		BoxTransition(steps[stepIndex].positionBox);
	}

    /// <summary>
    /// InitBox rather than BoxTransition, so the first step appears in place without sliding.
    /// </summary>
    public virtual void StartGuidedTour() {
		stepIndex = 0;
        
		InitBox();

		ShowGuidedTour();
	}

	public virtual void HideGuidedTour() {
		boxAlpha.PlayReverse();
	}

	public virtual void ShowGuidedTour() {
		boxAlpha.PlayForward();
	}

	/// <summary>
	/// Detaches every handler this tour wired, fades the box out, collapses it if open, hides all
	/// arrows and clears the manager's in-progress flag.
	/// </summary>
	public virtual void Stop() {
        
		lastTriggerNext.TrimExcess();
		
		foreach(UIEventTrigger trigg in lastTriggerNext) {
			EventDelegate.Remove(trigg.onClick, NextStep);
			
			foreach(EventDelegate.Callback del in nextDelegates) {
				EventDelegate.Remove(trigg.onClick, del);
			}
			
			// SetNextRoutineEnd puts Stop callbacks on triggers it records in lastTriggerNext, so
			// stop callbacks are removed from those triggers too.
			foreach(EventDelegate.Callback del in stopDelegates) {
				EventDelegate.Remove(trigg.onClick, del);
			}
		}

		lastTriggerExit.TrimExcess();

		foreach(UIEventTrigger trigg in lastTriggerExit) {
			EventDelegate.Remove(trigg.onClick, exitDelegate);
			EventDelegate.Remove(trigg.onClick, Stop);
			
			foreach(EventDelegate.Callback del in stopDelegates) {
				EventDelegate.Remove(trigg.onClick, del);
			}
		}

		lastTriggerNext.Clear();
		lastTriggerExit.Clear();

		stopDelegates.Clear();
		
		boxAlpha.PlayReverse();

		if(isBoxOpen) {
			DisableNextButton();
		}

		// Hides every arrow, not just those of the current step.
		foreach(UnityEngine.GameObject arrow in manager.arrows) {
			arrow.SetActive(false);
		}

		if(manager.isGuidedVisiteInProgress)
			manager.isGuidedVisiteInProgress = false;
	}



    public void EnableNextButton() {
		StartCoroutine(EnableNextButtonRoutine());
	}
	
	/// <summary>
	/// The next button appears and isBoxOpen becomes true only after the height tween has run its
	/// duration.
	/// </summary>
	public IEnumerator EnableNextButtonRoutine() {
		boxHeight.PlayForward();
		
		yield return new WaitForSeconds(boxHeight.duration);
		
		nextButton.SetActive(true);

		isBoxOpen = true;
	}
	
	/// <summary>
	/// Unlike enabling, this takes effect at once and does not wait for the tween.
	/// </summary>
	public void DisableNextButton() {
		nextButton.SetActive(false);

		boxHeight.PlayReverse();

		isBoxOpen = false;
	}


	#region SpecialGuidedTourAction

	/// <summary>
	/// Waits two frames, then makes every exit menu except the two given buttons end the tour when
	/// clicked; null entries are skipped.
	/// </summary>
	protected IEnumerator SetStopButtonOnMenu(Transform menuButton, Transform subMenuButton) {
		yield return null;
		yield return null;

		for(int i = 0; i < manager.menuThatExitGuide.Count; i++) {
			if(manager.menuThatExitGuide[i] != null && manager.menuThatExitGuide[i].transform != subMenuButton && manager.menuThatExitGuide[i].transform != menuButton) {

				// Local name shadows the field; a fresh instance per menu is recorded in
				// stopDelegates so Stop can remove it.
				EventDelegate.Callback exitDelegate = delegate() {
					Stop();
				};

				stopDelegates.Add(exitDelegate);

				EventDelegate.Add(manager.menuThatExitGuide[i].onClick, exitDelegate);

				lastTriggerExit.Add(manager.menuThatExitGuide[i]);
			}
		}
	}

	/// <summary>
	/// Polls once a frame, for as long as the named popup isn't loaded, then hands its component of
	/// type T to the callback.
	/// </summary>
	protected IEnumerator WaitForPopup<T>(string popupName, System.Action<T> callBack) where T : AMPopup {
		AMPopupData popup = null;
		
		while((popup = AMPopupManager.instance.GetLoadedPopup(popupName)) == null)
			yield return null;
		
		if(callBack != null)
			callBack(popup.popupObject.GetComponent<T>());

	}

	#endregion

	#region Add Event on trigger
	
	#region NextStep methods

	/// <summary>
	/// For a last step: the trigger ends the tour instead of advancing. It is recorded in
	/// lastTriggerNext with its callback in stopDelegates, which is where Stop looks for it.
	/// </summary>
	protected IEnumerator SetNextRoutineEnd(UIEventTrigger nextEventTrigger) {
        yield return null;

		EventDelegate.Callback nextDelegate = delegate() {
			Stop();
		};

		stopDelegates.Add(nextDelegate);

        EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);

        // A one-element range, so this is the same as adding the trigger alone.
        lastTriggerNext.AddRange(new List<UIEventTrigger>() { nextEventTrigger });
	}

	protected IEnumerator SetNextRoutineEnd(List<UIEventTrigger> nextEventTrigger) {
        yield return null;

        foreach(UIEventTrigger eT in nextEventTrigger) {
			EventDelegate.Callback nextDelegate = delegate() {
				Stop();
			};
			
			stopDelegates.Add(nextDelegate);
			
			EventDelegate.Add(eT.onClick, nextDelegate);
		}

		lastTriggerNext.AddRange(nextEventTrigger);
	}

	protected IEnumerator SetNextRoutineEnd(UIEventTrigger nextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger) {
        yield return null;
		
		if(nextEventTrigger != null) {
			EventDelegate.Callback nextDelegate = delegate() {
				Stop();
			};
			
			stopDelegates.Add(nextDelegate);
			
			EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);

			lastTriggerNext.Add(nextEventTrigger);
		}

		// With indexExitStep -1 and no trigger nothing is wired; a null trigger with an index only
		// starts a coroutine that returns after a frame.
		if(indexExitStep != -1 || exitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}


    protected IEnumerator SetNextRoutineEnd(List<UIEventTrigger> nextEventTrigger, int indexExitStep) {
        yield return null;

        foreach (UIEventTrigger eT in nextEventTrigger) {
			EventDelegate.Callback nextDelegates = delegate() {
				Stop();
			};
			
			stopDelegates.Add(nextDelegates);
			
			EventDelegate.Add(eT.onClick, nextDelegates);
		}

        lastTriggerNext.AddRange(nextEventTrigger);
	}

    protected IEnumerator SetNextRoutineEnd(List<UIEventTrigger> nextEventTrigger, int indexExitStep, List<UIEventTrigger> exitEventTrigger) {
        yield return null;

        foreach (UIEventTrigger eT in nextEventTrigger) {
			EventDelegate.Callback nextDelegate = delegate() {
				Stop();
			};
			
			stopDelegates.Add(nextDelegate);
			
			EventDelegate.Add(eT.onClick, nextDelegate);
		}

		lastTriggerNext.AddRange(nextEventTrigger);

		if(indexExitStep != -1 || exitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}


    protected IEnumerator SetNextRoutineEnd(UIEventTrigger nextEventTrigger, int indexExitStep, List<UIEventTrigger> exitEventTrigger) {
        yield return null;

		EventDelegate.Callback nextDelegate = delegate() {
			Stop();
		};
		
		stopDelegates.Add(nextDelegate);
		
		EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);

        lastTriggerNext.Add(nextEventTrigger);

		
		if(indexExitStep != -1 || exitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

    protected IEnumerator SetNextRoutineEnd(List<UIEventTrigger> nextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger) {
        yield return null;

        foreach (UIEventTrigger eT in nextEventTrigger) {
			EventDelegate.Callback nextDelegate = delegate() {
				Stop();
			};
			
			stopDelegates.Add(nextDelegate);
			
			EventDelegate.Add(eT.onClick, nextDelegate);
		}

		lastTriggerNext.AddRange(nextEventTrigger);

		
		if(indexExitStep != -1 || exitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}



    /// <summary>
    /// indexNextStep -1 makes a click advance by one through NextStep; any other value jumps, for
    /// example 4 calls NextStepWithIndex(4).
    /// </summary>
    protected IEnumerator SetNextRoutine(int indexNextStep, UIEventTrigger nextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger) {
        yield return null;
		
		if(nextEventTrigger != null) {
            if (indexNextStep == -1) {
				// Each registration gets its own wrapper instance, tracked in nextDelegates so it
				// can be removed later.
				EventDelegate.Callback nextDelegate = delegate() {
					NextStep();
				};
				
				nextDelegates.Add(nextDelegate);
				
				EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);
			} else {
				EventDelegate.Callback nextDelegate = delegate() {
					NextStepWithIndex(indexNextStep);
				};
				
				nextDelegates.Add(nextDelegate);
				
				EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);

			}

			Debug.Log("Should add " + nextEventTrigger.name + " to the list");
			// Recorded so the next transition or Stop detaches this handler.
			lastTriggerNext.Add(nextEventTrigger);
		}
		
		if(indexExitStep != -1 || exitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

    /// <summary>
    /// Same wiring as the single-trigger version, repeated for each trigger in the list; a null
    /// list wires nothing for next.
    /// </summary>
    protected IEnumerator SetNextRoutine(int indexNextStep, List<UIEventTrigger> listNextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger) {
        yield return null;
	
		if(listNextEventTrigger != null) {
            foreach (UIEventTrigger eT in listNextEventTrigger) {

				if(indexNextStep == -1) {
					EventDelegate.Callback nextDelegate = delegate() {
						NextStep();
					};
					
					nextDelegates.Add(nextDelegate);
					
					EventDelegate.Add(eT.onClick, nextDelegate);
				}else {
					EventDelegate.Callback nextDelegate = delegate() {
						NextStepWithIndex(indexNextStep);
					};
					
					nextDelegates.Add(nextDelegate);
					
					EventDelegate.Add(eT.onClick, nextDelegate);
				}

				lastTriggerNext.Add(eT);
			}
		}

		if(indexExitStep != -1 || exitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}

	}

    /// <summary>
    /// List form for both next and exit triggers; exit wiring goes through the list overload of
    /// SetExitRoutine.
    /// </summary>
    protected IEnumerator SetNextRoutine(int indexNextStep, List<UIEventTrigger> listNextEventTrigger, int indexExitStep, List<UIEventTrigger> listExitEventTrigger) {
             
		yield return null;

		if(listNextEventTrigger != null) {
            foreach (UIEventTrigger eT in listNextEventTrigger) {

				if(indexNextStep == -1) {
					EventDelegate.Callback nextDelegate = delegate() {
						NextStep();
					};
					
					nextDelegates.Add(nextDelegate);
					
					EventDelegate.Add(eT.onClick, nextDelegate);
				}else {
					EventDelegate.Callback nextDelegate = delegate() {
						NextStepWithIndex(indexNextStep);
					};
					
					nextDelegates.Add(nextDelegate);
					
					EventDelegate.Add(eT.onClick, nextDelegate);
				}

				lastTriggerNext.Add(eT);
			}
		}

		if(indexExitStep != -1 || listExitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, listExitEventTrigger));
		}
	}

    protected IEnumerator SetNextRoutine(int indexNextStep, UIEventTrigger nextEventTrigger, int indexExitStep, List<UIEventTrigger> listExitEventTrigger) {
        yield return null;
		
		if(nextEventTrigger != null) {
            if (indexNextStep == -1) {
				EventDelegate.Callback nextDelegate = delegate() {
					NextStep();
				};
				
				nextDelegates.Add(nextDelegate);
				
				EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);
			} else {
				EventDelegate.Callback nextDelegate = delegate() {
					NextStepWithIndex(indexNextStep);
				};
				
				nextDelegates.Add(nextDelegate);
				
				EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);
			}

			lastTriggerNext.Add(nextEventTrigger);
		}
		
		if(indexExitStep != -1 || listExitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, listExitEventTrigger));
		}
	}

    /// <summary>
    /// Next wiring only, with no exit step.
    /// </summary>
    protected IEnumerator SetNextRoutine(int indexNextStep, UIEventTrigger nextEventTrigger) {
        yield return null;

        if(nextEventTrigger != null) {
			if(indexNextStep == -1) {
				EventDelegate.Callback nextDelegate = delegate() {
					NextStep();
				};
				
				nextDelegates.Add(nextDelegate);
				
				EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);
			}else {
				EventDelegate.Callback nextDelegate = delegate() {
					NextStepWithIndex(indexNextStep);
				};
				
				nextDelegates.Add(nextDelegate);
				
				EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);
			}
			lastTriggerNext.Add(nextEventTrigger);
		}
	}

	/// <summary>
	/// Always advances by one; no jump index.
	/// </summary>
	protected IEnumerator SetNextRoutine(UIEventTrigger nextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger) {
        yield return null;
		
		if(nextEventTrigger != null) {
			EventDelegate.Callback nextDelegate = delegate() {
				NextStep();
			};
			
			nextDelegates.Add(nextDelegate);
			
			EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);

			lastTriggerNext.Add(nextEventTrigger);
		}
		
		if(indexExitStep != -1 || exitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

    // A next step on the trigger and an exit step without its own trigger.
    protected IEnumerator SetNextRoutine(UIEventTrigger nextEventTrigger, int indexExitStep) {
        // The cast picks the overload taking one exit trigger; with a null trigger SetExitRoutine
        // only waits a frame and wires nothing.
        return SetNextRoutine(nextEventTrigger, indexExitStep, (UIEventTrigger)null);
    }

    protected IEnumerator SetNextRoutine(int indexNextStep, UIEventTrigger nextEventTrigger, int indexExitStep) {
        // Same pattern with a jump index; the cast again picks the single exit-trigger overload.
        return SetNextRoutine(indexNextStep, nextEventTrigger, indexExitStep, (UIEventTrigger)null);
    }

    /// <summary>
    /// Simplest form: one trigger advancing by one.
    /// </summary>
    protected IEnumerator SetNextRoutine(UIEventTrigger nextEventTrigger) {
        yield return null;

        if (nextEventTrigger != null) {
			EventDelegate.Callback nextDelegate = delegate() {
				NextStep();
			};
			
			nextDelegates.Add(nextDelegate);
			
			EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);

			lastTriggerNext.Add(nextEventTrigger);
		}
	}

    protected IEnumerator SetNextRoutine(List<UIEventTrigger> nextEventTrigger, int indexExitStep, List<UIEventTrigger> exitEventTrigger) {
        yield return null;
		
		if(nextEventTrigger != null) {
            foreach (UIEventTrigger eT in nextEventTrigger) {
				EventDelegate.Callback nextDelegate = delegate() {
					NextStep();
				};
				
				nextDelegates.Add(nextDelegate);
				
				EventDelegate.Add(eT.onClick, nextDelegate);
			}

			lastTriggerNext.AddRange(nextEventTrigger);
		}

		if(indexExitStep != -1 || exitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}

	}

    /// <summary>
    /// Each trigger in the list gets its own wrapper, all with the same target index.
    /// </summary>
    protected IEnumerator SetNextRoutine(int indexNextStep, List<UIEventTrigger> nextEventTrigger) {
        yield return null;
		
		foreach(UIEventTrigger eT in nextEventTrigger) {
            if (indexNextStep == -1) {
				EventDelegate.Callback nextDelegate = delegate() {
					NextStep();
				};
				
				nextDelegates.Add(nextDelegate);
				
				EventDelegate.Add(eT.onClick, nextDelegate);
			} else {
				EventDelegate.Callback nextDelegate = delegate() {
					NextStepWithIndex(indexNextStep);
				};
				
				nextDelegates.Add(nextDelegate);
				
				EventDelegate.Add(eT.onClick, nextDelegate);
			}
		}
		
		lastTriggerNext.AddRange(nextEventTrigger);
	}

    protected IEnumerator SetNextRoutine(UIEventTrigger nextEventTrigger, int indexExitStep, List<UIEventTrigger> exitEventTrigger) {
        yield return null;

        if (nextEventTrigger != null) {
			EventDelegate.Callback nextDelegate = delegate() {
				NextStep();
			};
			
			nextDelegates.Add(nextDelegate);
			
			EventDelegate.Add(nextEventTrigger.onClick, nextDelegate);

			lastTriggerNext.Add(nextEventTrigger);
		}
		
		if(indexExitStep != -1 || exitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

    protected IEnumerator SetNextRoutine(List<UIEventTrigger> nextEventTrigger, int indexExitStep, UIEventTrigger exitEventTrigger) {
        yield return null;

        if (nextEventTrigger != null) {
            foreach (UIEventTrigger eT in nextEventTrigger) {
				EventDelegate.Callback nextDelegate = delegate() {
					NextStep();
				};
				
				nextDelegates.Add(nextDelegate);
				
				EventDelegate.Add(eT.onClick, nextDelegate);
			}

			lastTriggerNext.AddRange(nextEventTrigger);
		}
		
		if(indexExitStep != -1 || exitEventTrigger != null) {
			StartCoroutine(SetExitRoutine(indexExitStep, exitEventTrigger));
		}
	}

	#endregion

	#region ExitCall methods

    /// <summary>
    /// Waits a frame; a null trigger ends the coroutine without wiring anything.
    /// </summary>
    protected IEnumerator SetExitRoutine(int index, UIEventTrigger eventTrigger) {
        yield return null;

        if(eventTrigger == null) yield break;

        // A new EventDelegate per call, so several steps' exit handlers stay separate instances.
        // Example: index 3 makes a click call the method named by exitDelegate with 3.
        EventDelegate del = new EventDelegate(exitDelegate.target, exitDelegate.methodName);

        del.parameters[0].value = index;

        EventDelegate.Add(eventTrigger.onClick, del);

		lastTriggerExit.Add(eventTrigger);
	}

    protected IEnumerator SetExitRoutine(int index, List<UIEventTrigger> eventTrigger) {
        yield return null;
        
        // One delegate instance is shared by every trigger in the list.
        EventDelegate del = new EventDelegate(exitDelegate.target, exitDelegate.methodName);
        
        del.parameters[0].value = index;
        
        foreach(UIEventTrigger eT in eventTrigger) {
            EventDelegate.Add(eT.onClick, del);
		}

		lastTriggerExit.AddRange(eventTrigger);
	}

	#endregion

	#endregion




	/// <summary>
	/// Refreshes only the stored step texts; the visible label keeps its text until InitBox or the
	/// next transition sets it.
	/// </summary>
	void LocalizeEvent() {
		for(int i = 0; i < steps.Count; i++) {
			steps[i].textBox = I2.Loc.ScriptLocalization.Get(steps[i].keyTraduction);
		}
	}
}
