using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class de gestion du tuto d'achat d'avions de la société
/// </summary>
public class BuyAircraftGuidedTour : GuidedTour
{
    [Header("Buy aircraft guide related")]
    // button attaché à l'UIEventTrigger lié à la HIJACK_AREA référente du bouton menu "avions"
    public UIEventTrigger avionsMenuButton;
    // button attaché à l'UIEventTrigger lié à la HIJACK_AREA référente du bouton sous menu "achat d'avions" du dit menu "avions"
    public UIEventTrigger buyPlanesMenuButton;
    private PlaneAcquisitionTypeUpdater planeAcquisitionTypeUpdater;
    private AircraftBuyingUpdater aircraftBuyingUpdater;
    private AircraftBuyingList aircraftBuyingList;
    private AircraftBuyingParameters aircraftBuyingParameters;

    protected override void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, OpenPlaneMenuStep);
        EventDelegate.Add(steps[1].Actions, OpenBuyPlaneStep);
        EventDelegate.Add(steps[2].Actions, ChooseCategoryStep);
        EventDelegate.Add(steps[3].Actions, ChoosePlaneStep);
        EventDelegate.Add(steps[4].Actions, BuyAircraft);
        EventDelegate.Add(steps[5].Actions, ChooseBuyStep);

        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }


    /// <summary>
    /// Initialisation de la position des boîtes de guidage
    /// </summary>
    public override void StartGuidedTour()
    {
        if (initPosition)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }
        base.StartGuidedTour();
    }


    /// <summary>
    /// Initialisation de la position des boîtes de guidage
    /// </summary>
    private void InitStepPositionRoutine()
    {
        steps[0].positionBox = (avionsMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
        steps[1].positionBox = (avionsMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
    }


    /// <summary>
    /// Applique le délégate de l'étape d'ouverture du menu avions
    /// </summary>
    private void OpenPlaneMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(avionsMenuButton.transform, buyPlanesMenuButton.transform));
        StartCoroutine(SetNextRoutine(avionsMenuButton));
    }

    /// <summary>
    /// Applique les délégates des étapes d'ouverture des menus avions et achat d'avions
    /// </summary>
    private void OpenBuyPlaneStep()
    {
        StartCoroutine(SetStopButtonOnMenu(buyPlanesMenuButton.transform, avionsMenuButton.transform));
        StartCoroutine(SetNextRoutine(5, buyPlanesMenuButton, 0, avionsMenuButton));
        StartCoroutine(WaitBeforeSubscribe());
    }

    /// <summary>
    /// Coroutine d'attente des délécates d'évènements dans l'update de l'accueil
    /// </summary>
    IEnumerator WaitBeforeSubscribe()
    {
        yield return new WaitForSeconds(2);

        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy += GoToStepChooseCategory;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental += GoToStepChooseCategory;
    }

    /// <summary>
    /// Applique le délégate de l'étape de choix de la catégorie d'avions à acheter
    /// </summary>
    private void ChooseCategoryStep()
    {
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= GoToStepChooseCategory;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= GoToStepChooseCategory;

        CheckMode();

        StartCoroutine(ChooseCategoryRoutine());
    }

    /// <summary>
    /// Coroutine d'attente de l'instanciation de la popup, puis applique les délégates des boutons
    /// </summary>
    IEnumerator ChooseCategoryRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingUpdater>("Aircraft Buying", (AircraftBuyingUpdater result) =>
        {
            aircraftBuyingUpdater = result;
        }));

        List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();

        foreach (Transform t in aircraftBuyingUpdater.transform.Find("BUTTONS"))
        {
            if (t.GetComponent<UIButton>().state != UIButtonColor.State.Disabled)
            {
                eventTrigger.Add(t.GetComponent<UIEventTrigger>());
            }
        }

        StartCoroutine(SetNextRoutine(eventTrigger, 0, aircraftBuyingUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    /// <summary>
    /// Applique le délégate de l'étape de choix du type d'avion à acheter
    /// </summary>
    private void ChoosePlaneStep()
    {
        CheckMode();

        StartCoroutine(ChoosePlaneRoutine());
    }

    /// <summary>
    /// Coroutine d'attente de l'instanciation de la popup, puis applique les délégates des cartes d'avions
    /// </summary>
    IEnumerator ChoosePlaneRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingList>("Aircraft Buying List", (AircraftBuyingList result) =>
        {
            aircraftBuyingList = result;
        }));

        while (aircraftBuyingList._loading)
        {
            yield return null;
        }

        List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();
        List<UIEventTrigger> eventTriggerResearch = new List<UIEventTrigger>();

        foreach (GameObject go in aircraftBuyingList._aircraftList)
        {
            Debug.Log("Gameobject:" + go);
            eventTrigger.Add(go.GetComponent<UIEventTrigger>());
            if (go.transform.Find("Parent/ShadowParent").gameObject.activeSelf)
            {
                eventTriggerResearch.Add(go.transform.Find("Parent/ShadowParent/BackgroundR_D/LockText/GotoResearchButton").GetComponent<UIEventTrigger>());
            }
        }

        StartCoroutine(SetNextRoutineEnd(eventTriggerResearch));
        StartCoroutine(SetNextRoutine(eventTrigger, 2, aircraftBuyingList.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    /// <summary>
    /// Applique le délégate de l'étape d'achat d'avion
    /// </summary>
    private void BuyAircraft()
    {
        CheckMode();

        StartCoroutine(BuyAircraftRoutine());
    }

    /// <summary>
    /// Coroutine d'attente de l'instanciation de la popup des paramètres d'achat d'avions, puis applique les délégates des boutons
    /// </summary>
    IEnumerator BuyAircraftRoutine()
    {
        yield return StartCoroutine(WaitForPopup<AircraftBuyingParameters>("Aircraft Buying Parameters", (AircraftBuyingParameters result) =>
        {
            aircraftBuyingParameters = result;
        }));

        UIEventTrigger eventTrigger = aircraftBuyingParameters._validateBtn.GetComponent<UIEventTrigger>();

        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= Stop;
        StartCoroutine(SetNextRoutineEnd(eventTrigger, 3, aircraftBuyingParameters.transform.Find("Close").GetComponent<UIEventTrigger>()));

    }

    /// <summary>
    /// Applique le délégate de l'étape de changement de catégorie d'achat d'avion
    /// </summary>
    private void ChooseBuyStep()
    {
        StartCoroutine(ChooseBuyRoutine());
    }

    /// <summary>
    /// Coroutine d'attente de l'instanciation de la popup de la catégorie d'acquisition d'avions, puis applique les délégates des buttons
    /// </summary>
    IEnumerator ChooseBuyRoutine()
    {
        yield return StartCoroutine(WaitForPopup<PlaneAcquisitionTypeUpdater>("Plane Acquisition Type", (PlaneAcquisitionTypeUpdater result) =>
        {
            planeAcquisitionTypeUpdater = result;
        }));

        List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();

        eventTrigger.Add(planeAcquisitionTypeUpdater.transform.Find("NonClippedPanel/Buy/Button").GetComponent<UIEventTrigger>());
        eventTrigger.Add(planeAcquisitionTypeUpdater.transform.Find("NonClippedPanel/Rental/Button").GetComponent<UIEventTrigger>());

        List<UIEventTrigger> eventTriggerExit = new List<UIEventTrigger>();

        eventTriggerExit.Add(planeAcquisitionTypeUpdater.transform.Find("NonClippedPanel/Close").GetComponent<UIEventTrigger>());

        PlaneAcquisitionTypeStaticHandler.OnChangedToRental += ChangeTradToRental;
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy += ChangeTradToBuy;

        StartCoroutine(SetNextRoutine(2, eventTrigger, 0, eventTriggerExit));
    }

    /// <summary>
    /// Retourne à l'étape de choix de la catégorie d'avions à acheter
    /// </summary>
    private void GoToStepChooseCategory()
    {
        NextStepWithIndex(2);

        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= GoToStepChooseCategory;
    }

    /// <summary>
    /// Change le texte de l'étape en mode achat au texte de l'étape en mode location
    /// </summary>
    private void ChangeTradToRental()
    {
        steps[stepIndex].textBox = I2.Loc.ScriptLocalization.Get("MenuRoot/GuidedTour/BuyAircraftGuidedTour/Step" + (stepIndex - 1 + 8).ToString());
        boxLabel.text = steps[stepIndex].textBox;
    }

    /// <summary>
    /// Change le texte de l'étape en mode location au texte de l'étape en mode achat
    /// </summary>
    private void ChangeTradToBuy()
    {
        steps[stepIndex].textBox = I2.Loc.ScriptLocalization.Get(steps[stepIndex].keyTraduction);
        boxLabel.text = steps[stepIndex].textBox;
    }

    /// <summary>
    /// Check le mode de location / achat pour placer le texte de l'étape en conséquence
    /// </summary>
    private void CheckMode()
    {
        if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy)
            ChangeTradToBuy();
        else if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental)
            ChangeTradToRental();
    }

    /// <summary>
    /// Unsubscribe des callbacks des events à la fin du tuto
    /// </summary>
    public override void Stop()
    {
        base.Stop();

        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= ChangeTradToRental;
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= ChangeTradToBuy;

        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= GoToStepChooseCategory;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= GoToStepChooseCategory;
    }
}
