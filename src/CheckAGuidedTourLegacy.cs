/*
 * Drives a six-step guided tour that leads from avionsMenuButton and maintenanceMenuButton through
 * the "Carnet Maintenance" and "Maintenance Multiple" popups to the "Check A" filter and a
 * ValidateButton. Start binds one handler to each step's Actions, so steps must hold at least six
 * entries or Start throws. Each handler finds the buttons for its screen and starts coroutines
 * that watch them. The popups are found by name once they open and cached in fields, and steps 4
 * and 5 read popupMaintenanceHandler, so they depend on step 3 having run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckAGuidedTourLegacy : GuidedTourLegacy
{
    public UIEventTrigger avionsMenuButton;

    public UIEventTrigger maintenanceMenuButton;

    public MaintenanceBookPopup MaintenanceBookPopup;

    public MaintenanceHandler popupMaintenanceHandler;

    protected override void Start()
    {
        base.Start();
        EventDelegate.Add(steps[0].Actions, OpenPlaneMenuStep);
        EventDelegate.Add(steps[1].Actions, OpenCarnetStep);
        EventDelegate.Add(steps[2].Actions, OpenMaintenanceStep);
        EventDelegate.Add(steps[3].Actions, SelectPlanesStep);
        EventDelegate.Add(steps[4].Actions, SelectCheckAStep);
        EventDelegate.Add(steps[5].Actions, PressOK1);
        // EventDelegate binds exitDelegate by method name, so renaming NextStepWithIndex breaks
        // it; its single argument is set to 0, the first step.
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void ReturnButtonUsed()
    {
        // Step 2 waits inside the maintenance book, so going back returns to step 0. Steps 3 to 5
        // sit in the multiple-maintenance popup and return to step 2, whose handler waits for the
        // book again. At steps 0 and 1 the return button does nothing.
        if (stepIndex == 2)
        {
            NextStepWithIndex(0);
            return;
        }
        if (stepIndex == 3 || stepIndex == 4 || stepIndex == 5)
        {
            NextStepWithIndex(2);
        }
    }

    public override void StartGuidedTour()
    {
        // initPosition limits the offsets to the first start, because InitStepPositionRoutine adds
        // to positionBox and scales it in place; running it again would move the boxes further
        // each time.
        if (initPosition)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }
        base.StartGuidedTour();
    }

    private void OpenPlaneMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(avionsMenuButton.transform, maintenanceMenuButton.transform));
        StartCoroutine(SetNextRoutine(avionsMenuButton));
    }

    private void OpenCarnetStep()
    {
        StartCoroutine(SetStopButtonOnMenu(maintenanceMenuButton.transform, avionsMenuButton.transform));
        StartCoroutine(SetNextRoutine(maintenanceMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }

    private void InitStepPositionRoutine()
    {
        // Both boxes are anchored to avionsMenuButton. Its local position is added to the
        // configured offset and the sum is scaled by 0.8, so a button at (100, 0) with an offset
        // of (0, 50) gives (80, 40).
        steps[0].positionBox = (avionsMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
        steps[1].positionBox = (avionsMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
    }

    private void OpenMaintenanceStep()
    {
        StartCoroutine(OpenMaintenanceCoroutine());
    }

    private IEnumerator OpenMaintenanceCoroutine()
    {
        // The callback stores the popup that WaitForPopup finds, and the lookups below run only
        // after that coroutine finishes. Transform.Find returns null for a missing path, so a
        // renamed child makes GetComponent throw here.
        yield return StartCoroutine(WaitForPopup("Carnet Maintenance", delegate (MaintenanceBookPopup result)
        {
            MaintenanceBookPopup = result;
        }));
        UIEventTrigger currButton = MaintenanceBookPopup.transform.Find("Left/MaintenanceButon").GetComponent<UIEventTrigger>();
        UIEventTrigger resetButton = MaintenanceBookPopup.transform.Find("Close").GetComponent<UIEventTrigger>();
        // 3 is SelectPlanesStep's slot in Start and goes with the maintenance button; the book's
        // Close button goes with 0.
        StartCoroutine(SetNextRoutine(3, currButton, 0, resetButton));
    }

    private void SelectPlanesStep()
    {
        StartCoroutine(SelectPlanesCoroutine());
    }

    private IEnumerator SelectPlanesCoroutine()
    {
        yield return StartCoroutine(WaitForPopup("Maintenance Multiple", delegate (MaintenanceHandler result)
        {
            popupMaintenanceHandler = result;
        }));
        UIEventTrigger currButton = popupMaintenanceHandler.transform.Find("FirstFilters/Continue").GetComponent<UIEventTrigger>();
        UIEventTrigger resetButton = popupMaintenanceHandler.transform.Find("Close").GetComponent<UIEventTrigger>();
        // 4 is SelectCheckAStep's slot, and the popup's Close button goes with 2, the step that
        // waits for the book.
        StartCoroutine(SetNextRoutine(4, currButton, 2, resetButton));
    }

    private void SelectCheckAStep()
    {
        // Uses the popupMaintenanceHandler cached by SelectPlanesCoroutine, so this step only
        // works after step 3 has found the popup.
        UIEventTrigger currButton = popupMaintenanceHandler.transform.Find("SecondFilters/Filters/Check A").GetComponent<UIEventTrigger>();
        UIEventTrigger otherButton = popupMaintenanceHandler.transform.Find("SecondFilters/Filters/Check D").GetComponent<UIEventTrigger>();
        UIEventTrigger nextButton = popupMaintenanceHandler.transform.Find("Close").GetComponent<UIEventTrigger>();
        UIEventTrigger backButton = popupMaintenanceHandler.transform.Find("SecondFilters/BackButton").GetComponent<UIEventTrigger>();
        // Three coroutines watch different buttons at once: Check A goes with 5 (PressOK1), Check
        // D with 4 (this step) and BackButton with 3 (SelectPlanesStep).
        StartCoroutine(SetNextRoutine(5, currButton, 2, nextButton));
        StartCoroutine(SetNextRoutine(4, otherButton));
        StartCoroutine(SetNextRoutine(3, backButton));
    }

    private void PressOK1()
    {
        UIEventTrigger currButton = popupMaintenanceHandler.transform.Find("SecondFilters/Filters/Recapitulatif/Title/ValidateButton").GetComponent<UIEventTrigger>();
        UIEventTrigger otherButton = popupMaintenanceHandler.transform.Find("SecondFilters/Filters/Check D").GetComponent<UIEventTrigger>();
        UIEventTrigger nextButton = popupMaintenanceHandler.transform.Find("Close").GetComponent<UIEventTrigger>();
        UIEventTrigger backButton = popupMaintenanceHandler.transform.Find("SecondFilters/BackButton").GetComponent<UIEventTrigger>();
        // Only ValidateButton ends the tour. Check D and BackButton keep their pairing with 4 and
        // 3 from the previous step, and Close goes with 2.
        StartCoroutine(SetNextRoutineEnd(currButton, 2, nextButton));
        StartCoroutine(SetNextRoutine(4, otherButton));
        StartCoroutine(SetNextRoutine(3, backButton));
    }
}
