using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

/// <summary>
/// Class de gestion du tuto d'achat de services de la société
/// </summary>
public class BuyServiceResearchGuidedTour : GuidedTour
{

    [Header("Buy service research guide related")]
    // button attaché à l'UIEventTrigger lié à la HIJACK_AREA référente du bouton menu "r&(D)"
    public UIEventTrigger randDMenuButton;
    // button attaché à l'UIEventTrigger lié à la HIJACK_AREA référente du bouton sous menu "Recherche & développement" du dit menu "r&d"
    public UIEventTrigger researchAndDevelopmentMenuButton;
    // référence à la page recherche & développement
    public ResearchUpdater researchUpdater;

    protected override void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, OpenRandDMenuStep);
        EventDelegate.Add(steps[1].Actions, OpenResearchAndDevelopmentStepBuy);
        EventDelegate.Add(steps[2].Actions, SelectCategoryServicesStep);
        EventDelegate.Add(steps[3].Actions, OpenMenuStep);
        EventDelegate.Add(steps[4].Actions, BuyServiceStep);
        EventDelegate.Add(steps[5].Actions, BuyServiceStep2);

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
    private void OpenResearchAndDevelopmentStepBuy()
    {
        StartCoroutine(SetStopButtonOnMenu(researchAndDevelopmentMenuButton.transform, randDMenuButton.transform));
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened()) {
            StartCoroutine(SetNextRoutine(researchAndDevelopmentMenuButton, 0, randDMenuButton));
        }else {
            StartCoroutine(SetNextRoutine(3, researchAndDevelopmentMenuButton, 0, randDMenuButton));
        }
        
    }

    /// <summary>
    /// Applique le délégate de l'étape de la sélection de la catégorie de services dans la page recherche & développement
    /// </summary>
    private void SelectCategoryServicesStep()
    {
        StartCoroutine(SelectCategoryServicesRoutine());
    }

    /// <summary>
    /// Coroutine d'attente de l'instanciation de la popup, puis applique les délégates des boutons
    /// </summary>
    IEnumerator SelectCategoryServicesRoutine()
    {
        if (researchUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<ResearchUpdater>("R&D", (ResearchUpdater result) =>
            {
                researchUpdater = result;
            }));
        }

        List<UIEventTrigger> exitEventTrigger = new List<UIEventTrigger>();

        exitEventTrigger.Add(researchUpdater.Btns.Find("Accueil").GetComponent<UIEventTrigger>());
        exitEventTrigger.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());
        exitEventTrigger.Add(researchUpdater.Btns.Find("avions").GetComponent<UIEventTrigger>());
        exitEventTrigger.Add(researchUpdater.Btns.Find("cargo").GetComponent<UIEventTrigger>());

        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened()) {
            StartCoroutine(SetNextRoutine(4, researchUpdater.Btns.Find("service").GetComponent<UIEventTrigger>(), 2, exitEventTrigger));
        } else {
            StartCoroutine(SetNextRoutine(5, researchUpdater.Btns.Find("service").GetComponent<UIEventTrigger>(), 2, exitEventTrigger));
        }

        StartCoroutine(SetExitRoutine(0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutine(3, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    /// <summary>
    /// Applique le délégate de l'étape d'ouverture du menu hamburger
    /// </summary>
    private void OpenMenuStep()
    {
        StartCoroutine(OpenMenuRoutine());
    }

    /// <summary>
    /// Coroutine d'attente de l'instanciation de la popup, puis applique les délégates des boutons
    /// </summary>
    IEnumerator OpenMenuRoutine()
    {
        if (researchUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<ResearchUpdater>("R&D", (ResearchUpdater result) =>
            {
                researchUpdater = result;
            }));
        }

        StartCoroutine(SetNextRoutine(2,researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    /// <summary>
    /// Applique le délégate de l'étape de validation de l'achat de services dans la page recherche & développement
    /// </summary>
    private void BuyServiceStep()
    {
        List<UIEventTrigger> eventExit = new List<UIEventTrigger>();

        eventExit.Add(researchUpdater.Btns.Find("Accueil").GetComponent<UIEventTrigger>());
        eventExit.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());
        eventExit.Add(researchUpdater.Btns.Find("avions").GetComponent<UIEventTrigger>());
        eventExit.Add(researchUpdater.Btns.Find("cargo").GetComponent<UIEventTrigger>());

        StartCoroutine(SetNextRoutine(5, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 2, eventExit));
        StartCoroutine(SetExitRoutine(0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(BuyServiceStepRoutine());
    }

    private void BuyServiceStep2()
    {
        List<UIEventTrigger> eventExit = new List<UIEventTrigger>();

        eventExit.Add(researchUpdater.Btns.Find("Accueil").GetComponent<UIEventTrigger>());
        eventExit.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());
        eventExit.Add(researchUpdater.Btns.Find("avions").GetComponent<UIEventTrigger>());
        eventExit.Add(researchUpdater.Btns.Find("cargo").GetComponent<UIEventTrigger>());

        StartCoroutine(SetExitRoutine(2, eventExit));
        StartCoroutine(SetNextRoutine(4, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(BuyServiceStepRoutine());
    }

    /// <summary>
    /// Coroutine fin du délégate de l'étape de validation de l'achat de services dans la page recherche & développement, permet d'activer tous les boutons de sortie de page hors achat
    /// </summary>
    IEnumerator BuyServiceStepRoutine()
    {
        while (researchUpdater.isLoading)
        {
            yield return null;
        }

        List<UIEventTrigger> eventTriggerEnd = new List<UIEventTrigger>();

        foreach (GameObject go in researchUpdater.lvls)
        {
            foreach (Transform child in go.GetComponent<ResearchListLvl>()._itemReserve.transform)
            {
                eventTriggerEnd.Add(child.GetComponent<UIEventTrigger>());
            }
        }

        StartCoroutine(SetNextRoutineEnd(eventTriggerEnd));
    }
}
