/*
 * Runs a three-step tour from the administration menu through the finance menu to the treasury
 * popup. Start binds one handler per step, and the first StartGuidedTour offsets the first two
 * step boxes once. The back button is ignored at every step.
 */
using UnityEngine;

public class VisitAccountingGuidedTourLegacy : GuidedTourLegacy
{
    public UIEventTrigger administrationMenuButton;
    public UIEventTrigger financeMenuButton;
    public UIEventTrigger tresorerieButton;
    
    void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, OpenAdministrationMenuStep);
        EventDelegate.Add(steps[1].Actions, OpenFinanceMenuStep);
        EventDelegate.Add(steps[2].Actions, OpenTreasuryPopupStep);
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        if (initPosition)
        {
            InitStepPositionRoutine();

            initPosition = false;
        }

        base.StartGuidedTour();
    }

    public override void ReturnButtonUsed()
    {
    }

    private void InitStepPositionRoutine()
    {
        // Both boxes are anchored to the administration button: for a button at (100, 50) and an
        // offset of (20, -30), the box becomes (96, 16). The initPosition flag keeps this from
        // compounding.
        steps[0].positionBox = (administrationMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
        steps[1].positionBox = (administrationMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
    }
    
    // Press administration menu
    private void OpenAdministrationMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(administrationMenuButton.transform, financeMenuButton.transform));
        StartCoroutine(SetNextRoutine(administrationMenuButton, -1));
    }

    // Press finance menu
    private void OpenFinanceMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(financeMenuButton.transform, tresorerieButton.transform));
        StartCoroutine(SetNextRoutine(financeMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }

    // Open treasury popup
    private void OpenTreasuryPopupStep()
    {
        // Repeats step 1's stop-button pair and ends the tour on the treasury button, using the
        // finance-specific popup close trigger.
        StartCoroutine(SetStopButtonOnMenu(financeMenuButton.transform, tresorerieButton.transform));
        StartCoroutine(SetNextRoutineEnd(tresorerieButton, 0, GuidedTourManagerLegacy.instance.financeTransitionPopupClose));
    }
}
