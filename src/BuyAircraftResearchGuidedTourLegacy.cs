using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuyAircraftResearchGuidedTourLegacy : GuidedTourLegacy
{
    //Buy aircraft research guide related
    [Header("Buy aircraft research guide related")]
    public UIEventTrigger randDMenuButton;
    public UIEventTrigger researchAndDevelopmentMenuButton;
    public ResearchUpdater researchUpdater;

    /// <summary>
    /// Start
    /// </summary>
    protected override void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, OpenRandDMenuStep);
        EventDelegate.Add(steps[1].Actions, OpenResearchAndDevelopmentStepBuy);
        EventDelegate.Add(steps[2].Actions, SelectCategoryAircraftStep);
        EventDelegate.Add(steps[3].Actions, OpenMenuStep);
        EventDelegate.Add(steps[4].Actions, BuyAircraftStep);
        EventDelegate.Add(steps[5].Actions, BuyAircraftStep2);
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    /// <summary>
    /// StartGuidedTour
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
    /// ReturnButtonUsed
    /// </summary>
    public override void ReturnButtonUsed()
    {
        if (stepIndex == 2 || stepIndex == 3 || stepIndex == 4 || stepIndex == 5)
        {
            NextStepWithIndex(0);
        }
    }

    /// <summary>
    /// InitStepPositionRoutine
    /// </summary>
    private void InitStepPositionRoutine()
    {
        steps[0].positionBox = (randDMenuButton.transform.localPosition + steps[0].positionBox) * .8f;
        steps[1].positionBox = (randDMenuButton.transform.localPosition + steps[1].positionBox) * .8f;
    }

    //Step to select r&d button
    /// <summary>
    /// OpenRandDMenuStep
    /// </summary>
    private void OpenRandDMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(randDMenuButton.transform, researchAndDevelopmentMenuButton.transform));
        StartCoroutine(SetNextRoutine(randDMenuButton, -1, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }

    /// <summary>
    /// OpenResearchAndDevelopmentStepBuy
    /// </summary>
    private void OpenResearchAndDevelopmentStepBuy()
    {
        //Open r&d menu
        StartCoroutine(SetStopButtonOnMenu(researchAndDevelopmentMenuButton.transform, randDMenuButton.transform));
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            StartCoroutine(SetNextRoutine(researchAndDevelopmentMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
        }
        else
        {
            StartCoroutine(SetNextRoutine(3, researchAndDevelopmentMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
        }
    }

    /// <summary>
    /// SelectCategoryAircraftStep
    /// </summary>
    private void SelectCategoryAircraftStep()
    {
        StartCoroutine(SelectCategoryAircraftRoutine());
    }

    /// <summary>
    /// SelectCategoryAircraftRoutine
    /// </summary>
    private IEnumerator SelectCategoryAircraftRoutine()
    {
        if (researchUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<ResearchUpdater>("R&D", (ResearchUpdater result) =>
            {
                researchUpdater = result;
            }));
        }

        List<UIEventTrigger> filterList = new List<UIEventTrigger>();                                                   //avions category filter custom list
        filterList.Add(researchUpdater.Btns.Find("Accueil").GetComponent<UIEventTrigger>());                            //avions category filter home button
        filterList.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());                            //avions category filter general buuton
        filterList.Add(researchUpdater.Btns.Find("service").GetComponent<UIEventTrigger>());                            //avions category filter service button
        filterList.Add(researchUpdater.Btns.Find("cargo").GetComponent<UIEventTrigger>());                              //avions category filter cargo button
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            //avions category
            StartCoroutine(SetNextRoutine(4, researchUpdater.Btns.Find("avions").GetComponent<UIEventTrigger>(), 2, filterList));
        }
        else
        {
            //avions category
            StartCoroutine(SetNextRoutine(5, researchUpdater.Btns.Find("avions").GetComponent<UIEventTrigger>(), 2, filterList));
        }
        //Close R&D popup
        StartCoroutine(SetNextRoutine(0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        //hamburger button
        StartCoroutine(SetNextRoutine(3, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    //Step to open menu
    /// <summary>
    /// OpenMenuStep
    /// </summary>
    private void OpenMenuStep()
    {
        StartCoroutine(OpenMenuRoutine());
    }

    /// <summary>
    /// OpenMenuRoutine
    /// </summary>
    private IEnumerator OpenMenuRoutine()
    {
        if (researchUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<ResearchUpdater>("R&D", (ResearchUpdater result) =>
            {
                researchUpdater = result;
            }));
        }
        //hamburger button
        StartCoroutine(SetNextRoutine(2, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    //Steps to buy aircraft
    /// <summary>
    /// BuyAircraftStep
    /// </summary>
    private void BuyAircraftStep()
    {
        List<UIEventTrigger> filterList = new List<UIEventTrigger>();                                                   //avions category filter custom list
        filterList.Add(researchUpdater.Btns.Find("Accueil").GetComponent<UIEventTrigger>());                            //avions category filter home button
        filterList.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());                            //avions category filter general buuton
        filterList.Add(researchUpdater.Btns.Find("service").GetComponent<UIEventTrigger>());                            //avions category filter service button
        filterList.Add(researchUpdater.Btns.Find("cargo").GetComponent<UIEventTrigger>());                              //avions category filter cargo button

        //hamburger button open menu button
        StartCoroutine(SetNextRoutine(5, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 2, filterList));
        StartCoroutine(BuyAircraftStepRoutine());
    }
    /// <summary>
    /// BuyAircraftStep2
    /// </summary>
    private void BuyAircraftStep2()
    {
        List<UIEventTrigger> filterList = new List<UIEventTrigger>();                                                   //avions category filter custom list
        filterList.Add(researchUpdater.Btns.Find("Accueil").GetComponent<UIEventTrigger>());                            //avions category filter home button
        filterList.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());                            //avions category filter general buuton
        filterList.Add(researchUpdater.Btns.Find("service").GetComponent<UIEventTrigger>());                            //avions category filter service button
        filterList.Add(researchUpdater.Btns.Find("cargo").GetComponent<UIEventTrigger>());                              //avions category filter cargo button
        //Close button
        StartCoroutine(SetExitRoutine(2, filterList));

        //hamburger button open menu button
        StartCoroutine(SetNextRoutine(4, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>()));
        StartCoroutine(BuyAircraftStepRoutine());
    }

    //Routine
    /// <summary>
    /// BuyAircraftStepRoutine
    /// </summary>
    private IEnumerator BuyAircraftStepRoutine()
    {
        //wait for ui to finish loading
        while (researchUpdater.isLoading)
        {
            yield return null;
        }
        List<UIEventTrigger> endBtnsList = new List<UIEventTrigger>();                                                  //end btn list
        //Foreach category load
        foreach (GameObject lvlLoad in researchUpdater.lvls)
        {
            foreach (Transform item in lvlLoad.GetComponent<ResearchListLvl>()._itemReserve.transform)
            {
                endBtnsList.Add(item.GetComponent<UIEventTrigger>());
            }
        }
        StartCoroutine(SetNextRoutineEnd(endBtnsList, 0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }
}
