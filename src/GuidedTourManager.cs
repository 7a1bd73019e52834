/*
 * Singleton holding the shared tour box, arrow objects and exit menus, and indexing every
 * GuidedTour component on its GameObject by pageId and eventId. StartGuidedTour closes open
 * panels, stops any running tour, sets the in-progress flag and starts the chosen tour; Stop ends
 * the current tour and hides the arrows. Static members let other code read or move the current
 * step and screen, and they all need Awake to have set instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GuidedTourManager : MonoBehaviour {
    
	public static GuidedTourManager instance;

	//Main Box
    public UnityEngine.GameObject boxObject;
	
	/// <summary>
	/// Keyed by pageId followed by eventId as text: pageId 3 and eventId 12 give "312", as do 31
	/// and 2; Dictionary.Add throws on a duplicate key.
	/// </summary>
	Dictionary<string, GuidedTour> guidedTours;
	
	public GuidedTour currentGuidedTour;
	
	public bool isGuidedVisiteInProgress = false;
	
	//Local references
	public HandleSubMenu handleSubMenu;
	public BugHandler bugHandler;
	public DrawerMover drawerMover;
	public AgendaUpdater agendaUpdater;
	public WaitingListMover waitingListMover;
	public UnityEngine.GameObject specialButtons;
	
	public UnityEngine.GameObject[] arrows;

	[Header("Menu buttons that exits guide")]
	public List<UIEventTrigger> menuThatExitGuide;
	
	public List<UIEventTrigger> standardsMenuThatExitGuide;

	public List<UIEventTrigger> subMenusThatExitGuide;

	public List<UIEventTrigger> shopMenuThatExitGuide;
	public List<UIEventTrigger> specialActionsThatExitGuide;

	//for test purposes
	public string guidedTourToTest;
	
	void Awake() {
		instance = this;

        guidedTours = new Dictionary<string, GuidedTour>();
		
        GuidedTour[] tGuidedTour = GetComponents<GuidedTour>();

		// The box's close button ends the current tour.
		EventDelegate.Add(boxObject.transform.Find("Sprite/Close").GetComponent<UIEventTrigger>().onClick, Stop);
        
		for(int i = 0; i < tGuidedTour.Length; i++) {
            guidedTours.Add(tGuidedTour[i].pageId.ToString()+tGuidedTour[i].eventId.ToString(), tGuidedTour[i]);
        }
	}
	
    /// <summary>
    /// Only a non-null agenda has its hand tutorial disabled.
    /// </summary>
    public void StartGuidedTour(AgendaUpdater agenda, string id) {
        if(agenda){
			agenda.DisableHandTuto();
		}

		handleSubMenu.CloseAllOpened();
		
		// Each Open call is made only when the panel reports itself opened.
		if(bugHandler.opened) {
			bugHandler.OpenbugSubmitter();
		}
		
		if(drawerMover.isOpened) {
			drawerMover.OpenDrawer();
		}
		
		if(agendaUpdater.isOpened) {
			agendaUpdater.OpenDrawer();
		}
		
		if(waitingListMover.isOpened) {
			waitingListMover.OpenDrawer();
		}
		
		
		// Stops every tour, so no handler wired by an earlier tour remains before the new one
		// starts.
		if(isGuidedVisiteInProgress) {
			StopAllVisiteGuided();
		}
		
		isGuidedVisiteInProgress = true;
		
		
		// Throws KeyNotFoundException for an unknown id, after the in-progress flag has already
		// been set.
		currentGuidedTour = guidedTours[id];
		
		currentGuidedTour.StartGuidedTour();
	}

	public static GuidedTourManager Instance { get { return instance; } }

	public bool InProgress { get { return isGuidedVisiteInProgress; } }

	// The close button of Sophia's guided-tour dialog ends the guided tour in progress.
	public static void EndGuidedTourConfirmation() {
		if (instance != null && instance.isGuidedVisiteInProgress) {
			instance.Stop();
		}
	}

	// After the tutorial's end the agenda button hides the pointers that led to it.
	public static void HideEffects() {
		foreach (UnityEngine.GameObject arrow in instance.arrows) {
			arrow.SetActive(false);
		}
	}

	// The newer guided tours: screens (GuidedTourScreen) follow the tour in progress step by step.
	GuidedTourScreen currentGuidedTourScreen;
	public UnityEngine.GameObject highLightParticlesPrefab;
	UnityEngine.GameObject highLightParticles;

	// Starts the tour that follows an agenda objective; from the home screen the agenda's pointer hides.
	public void StartGuidedTour(string objectiveId, bool fromHomeScreen) {
		// The first tour with a matching ObjectiveId starts; with no match nothing happens.
		foreach (KeyValuePair<string, GuidedTour> tGuidedTour in guidedTours) {
			if (tGuidedTour.Value.ObjectiveId == objectiveId) {
				StartGuidedTour(fromHomeScreen ? agendaUpdater : null, tGuidedTour.Key);
				return;
			}
		}
	}

	public GuidedTour CurrentGuidedTour { get { return currentGuidedTour; } }

	public GuidedTourScreen CurrentGuidedTourScreen { get { return currentGuidedTourScreen; } }

	public void SetCurrentGuidedTourScreen(GuidedTourScreen screen) {
		currentGuidedTourScreen = screen;
	}

	/// <summary>
	/// Needs a current tour; goes straight to its stepIndex.
	/// </summary>
	public static int CurrentStep {
		get { return instance.currentGuidedTour.stepIndex; }
		set { instance.currentGuidedTour.stepIndex = value; }
	}

	public static bool IsGuidedScreenActive(GuidedTourScreen screen) {
		return screen != null && instance.isGuidedVisiteInProgress && instance.currentGuidedTourScreen == screen;
	}

	/// <summary>
	/// True only for steps before the current one: at step 3, StepIsAlreadyDone(2) is true and
	/// StepIsAlreadyDone(3) is false.
	/// </summary>
	public static bool StepIsAlreadyDone(int step) {
		return CurrentStep > step;
	}

	public static void JumpToStepOnSameScreen(int step) {
		instance.currentGuidedTourScreen.JumpToStep(instance.currentGuidedTour, step);
	}

	public static void EndGuidedTour() {
		if (instance.isGuidedVisiteInProgress) {
			instance.Stop();
		}
		// The screen reference is cleared even when no tour was in progress.
		instance.currentGuidedTourScreen = null;
	}

	// Sophia's box shows the text of the current step.
	public static void DisplayGuidedTourSophia() {
		instance.currentGuidedTour.InitBox();
		instance.currentGuidedTour.ShowGuidedTour();
	}

	// The pointers show while a tour is in progress.
	public void RefreshGuidedTourTrackers() {
		foreach (UnityEngine.GameObject arrow in arrows) {
			arrow.SetActive(isGuidedVisiteInProgress);
		}
	}

	// One highlight effect, moved under the object it points at.
	public UnityEngine.GameObject HighLightParticlesInstance(Transform parent) {
		// Created once and reused; each call reparents the same instance, keeping its world
		// position.
		if (highLightParticles == null && highLightParticlesPrefab != null) {
			highLightParticles = Instantiate(highLightParticlesPrefab);
		}
		if (highLightParticles != null) {
			highLightParticles.transform.SetParent(parent, true);
		}
		return highLightParticles;
	}

	public static void StopAll() {
		instance.StopAllVisiteGuided();
	}
	
	/// <summary>
	/// Calls Stop on every registered tour, not only the current one.
	/// </summary>
	void StopAllVisiteGuided() {
		foreach(KeyValuePair<string, GuidedTour> tGuidedTour in guidedTours) {
			tGuidedTour.Value.Stop();
		}
	}
	
	/// <summary>
	/// Needs currentGuidedTour set; hides all arrows and clears the flag, as GuidedTour.Stop does
	/// too.
	/// </summary>
	public void Stop() {
		currentGuidedTour.Stop();
		
		foreach(UnityEngine.GameObject arrow in arrows) {
			arrow.SetActive(false);
		}
		
		isGuidedVisiteInProgress = false;
	}

	//for test purposes
	public int stepActionnaire;
	public void Update() {
		// GetKey is true on every frame the key is held, so the popup is requested once per frame
		// with stepActionnaire as its step.
		if (Input.GetKey (KeyCode.V)) {
			Hashtable args = new Hashtable();
			args.Add("step", stepActionnaire);
			AMPopupManager.instance.OpenPopupWithParams("Actionnaires", args, false);
		}
	}
}
