/*
 * Runs a guided aircraft-acquisition tour whose wording follows the current acquisition mode, buy
 * or rental. Start binds five step handlers: open the planes menu, choose a category, choose a
 * plane, set the purchase parameters, and pick buy or rent. Before most steps, CheckMode rewrites
 * the step's box text to match the mode held in PlaneAcquisitionTypeStaticHandler. During the
 * buy-or-rent step, ChangeTradToRental and ChangeTradToBuy are subscribed to that handler's
 * events, so the text follows live mode switches. Stop removes every handler this class subscribes
 * to that handler's static events.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuyAircraftGuidedTourLegacyOld : GuidedTourLegacy
{
    [Header("Buy aircraft guide related")]
    public UIEventTrigger avionsMenuButton = null;
    public UIEventTrigger buyPlanesMenuButton = null;
    public UIEventTrigger rentPlanesMenuButton = null;

    private PlaneAcquisitionTypeUpdater planeAcquisitionTypeUpdater;
    private AircraftBuyingUpdater aircraftBuyingUpdater = null;
    private AircraftBuyingList aircraftBuyingList = null;
    private AircraftBuyingParameters aircraftBuyingParameters = null;

    override protected void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, this.OpenPlaneMenuStep);
        EventDelegate.Add(steps[1].Actions, this.ChooseCategoryStep);
        EventDelegate.Add(steps[2].Actions, this.ChoosePlaneStep);
        EventDelegate.Add(steps[3].Actions, this.BuyAircraft);
        // The last step's handler is the buy-or-rent choice, and it is the one that subscribes to
        // the mode-change events.
        EventDelegate.Add(steps[4].Actions, this.ChooseBuyStep);

        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        // NextStepWithIndex is bound by its name as a string, with 0 as its argument, so exiting
        // restarts the tour at the first step.
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        if (initPosition == true)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }

        base.StartGuidedTour();
    }

    private void InitStepPositionRoutine()
    {
        // Only the first step's box is shifted toward the planes button and scaled by 0.8, once,
        // because of the initPosition guard.
        steps[0].positionBox = (avionsMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
    }

    private void OpenPlaneMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(avionsMenuButton.transform, buyPlanesMenuButton.transform));
        StartCoroutine(SetNextRoutine(4, avionsMenuButton));
    }

    private void ChooseCategoryStep()
    {
        // Entering this step first clears any GoToStepChooseCategory subscription, so no earlier
        // mode-change handler can move the tour again from here.
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= GoToStepChooseCategory;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= GoToStepChooseCategory;

        // CheckMode runs before the popup wait, so the box text is already correct for the current
        // mode while the tour waits for the popup.
        CheckMode();

        StartCoroutine(ChooseCategoryRoutine());
    }

    private IEnumerator ChooseCategoryRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingUpdater>("Aircraft Buying", (result) =>
        {
            aircraftBuyingUpdater = result;
        }));

        List<UIEventTrigger> buttonList = new List<UIEventTrigger>();
        // Disabled category buttons are skipped, so only categories the player can open are
        // offered.
        foreach(Transform button in aircraftBuyingUpdater.transform.Find("BUTTONS"))
        {
            if(button.GetComponent<UIButton>().state != UIButtonColor.State.Disabled)
            {
                buttonList.Add(button.GetComponent<UIEventTrigger>());
            }
        }

        StartCoroutine(SetNextRoutine(buttonList, 0, aircraftBuyingUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void ChoosePlaneStep()
    {
        CheckMode();
        StartCoroutine(ChoosePlaneRoutine());
    }

    private IEnumerator ChoosePlaneRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingList>("Aircraft Buying List", (result) =>
        {
            aircraftBuyingList = result;
        }));

        // The step waits frame by frame until the list has finished loading. Otherwise
        // _aircraftList could still be incomplete when it is read.
        while (aircraftBuyingList._loading)
        {
            yield return null;
        }

        List<UIEventTrigger> planeList = new List<UIEventTrigger>();
        List<UIEventTrigger> lockedPlaneList = new List<UIEventTrigger>();

        foreach (GameObject plane in aircraftBuyingList._aircraftList)
        {
            planeList.Add(plane.GetComponent<UIEventTrigger>());
            // For a plane whose active "ShadowParent" marks it as locked, its research button is
            // also handed to SetNextRoutineEnd, at the same time as the plane list is handed to
            // SetNextRoutine.
            if (plane.transform.Find("Parent/ShadowParent").gameObject.activeSelf)
            {
                lockedPlaneList.Add(plane.transform.Find("Parent/ShadowParent/BackgroundR_D/LockText/GotoResearchButton").GetComponent<UIEventTrigger>());
            }
        }
        StartCoroutine(SetNextRoutineEnd(lockedPlaneList));

        StartCoroutine(SetNextRoutine(planeList, 1, aircraftBuyingList.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void BuyAircraft()
    {
        CheckMode();

        StartCoroutine(BuyAircraftRoutine());
    }

    private IEnumerator BuyAircraftRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingParameters>("Aircraft Buying Parameters", (result) =>
        {
            aircraftBuyingParameters = result;
        }));

        UIEventTrigger validateButton = aircraftBuyingParameters._validateBtn.GetComponent<UIEventTrigger>();

        // This clears any Stop handler on rental switches before the final validate step starts.
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= Stop;

        StartCoroutine(SetNextRoutineEnd(validateButton, 2, aircraftBuyingParameters.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void ChooseBuyStep()
    {
        // The buy and rent menu buttons each get their own SetNextRoutine with the same arguments,
        // so either button can advance the tour.
        StartCoroutine(SetNextRoutine(1, buyPlanesMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
        StartCoroutine(SetNextRoutine(1, rentPlanesMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));

        PlaneAcquisitionTypeStaticHandler.OnChangedToRental += ChangeTradToRental;
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy += ChangeTradToBuy;
    }

    private void GoToStepChooseCategory()
    {
        NextStepWithIndex(1);
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= GoToStepChooseCategory;
    }

    private void ChangeTradToRental()
    {
        // The rental text is read from a numbered term: stepIndex minus 1, plus 8. For example,
        // stepIndex 2 reads "Step9" and stepIndex 3 reads "Step10". The text is stored back into
        // the step as well as shown, so it stays until ChangeTradToBuy replaces it.
        steps[stepIndex].textBox = LocalizationManager.GetTermTranslation("MenuRoot/GuidedTour/BuyAircraftGuidedTour/Step" + (stepIndex - 1 + 8));
        boxLabel.text = steps[stepIndex].textBox;
    }

    private void ChangeTradToBuy()
    {
        // The buy text comes from the step's own keyTraduction, which undoes an earlier rental
        // override.
        steps[stepIndex].textBox = LocalizationManager.GetTermTranslation(steps[stepIndex].keyTraduction);
        boxLabel.text = steps[stepIndex].textBox;
    }

    private void CheckMode()
    {
        // Any mode other than Buy or Rental leaves the box text unchanged.
        if(PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy)
        {
            ChangeTradToBuy();
        }
        else if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental)
        {
            ChangeTradToRental();
        }
    }

    public override void Stop()
    {
        base.Stop();
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= ChangeTradToRental;
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= ChangeTradToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= GoToStepChooseCategory;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= GoToStepChooseCategory;
    }

    public override void ReturnButtonUsed()
    {
        // Back navigation here is not sequential: step 5 goes to 0, step 2 goes to 5, step 3 goes
        // to 2, and step 4 goes to 3. On steps 0 and 1, the return button does nothing.
        if (stepIndex == 5)
        {
            NextStepWithIndex(0);
        }
        else if (stepIndex == 2)
        {
            NextStepWithIndex(5);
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
