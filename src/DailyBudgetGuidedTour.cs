using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static AM; // AM is the API root class

/// <summary>
/// Class de gestion du tuto de configuration du budget journalier de recherche de la société
/// </summary>
public class DailyBudgetGuidedTour : GuidedTour
{
    [Header("Daily budget research guide related")]
    // button attaché à l'UIEventTrigger lié à la HIJACK_AREA référente du bouton menu "r&(D)"
    public UIEventTrigger randDMenuButton;
    // button attaché à l'UIEventTrigger lié à la HIJACK_AREA référente du bouton sous menu "Recherche & développement" du dit menu "r&d"
    public UIEventTrigger researchAndDevelopmentMenuButton;
    private ResearchUpdater researchUpdater;

    protected override void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, OpenRandDMenuStep);
        EventDelegate.Add(steps[1].Actions, OpenResearchAndDevelopmentStepBudget);
        EventDelegate.Add(steps[2].Actions, SetDailyBudget);
        EventDelegate.Add(steps[3].Actions, SetDailyBudget2);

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
        steps[0].positionBox = (randDMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
        steps[1].positionBox = (randDMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
    }

    /// <summary>
    /// Applique le délégate de l'étape d'ouverture du menu recherche & développement
    /// </summary>
    private void OpenRandDMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(randDMenuButton.transform, researchAndDevelopmentMenuButton.transform));
        StartCoroutine(SetNextRoutine(randDMenuButton));
    }

    /// <summary>
    /// Applique les délégates des étapes d'ouverture des menus r&d et recherche & développement
    /// </summary>
    private void OpenResearchAndDevelopmentStepBudget()
    {
        StartCoroutine(SetStopButtonOnMenu(researchAndDevelopmentMenuButton.transform, randDMenuButton.transform));

        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened()) {
            StartCoroutine(SetNextRoutine(3, researchAndDevelopmentMenuButton, 0, randDMenuButton));
        } else {
            StartCoroutine(SetNextRoutine(researchAndDevelopmentMenuButton, 0, randDMenuButton));
        }
            
    }

    /// <summary>
    /// Applique le délégate de l'étape de configuration du budget journalier dans la page recherche & développement
    /// </summary>
    private void SetDailyBudget()
    {
        StartCoroutine(SetDailyBudgetRoutine());
    }

    /// <summary>
    /// Coroutine d'attente de l'instanciation de la popup, puis applique les délégates des boutons
    /// </summary>
    IEnumerator SetDailyBudgetRoutine()
    {
        if (researchUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<ResearchUpdater>("R&D", (ResearchUpdater result) =>
            {
                researchUpdater = result;
            }));
        }

        AM.API.Research.OnSendRBSuccesful -= SetDailyBudgetDelegate;

        AM.API.Research.OnSendRBSuccesful += SetDailyBudgetDelegate;

        List<UIEventTrigger> exitEventTrigger = new List<UIEventTrigger>();

        exitEventTrigger.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());
        exitEventTrigger.Add(researchUpdater.Btns.Find("service").GetComponent<UIEventTrigger>());
        exitEventTrigger.Add(researchUpdater.Btns.Find("avions").GetComponent<UIEventTrigger>());

        StartCoroutine(SetNextRoutine(3, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), -1));
        StartCoroutine(SetExitRoutine(0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(exitEventTrigger));

        yield return null;
    }

    private void SetDailyBudget2()
    {
        StartCoroutine(SetDailyBudget2Routine());
    }

    IEnumerator SetDailyBudget2Routine()
    {
        if (researchUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<ResearchUpdater>("R&D", (ResearchUpdater result) =>
            {
                researchUpdater = result;
            }));
        }

        AM.API.Research.OnSendRBSuccesful -= SetDailyBudgetDelegate;

        AM.API.Research.OnSendRBSuccesful += SetDailyBudgetDelegate;

        List<UIEventTrigger> exitEventTrigger = new List<UIEventTrigger>();

        exitEventTrigger.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());
        exitEventTrigger.Add(researchUpdater.Btns.Find("service").GetComponent<UIEventTrigger>());
        exitEventTrigger.Add(researchUpdater.Btns.Find("avions").GetComponent<UIEventTrigger>());

        StartCoroutine(SetNextRoutine(2, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), -1));
        StartCoroutine(SetExitRoutine(0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(exitEventTrigger));

        yield return null;
    }

    private void SetDailyBudgetDelegate(bool success)
    {
        if (success && researchUpdater.amountBudget == 1000000)
        {
            Stop();
            AM.API.Research.OnSendRBSuccesful -= SetDailyBudgetDelegate;
        }
    }


}
