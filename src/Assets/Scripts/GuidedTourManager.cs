using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GuidedTourManager : MonoBehaviour {
    
	public static GuidedTourManager instance;

	//Main Box
    public UnityEngine.GameObject boxObject;
	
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

		EventDelegate.Add(boxObject.transform.Find("Sprite/Close").GetComponent<UIEventTrigger>().onClick, Stop);
        
		for(int i = 0; i < tGuidedTour.Length; i++) {
            guidedTours.Add(tGuidedTour[i].pageId.ToString()+tGuidedTour[i].eventId.ToString(), tGuidedTour[i]);
        }
	}
	
    public void StartGuidedTour(AgendaUpdater agenda, string id) {
        if(agenda){
			agenda.DisableHandTuto();
		}

		handleSubMenu.CloseAllOpened();
		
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
		
		
		if(isGuidedVisiteInProgress) {
			StopAllVisiteGuided();
		}
		
		isGuidedVisiteInProgress = true;
		
		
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

	public static void StopAll() {
		instance.StopAllVisiteGuided();
	}
	
	void StopAllVisiteGuided() {
		foreach(KeyValuePair<string, GuidedTour> tGuidedTour in guidedTours) {
			tGuidedTour.Value.Stop();
		}
	}
	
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
		if (Input.GetKey (KeyCode.V)) {
			Hashtable args = new Hashtable();
			args.Add("step", stepActionnaire);
			AMPopupManager.instance.OpenPopupWithParams("Actionnaires", args, false);
		}
	}
}
