/*
 * Drives a six-step guided tour through flight scheduling: open the schedule menu, press the
 * schedule button, pick a hub, a plane, a line, then save a planning. Start attaches one action
 * per step; steps 2 to 5 each start a coroutine that waits for its popup, caches that popup's
 * updater in a field, gathers the popup's clickable triggers and passes them to the inherited
 * SetNextRoutine helpers along with step numbers. SetAircraftNext, SetLineNext and LowCapacityLine
 * are public so other code can reattach triggers after the popups change, and the last step ends
 * the tour once a planning save event arrives.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON.PLANNING;
using UnityEngine;

public class ScheduleFlightGuidedTourLegacy : GuidedTourLegacy
{
    [Header("Schedule flight guide related")]
    public UIEventTrigger scheduleMenuButton;
    public UIEventTrigger scheduleButton;

    /// <summary>
    /// Each updater is filled by the callback given to WaitForPopup, so it stays null until its
    /// step has run once.
    /// </summary>
    HubAgendaProgUpdater hubAgendaProgUpdater;
    PlaneAgendaProgUpdater planeAgendaProgUpdater;
    LineAgendaProgUpdater lineAgendaProgUpdater;
    AircraftPlanningUpdater aircraftPlanningUpdater;

    protected override void Start()
    {
        base.Start();

        // Steps 0 to 5 are indexed directly, so the inspector must hold at least six steps or
        // Start throws.
        EventDelegate.Add(steps[0].Actions, OpenScheduleMenuStep);
        EventDelegate.Add(steps[1].Actions, OpenScheduleStep);
        EventDelegate.Add(steps[2].Actions, ChooseHub);
        EventDelegate.Add(steps[3].Actions, ChoosePlane);
        EventDelegate.Add(steps[4].Actions, ChooseLine);
        EventDelegate.Add(steps[5].Actions, ScheduleLine);
        // The exit delegate calls NextStepWithIndex with 0, sending the tour back to the first
        // step.
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        // initPosition makes the one-time layout adjustment run on the first start only, so later
        // restarts do not shift the box again.
        if (initPosition)
        {
            InitStepPositionRoutine();

            initPosition = false;
        }

        base.StartGuidedTour();
    }

    public override void ReturnButtonUsed()
    {
        // Maps steps 1 to 4 to the step before them; from step 0 or 5 the return button does
        // nothing.
        if (stepIndex == 1)
        {
            NextStepWithIndex(0);
        }
        else if (stepIndex == 2)
        {
            NextStepWithIndex(1);
        }
        else if (stepIndex == 3)
        {
            NextStepWithIndex(2);
        }
        else if (stepIndex == 4)
        {
            NextStepWithIndex(3);
        }
    }

    private void InitStepPositionRoutine()
    {
        // Adds the offset to the menu button's local position, then scales the sum by 0.8; for
        // example, position (100, 50) with offset (0, -40) gives (80, 8).
        steps[0].positionBox = (scheduleMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
    }

    // Press schedule menu
    private void OpenScheduleMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(scheduleMenuButton.transform, scheduleMenuButton.transform));
        StartCoroutine(SetNextRoutine(scheduleMenuButton, -1));
    }

    // Press schedule button
    private void OpenScheduleStep()
    {
        StartCoroutine(SetNextRoutine(scheduleButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }

    // Choose HUB
    private void ChooseHub()
    {
        StartCoroutine(ChooseHubRoutine());
    }

    private IEnumerator ChooseHubRoutine()
    {
        yield return StartCoroutine(WaitForPopup<HubAgendaProgUpdater>("Hub Agenda", delegate (HubAgendaProgUpdater result) { hubAgendaProgUpdater = result; }));

        // Waits for loading to start and then to finish, so the hub list is read after a fresh
        // load rather than before it begins.
        while (!hubAgendaProgUpdater._loading)
        {
            yield return null;
        }

        while (hubAgendaProgUpdater._loading)
        {
            yield return null;
        }

        List<UIEventTrigger> eventTriggers = new List<UIEventTrigger>();

        foreach (var item in hubAgendaProgUpdater.hubs)
        {
            eventTriggers.Add(item.GetComponent<UIEventTrigger>());
        }

        // Any hub trigger is linked to 0, and the popup's Close trigger goes as the last argument.
        StartCoroutine(SetNextRoutine(eventTriggers, 0, hubAgendaProgUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    // Choose plane
    private void ChoosePlane()
    {
        StartCoroutine(ChoosePlaneRoutine());
    }

    private IEnumerator ChoosePlaneRoutine()
    {
        yield return StartCoroutine(WaitForPopup<PlaneAgendaProgUpdater>("Plane Agenda", delegate (PlaneAgendaProgUpdater result) { planeAgendaProgUpdater = result; }));

        // Unlike the hub step, this only waits while the flag is set, so if loading has not
        // started yet it continues at once.
        while (planeAgendaProgUpdater._loading)
        {
            yield return null;
        }

        List<UIEventTrigger> aircraftEventTriggers = new List<UIEventTrigger>();
        List<UIEventTrigger> aircraftFilterEventTriggers = new List<UIEventTrigger>();

        // The plane list can be null, for instance when there is no aircraft; the aircraft list
        // then stays empty.
        if (planeAgendaProgUpdater.planes != null)
        {
            foreach (GameObject planeAgendaInfo in planeAgendaProgUpdater.planes)
            {
                aircraftEventTriggers.Add(planeAgendaInfo.GetComponent<UIEventTrigger>());
            }
        }

        // Collects the entry triggers of every hamburger-menu button that has an
        // Opened/ScrollView/Grid child; buttons without that grid contribute nothing.
        for (int i = 0; i < planeAgendaProgUpdater.transform.Find("HamburgerMenu/Buttons").childCount; i++)
        {
            Transform child = planeAgendaProgUpdater.transform.Find("HamburgerMenu/Buttons").GetChild(i);

            if (child.transform.Find("Opened/ScrollView/Grid") != null)
            {
                for (int j = 0; j < child.transform.Find("Opened/ScrollView/Grid").childCount; j++)
                {
                    aircraftFilterEventTriggers.Add(child.transform.Find("Opened/ScrollView/Grid").GetChild(j).GetComponent<UIEventTrigger>());
                }
            }
        }

        StartCoroutine(SetNextRoutine(3, aircraftFilterEventTriggers));
        // Aircraft triggers are linked to step 4, and 2 is passed with the popup's Close trigger.
        StartCoroutine(SetNextRoutine(4, aircraftEventTriggers, 2, planeAgendaProgUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        // With no trigger, only the Change Hub button is linked, with 2.
        StartCoroutine(SetNextRoutine((UIEventTrigger)null, 2, planeAgendaProgUpdater.transform.Find("ButtonChangeHub").GetComponent<UIEventTrigger>()));
        
        if (planeAgendaProgUpdater.transform.Find("NoAircraftMessage") != null)
        {
            // A new UIEventTrigger is added to the buy-aircraft button each time this branch runs.
            StartCoroutine(SetNextRoutineEnd(planeAgendaProgUpdater.transform.Find("NoAircraftMessage/Woman/Sprite/ButtonBuyAircraft").gameObject.AddComponent<UIEventTrigger>()));
        }
    }

    /// <summary>
    /// Public so other code can re-link a new set of aircraft triggers to step 4.
    /// </summary>
    public void SetAircraftNext(List<UIEventTrigger> eventTriggers)
    {
        StartCoroutine(SetNextRoutine(4, eventTriggers));
    }

    // Choose line
    private void ChooseLine()
    {
        StartCoroutine(ChooseLineRoutine());
    }

    private IEnumerator ChooseLineRoutine()
    {
        yield return StartCoroutine(WaitForPopup<LineAgendaProgUpdater>("Line Agenda", delegate (LineAgendaProgUpdater result) { lineAgendaProgUpdater = result; }));

        while (lineAgendaProgUpdater._loading)
        {
            yield return null;
        }

        List<UIEventTrigger> eventTriggers = new List<UIEventTrigger>();

        foreach (var item in lineAgendaProgUpdater.listLineInstance)
        {
            eventTriggers.Add(item.transform.Find("ForeGround").GetComponent<UIEventTrigger>());
        }

        // The warning panel's change-aircraft, change-line and copy-planning buttons go to 3, 4
        // and to the end, while the line entries use 3 with the Close trigger.
        StartCoroutine(SetNextRoutine(3, lineAgendaProgUpdater.transform.Find("WarningPanel/ChangerAvionButton").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutine(4, lineAgendaProgUpdater.transform.Find("WarningPanel/ChangerLigneButton").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(lineAgendaProgUpdater.transform.Find("WarningPanel/CopyPlanningButton").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutine(eventTriggers, 3, lineAgendaProgUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    /// <summary>
    /// Public so other code can re-link a new set of line triggers to step 5.
    /// </summary>
    public void SetLineNext(List<UIEventTrigger> eventTriggers)
    {
        StartCoroutine(SetNextRoutine(5, eventTriggers));
    }

    public void LowCapacityLine()
    {
        StartCoroutine(LowCapacityLineRoutine());
    }

    private IEnumerator LowCapacityLineRoutine()
    {
        // The popup is only awaited when the line step has not cached it yet.
        if (lineAgendaProgUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<LineAgendaProgUpdater>("Line Agenda", delegate (LineAgendaProgUpdater result) { lineAgendaProgUpdater = result; }));
        }

        StartCoroutine(SetNextRoutine(3, lineAgendaProgUpdater.transform.Find("WarningPanel/ChangerAvionButton").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutine(4, lineAgendaProgUpdater.transform.Find("WarningPanel/ChangerLigneButton").GetComponent<UIEventTrigger>()));
        // Same warning-panel wiring as ChooseLineRoutine, except the modify-planning button goes
        // to 5 instead of the copy button ending the tour.
        StartCoroutine(SetNextRoutine(5, lineAgendaProgUpdater.transform.Find("WarningPanel/ModiferPlanningButton").GetComponent<UIEventTrigger>()));
    }

    // Schedule line
    private void ScheduleLine()
    {
        // The subscription is added before the popup coroutine, so a save reported while waiting
        // still ends the tour.
        AM.API.Planning.OnAircraftPlanningSaved += ScheduleLineSucess;

        StartCoroutine(ScheduleLineRoutine());
    }

    private IEnumerator ScheduleLineRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftPlanningUpdater>("Planning Agenda", delegate (AircraftPlanningUpdater result) { aircraftPlanningUpdater = result; }));

        while (aircraftPlanningUpdater._loading)
        {
            yield return null;
        }
        
        // The planning panel's Close button is handed to SetExitRoutine with 4.
        StartCoroutine(SetExitRoutine(4, aircraftPlanningUpdater.transform.Find("PlanningPanel/Close").GetComponent<UIEventTrigger>()));
    }

    private void ScheduleLineSucess(PlanningAdd planningAdd, FlightInfo info)
    {
        // Stops the tour and removes itself from the event, so later saves outside the tour are
        // ignored.
        Stop();
        AM.API.Planning.OnAircraftPlanningSaved -= ScheduleLineSucess;
    }
}
