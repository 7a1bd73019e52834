/*
 * Keeps a registry of legacy guided tours keyed by objective key, starts one at a time and stops
 * them when exit buttons are pressed. Awake fills one dictionary per game mode and wires the close
 * and menu buttons. StartGuidedTour clears the UI, stops any running tour and starts the chosen
 * one a frame later through a coroutine. Lookups and stops pick the speed or classic dictionary
 * from API_AM_Info.IsSpeed, and isGuidedVisiteInProgress plus currentGuidedTourLegacy are the
 * shared state that Stop and ReturnButtonUsed read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Guided tour manager : Handles the various guided tour available ( like iata, ... ), current guided tours
/// </summary>
[System.Obsolete]
public class GuidedTourManagerLegacy : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; StopAll and tour subclasses reach the manager through it, so they fail if used
	/// before Awake has run.
	/// </summary>
	public static GuidedTourManagerLegacy instance;

	public GameObject boxObject;

	Dictionary<string, GuidedTourLegacy> guidedToursClassic;
	Dictionary<string, GuidedTourLegacy> guidedToursSpeed;

	[FormerlySerializedAs("currentGuidedTour")] public GuidedTourLegacy currentGuidedTourLegacy;
	public bool isGuidedVisiteInProgress = false;

	public HandleSubMenu handleSubMenu;
	public DrawerMover drawerMover;
	public AgendaLegacy agendaLegacy;
	public WaitingListMover waitingListMover;


	public GameObject specialButtons; //all the buttons you don't want to deactivate on guided tour
	public GameObject[] arrows; //array of all the arrows of the levels

	private FadeBars fadeBars;

	[Header("Menu buttons that exits guide")]
	public List<UIEventTrigger> menuThatExitGuide;
	public List<UIEventTrigger> standardsMenuThatExitGuide;
	public List<UIEventTrigger> shopMenuThatExitGuide;

	public UIEventTrigger transitionPopupClose;
	public UIEventTrigger financeTransitionPopupClose;
	public UIEventTrigger giftTrigger;
	
	[FormerlySerializedAs("allGuidedTours")] public GuidedTourLegacy[] allGuidedToursLegacy;

	void Awake()
	{
		instance = this;
		guidedToursClassic = new Dictionary<string, GuidedTourLegacy>();
		guidedToursSpeed = new Dictionary<string, GuidedTourLegacy>();

		EventDelegate.Add(boxObject.transform.Find("Sprite/Close").GetComponent<UIEventTrigger>().onClick, Stop);

		// Both dictionaries receive the same tours; tours with an empty objectiveKey are left out,
		// and two tours sharing a key make Dictionary.Add throw, which cuts Awake short before the
		// menu buttons are wired.
		for (int i = 0; i < allGuidedToursLegacy.Length; i++)
		{
			if (allGuidedToursLegacy[i].objectiveKey != string.Empty)
				guidedToursClassic.Add(allGuidedToursLegacy[i].objectiveKey, allGuidedToursLegacy[i]);
			if (allGuidedToursLegacy[i].objectiveKey != string.Empty)
				guidedToursSpeed.Add(allGuidedToursLegacy[i].objectiveKey, allGuidedToursLegacy[i]);
		}

		for (int i = 0; i < shopMenuThatExitGuide.Count; i++)
			if (shopMenuThatExitGuide[i] != null)
				EventDelegate.Add(shopMenuThatExitGuide[i].onClick, StopAllVisiteGuided);

		for (int i = 0; i < standardsMenuThatExitGuide.Count; i++)
			if (standardsMenuThatExitGuide[i] != null)
				EventDelegate.Add(standardsMenuThatExitGuide[i].onClick, StopAllVisiteGuided);
	}

	/// <summary>
	/// Lets callers check an id before StartGuidedTour, whose dictionary lookup throws
	/// KeyNotFoundException for an unknown key.
	/// </summary>
	public bool IsAGuidedTour(string key)
	{
		if (API_AM_Info.IsSpeed)
			return guidedToursSpeed.ContainsKey(key);
		return guidedToursClassic.ContainsKey(key);
	}

	public void StartGuidedTour(AgendaLegacy agenda, string id)
	{
		if (agenda)
			agenda.DisableHandTuto();

		handleSubMenu.CloseAllOpened();
		AMPopupManager.CloseAllPopup(true);
		if (drawerMover.isOpened)
			drawerMover.OpenDrawer();
		if (agendaLegacy.isOpened)
			agendaLegacy.OpenDrawer();
		if (waitingListMover.isOpened)
			waitingListMover.OpenDrawer();

		// Stopping every tour of the current mode first keeps a single tour running; the flag is
		// set again right after.
		if (isGuidedVisiteInProgress)
			StopAllVisiteGuided();
		isGuidedVisiteInProgress = true;
		StartCoroutine(StartGuidedTourCoroutine(id));
	}

	IEnumerator StartGuidedTourCoroutine(string id)
	{
		// Resumes on the next frame, so the tour is looked up and started only after the closes
		// issued in StartGuidedTour.
		yield return null;
		//add the good tour
		if (API_AM_Info.IsSpeed)
			currentGuidedTourLegacy = guidedToursSpeed[id];
		else
			currentGuidedTourLegacy = guidedToursClassic[id];

		//add an exit event on the gift button, unless the tour is about it
		if (currentGuidedTourLegacy.objectiveKey == "gift_get" || currentGuidedTourLegacy.objectiveKey == "sponsorship_dashboard")
		{
			// Clears every handler on the gift button, not only the stop one, so for these two
			// objectives pressing it no longer ends the tour.
			giftTrigger.onClick.Clear();
		}
		else
		{
			EventDelegate.Add(giftTrigger.onClick, StopAllVisiteGuided);
		}
		currentGuidedTourLegacy.StartGuidedTour();
	}

	public static void StopAll()
	{
		instance.StopAllVisiteGuided();
	}

	/// <summary>
	/// Calls Stop on every tour of the current mode, running or not, and leaves
	/// isGuidedVisiteInProgress and currentGuidedTourLegacy as they are.
	/// </summary>
	void StopAllVisiteGuided()
	{
		if (API_AM_Info.IsSpeed)
		{
			foreach (KeyValuePair<string, GuidedTourLegacy> kvp in guidedToursSpeed)
			{
				kvp.Value.Stop();
			}
		}
		else
		{
			foreach (KeyValuePair<string, GuidedTourLegacy> kvp in guidedToursClassic)
			{
				kvp.Value.Stop();
			}
		}
	}


	/// <summary>
	/// Bound to the tour box close button in Awake; needs currentGuidedTourLegacy to have been set
	/// by an earlier start.
	/// </summary>
	public void Stop()
	{
		currentGuidedTourLegacy.Stop();
		foreach (GameObject go in arrows)
			go.SetActive(false);

		isGuidedVisiteInProgress = false;
	}


	
	public string guidedTourToTest;
	public void Update()
	{
		// GetKey is true on every frame the key is held, so StartGuidedTour with guidedTourToTest
		// runs once per such frame.
		if (Input.GetKey(KeyCode.V))
		{
			StartGuidedTour(null, guidedTourToTest);
		}
	}

	/// <summary>
	/// Stops the current tour only while one is flagged as in progress; unlike Stop, it leaves the
	/// arrows and the flag unchanged.
	/// </summary>
	public void ReturnButtonUsed()
	{
		if (isGuidedVisiteInProgress)
		{
			currentGuidedTourLegacy.Stop();
		}
	}
}
