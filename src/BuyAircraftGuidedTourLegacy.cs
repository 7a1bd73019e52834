/*
 * Walks the player through buying an aircraft as a five-step guided tour: open the planes menu,
 * open the buy menu, pick a category, pick a plane, and confirm the purchase. Start binds one
 * handler to each entry of the inherited steps array, and each handler starts coroutines that
 * highlight the relevant button. The later steps first wait for their popup to appear, keep it in
 * a field, then collect that popup's buttons. The return button moves back exactly one step.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuyAircraftGuidedTourLegacy : GuidedTourLegacy
{
    [Header("Buy aircraft guide related")]
    public UIEventTrigger avionsMenuButton = null;
    public UIEventTrigger buyPlanesMenuButton = null;

    private PlaneAcquisitionTypeUpdater planeAcquisitionTypeUpdater;
    private AircraftBuyingUpdater aircraftBuyingUpdater = null;
    private AircraftBuyingList aircraftBuyingList = null;
    private AircraftBuyingParameters aircraftBuyingParameters = null;

    override protected void Start()
    {
        base.Start();

        // Steps must hold at least five entries, or these index accesses throw during Start. Index
        // i here is the step that stepIndex i refers to in ReturnButtonUsed.
        EventDelegate.Add(steps[0].Actions, this.OpenPlaneMenuStep);
        EventDelegate.Add(steps[1].Actions, this.OpenBuyPlaneStep);
        EventDelegate.Add(steps[2].Actions, this.ChooseCategoryStep);
        EventDelegate.Add(steps[3].Actions, this.ChoosePlaneStep);
        EventDelegate.Add(steps[4].Actions, this.BuyAircraft);

        // The exit delegate is bound to NextStepWithIndex by its name as a string, so renaming
        // that method breaks exit without a compile error. Its single parameter is set to 0, so
        // exiting jumps back to the first step.
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        // The guard lets the position shift run only once, since running InitStepPositionRoutine
        // again would offset and scale the already shifted values a second time.
        if (initPosition == true)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }

        base.StartGuidedTour();
    }

    private void InitStepPositionRoutine()
    {
        // The stored offset is added to the button's local position and the sum is scaled by 0.8.
        // For example, a button at (100, 50) with an offset of (20, 0) gives a box at (96, 40).
        steps[0].positionBox = (avionsMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
        steps[1].positionBox = (avionsMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
    }

    private void OpenPlaneMenuStep()
    {
        // The second transform is passed alongside the highlighted one, so each menu step refers
        // to both menu buttons.
        StartCoroutine(SetStopButtonOnMenu(avionsMenuButton.transform, buyPlanesMenuButton.transform));
        StartCoroutine(SetNextRoutine(avionsMenuButton));
    }

    private void OpenBuyPlaneStep()
    {
        StartCoroutine(SetStopButtonOnMenu(buyPlanesMenuButton.transform, avionsMenuButton.transform));
        // This call also passes the manager's popup-close trigger along with the buy-menu button.
        StartCoroutine(SetNextRoutine(2, buyPlanesMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }

    private void ChooseCategoryStep()
    {
        StartCoroutine(ChooseCategoryRoutine());
    }

    private IEnumerator ChooseCategoryRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingUpdater>("Aircraft Buying", (result) =>
        {
            aircraftBuyingUpdater = result;
        }));

        List<UIEventTrigger> buttonList = new List<UIEventTrigger>();
        // Only children of the popup's "BUTTONS" node whose UIButton is not Disabled are offered,
        // so greyed-out categories are left out of the step.
        foreach (Transform button in aircraftBuyingUpdater.transform.Find("BUTTONS"))
        {
            if (button.GetComponent<UIButton>().state != UIButtonColor.State.Disabled)
            {
                buttonList.Add(button.GetComponent<UIEventTrigger>());
            }
        }

        StartCoroutine(SetNextRoutine(buttonList, 0, aircraftBuyingUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void ChoosePlaneStep()
    {
        StartCoroutine(ChoosePlaneRoutine());
    }

    private IEnumerator ChoosePlaneRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingList>("Aircraft Buying List", (result) =>
        {
            aircraftBuyingList = result;
        }));

        // The popup can appear before its aircraft list is filled. Polling once per frame keeps
        // the list from being read while _loading is true.
        while (aircraftBuyingList._loading)
        {
            yield return null;
        }

        List<UIEventTrigger> planeList = new List<UIEventTrigger>();
        List<UIEventTrigger> lockedPlaneList = new List<UIEventTrigger>();

        foreach (GameObject plane in aircraftBuyingList._aircraftList)
        {
            planeList.Add(plane.GetComponent<UIEventTrigger>());
            // A plane counts as locked when its active "ShadowParent" child is showing. For such a
            // plane, its research button is collected as well as the plane itself.
            if (plane.transform.Find("Parent/ShadowParent").gameObject.activeSelf)
            {
                lockedPlaneList.Add(plane.transform.Find("Parent/ShadowParent/BackgroundR_D/LockText/GotoResearchButton").GetComponent<UIEventTrigger>());
            }
        }
        // Both coroutines run at the same time: the locked planes' research buttons go to
        // SetNextRoutineEnd, while every plane, locked or not, goes to SetNextRoutine.
        StartCoroutine(SetNextRoutineEnd(lockedPlaneList));

        StartCoroutine(SetNextRoutine(planeList, 2, aircraftBuyingList.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void BuyAircraft()
    {
        StartCoroutine(BuyAircraftRoutine());
    }

    private IEnumerator BuyAircraftRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingParameters>("Aircraft Buying Parameters", (result) =>
        {
            aircraftBuyingParameters = result;
        }));

        // The validate button comes from the parameters popup's _validateBtn, and the popup's own
        // "Close" child is passed with it.
        UIEventTrigger validateButton = aircraftBuyingParameters._validateBtn.GetComponent<UIEventTrigger>();
        StartCoroutine(SetNextRoutineEnd(validateButton, 3, aircraftBuyingParameters.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void ChooseBuyStep()
    {
        StartCoroutine(ChooseBuyRoutine());
    }

    private IEnumerator ChooseBuyRoutine()
    {
        yield return StartCoroutine(WaitForPopup<PlaneAcquisitionTypeUpdater>("Plane Acquisition Type", (result) =>
        {
            planeAcquisitionTypeUpdater = result;
        }));

        List<UIEventTrigger> buyButton = new List<UIEventTrigger>();
        buyButton.Add(planeAcquisitionTypeUpdater.transform.Find("NonClippedPanel/Buy/Button").GetComponent<UIEventTrigger>());
        buyButton.Add(planeAcquisitionTypeUpdater.transform.Find("NonClippedPanel/Rental/Button").GetComponent<UIEventTrigger>());

        List<UIEventTrigger> closeButton = new List<UIEventTrigger>();
        closeButton.Add(planeAcquisitionTypeUpdater.transform.Find("NonClippedPanel/Close").GetComponent<UIEventTrigger>());

        // A switch to rental stops the whole tour from here. Stop removes this subscription again.
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental += Stop;

        StartCoroutine(SetNextRoutine(2, buyButton, 0, closeButton));
    }

    private void GoToStepChooseCategory()
    {
        NextStepWithIndex(2);
    }

    public override void Stop()
    {
        base.Stop();
        // Removing a handler that is not subscribed has no effect on a C# event, so Stop can
        // always unsubscribe, whichever step the tour was on.
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= Stop;
    }

    public override void ReturnButtonUsed()
    {
        // Each step from 1 to 4 goes back to the step before it. On step 0 or any other index, the
        // return button does nothing.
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
}
