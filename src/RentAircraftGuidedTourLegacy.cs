/*
 * Drives a five-step guided tour of the aircraft purchase flow. Start binds one handler to each of
 * steps 0–4, and each handler points the tour at the next control: the planes menu button, the buy
 * button, a category, an aircraft and finally the validate button. Steps 2–4 run as coroutines
 * that wait for the matching popup and cache its component in a field, then collect the triggers
 * the player may press from that popup's children. StartGuidedTour offsets the first two step
 * boxes once, and ReturnButtonUsed maps the back button to an earlier step index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RentAircraftGuidedTourLegacy : GuidedTourLegacy
{
    [Header("Rent aircraft guide related")]
    public UIEventTrigger avionsMenuButton;
    public UIEventTrigger buyPlanesMenuButton;

    PlaneAcquisitionTypeUpdater planeAcquisitionTypeUpdater;
    AircraftBuyingUpdater aircraftBuyingUpdater;
    AircraftBuyingList aircraftBuyingList;
    AircraftBuyingParameters aircraftBuyingParameters;

    protected override void Start()
    {
        base.Start();

        // Handler order must match the steps array, since index n's Actions gets the handler for
        // the nth screen. Steps needs at least five entries or these lines throw.
        EventDelegate.Add(steps[0].Actions, OpenPlaneMenuStep);
        EventDelegate.Add(steps[1].Actions, OpenBuyPlaneStep);
        EventDelegate.Add(steps[2].Actions, ChooseCategoryStep);
        EventDelegate.Add(steps[3].Actions, ChoosePlaneStep);
        EventDelegate.Add(steps[4].Actions, BuyAircraft);
        // The exit delegate is bound by method name to NextStepWithIndex with its single argument
        // set to 0, so invoking it calls NextStepWithIndex(0).
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        // The box offsets are rewritten from their own values, so the flag limits the adjustment
        // to the first start; a second run would add the button position and scale again.
        if (initPosition)
        {
            InitStepPositionRoutine();

            initPosition = false;
        }

        base.StartGuidedTour();
    }

    private void InitStepPositionRoutine()
    {
        // The stored offset becomes a position near the planes button: for a button at (100, 50)
        // and an offset of (20, -30), the box becomes (96, 16). Step 1 uses the same button as its
        // anchor.
        steps[0].positionBox = (avionsMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
        steps[1].positionBox = (avionsMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
    }

    // Press menu avion
    private void OpenPlaneMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(avionsMenuButton.transform, buyPlanesMenuButton.transform));
        StartCoroutine(SetNextRoutine(avionsMenuButton, -1));
    }

    // Press button buy
    private void OpenBuyPlaneStep()
    {
        StartCoroutine(SetStopButtonOnMenu(buyPlanesMenuButton.transform, avionsMenuButton.transform));
        StartCoroutine(SetNextRoutine(buyPlanesMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }

    // Choose category
    private void ChooseCategoryStep()
    {
        StartCoroutine(ChooseCategoryRoutine());
    }

    private IEnumerator ChooseCategoryRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingUpdater>("Aircraft Buying", delegate (AircraftBuyingUpdater result) { aircraftBuyingUpdater = result; }));

        List<UIEventTrigger> counterparts = new List<UIEventTrigger>();

        // Only category buttons under BUTTONS that are not disabled become targets; if every one
        // is disabled, the list passed on is empty.
        foreach (Transform buttonTransform in aircraftBuyingUpdater.transform.Find("BUTTONS"))
        {
            if (buttonTransform.GetComponent<UIButton>().state != UIButtonColor.State.Disabled)
            {
                counterparts.Add(buttonTransform.GetComponent<UIEventTrigger>());
            }
        }

        StartCoroutine(SetNextRoutine(counterparts, 0, aircraftBuyingUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void ChoosePlaneStep()
    {
        StartCoroutine(ChoosePlaneRoutine());
    }

    private IEnumerator ChoosePlaneRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingList>("Aircraft Buying List", delegate (AircraftBuyingList result) { aircraftBuyingList = result; }));

        // Polls once per frame until _loading clears, so _aircraftList is read only after loading
        // ends.
        while (aircraftBuyingList._loading)
        {
            yield return null;
        }

        List<UIEventTrigger> planeListInstances = new List<UIEventTrigger>();
        List<UIEventTrigger> researchPlaneListInstances = new List<UIEventTrigger>();

        foreach (GameObject aircraft in aircraftBuyingList._aircraftList)
        {
            planeListInstances.Add(aircraft.GetComponent<UIEventTrigger>());

            // An aircraft whose ShadowParent is active adds its GotoResearchButton to a second
            // list, which goes to SetNextRoutineEnd. Every aircraft still goes into
            // planeListInstances.
            if (aircraft.transform.Find("Parent/ShadowParent").gameObject.activeSelf)
            {
                researchPlaneListInstances.Add(aircraft.transform.Find("Parent/ShadowParent/BackgroundR_D/LockText/GotoResearchButton").GetComponent<UIEventTrigger>());
            }
        }

        StartCoroutine(SetNextRoutineEnd(researchPlaneListInstances));
        StartCoroutine(SetNextRoutine(planeListInstances, 2, aircraftBuyingList.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void BuyAircraft()
    {
        StartCoroutine(BuyAircraftRoutine());
    }

    private IEnumerator BuyAircraftRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingParameters>("Aircraft Buying Parameters", delegate (AircraftBuyingParameters result) { aircraftBuyingParameters = result; }));

        // The validate button of the parameters popup is the last target, passed with the popup's
        // Close trigger.
        UIEventTrigger counterpart = aircraftBuyingParameters._validateBtn.GetComponent<UIEventTrigger>();
        StartCoroutine(SetNextRoutineEnd(counterpart, 3, aircraftBuyingParameters.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void ChooseBuyStep()
    {
        StartCoroutine(ChooseBuyRoutine());
    }

    private IEnumerator ChooseBuyRoutine()
    {
        yield return StartCoroutine(WaitForPopup<PlaneAcquisitionTypeUpdater>("Plane Acquisition Type", delegate (PlaneAcquisitionTypeUpdater result) { planeAcquisitionTypeUpdater = result; }));

        List<UIEventTrigger> popupBackEventTrigger = new List<UIEventTrigger>();
        popupBackEventTrigger.Add(planeAcquisitionTypeUpdater.transform.Find("NonClippedPanel/Buy/Button").GetComponent<UIEventTrigger>());
        popupBackEventTrigger.Add(planeAcquisitionTypeUpdater.transform.Find("NonClippedPanel/Rental/Button").GetComponent<UIEventTrigger>());

        List<UIEventTrigger> popupExitBackEventTrigger = new List<UIEventTrigger>();
        popupExitBackEventTrigger.Add(planeAcquisitionTypeUpdater.transform.Find("NonClippedPanel/Close").GetComponent<UIEventTrigger>());

        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy += Stop;

        StartCoroutine(SetNextRoutine(2, popupBackEventTrigger, 0, popupExitBackEventTrigger));
    }
    
    /// <summary>
    /// Removing Stop from OnChangedToBuy drops the subscription made in ChooseBuyRoutine; in C#,
    /// removing a handler that was never added has no effect.
    /// </summary>
    public override void Stop()
    {
        base.Stop();

        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= Stop;
    }

    public override void ReturnButtonUsed()
    {
        // Back from the category step (2) jumps to step 5, steps 3 and 4 go back one, and step 5
        // returns to step 0. Steps 0 and 1 ignore the back button.
        if (stepIndex == 5) // Buy
        {
            NextStepWithIndex(0);
        }
        else if (stepIndex == 2) // Categories
        {
            NextStepWithIndex(5);
        }
        else if (stepIndex == 3) // ListAvions
        {
            NextStepWithIndex(2);
        }
        else if (stepIndex == 4) // AcheterAvion
        {
            NextStepWithIndex(3);
        }
    }
}
