using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuyServiceResearchGuidedTourLegacy : GuidedTourLegacy
{
    //Buy service research guide related
    [Header("Buy service research guide related")]
    public UIEventTrigger randDMenuButton;
    public UIEventTrigger researchAndDevelopmentMenuButton;
    public ResearchUpdater researchUpdater;

    GuidedTourLegacy _guidedTourLegacyImplementation;
    /// <summary>
    /// Start
    /// </summary>
    protected  override void Start()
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
        StartCoroutine(SetNextRoutine(randDMenuButton, -1));
    }

    //Step to open r&d menu
    /// <summary>
    /// OpenResearchAndDevelopmentStepBuy
    /// </summary>
    private void OpenResearchAndDevelopmentStepBuy()
    {
        //Open r&d menu
        StartCoroutine(SetStopButtonOnMenu(researchAndDevelopmentMenuButton.transform, randDMenuButton.transform));
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            StartCoroutine(SetNextRoutine(researchAndDevelopmentMenuButton, 0, randDMenuButton));
        }
        else
        {
            StartCoroutine(SetNextRoutine(3, researchAndDevelopmentMenuButton, 0, randDMenuButton));
        }

    }

    //Step to select service category hamburger button
    /// <summary>
    /// SelectCategoryServicesStep
    /// </summary>
    private void SelectCategoryServicesStep()
    {
        StartCoroutine(SelectCategoryServicesRoutine());
    }

    /// <summary>
    /// SelectCategoryServicesRoutine
    /// </summary>
    private IEnumerator SelectCategoryServicesRoutine()
    {
        if (researchUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<ResearchUpdater>("R&D", (ResearchUpdater result) =>
            {
                researchUpdater = result;
            }));
        }

        List<UIEventTrigger> filterList = new List<UIEventTrigger>();                                                   //service category filter custom list
        filterList.Add(researchUpdater.Btns.Find("Accueil").GetComponent<UIEventTrigger>());                            //service category filter home button
        filterList.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());                            //service category filter general buuton
        filterList.Add(researchUpdater.Btns.Find("avions").GetComponent<UIEventTrigger>());                             //service category filter avions button
        filterList.Add(researchUpdater.Btns.Find("cargo").GetComponent<UIEventTrigger>());                              //service category filter cargo button
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            //service category
            StartCoroutine(SetNextRoutine(4, researchUpdater.Btns.Find("service").GetComponent<UIEventTrigger>(), 2 , filterList));
        }
        else
        {
            //service category
            StartCoroutine(SetNextRoutine(5, researchUpdater.Btns.Find("service").GetComponent<UIEventTrigger>(), 2 , filterList));
        }
        //Close R&D popup
        StartCoroutine(SetExitRoutine(0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        //hamburger button
        StartCoroutine(SetNextRoutine(2, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, researchUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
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

    //Steps to buy to service
    /// <summary>
    /// BuyServiceStep
    /// </summary>
    private void BuyServiceStep()
    {
        List<UIEventTrigger> filterList = new List<UIEventTrigger>();                                                   //service category filter custom list
        filterList.Add(researchUpdater.Btns.Find("Accueil").GetComponent<UIEventTrigger>());                            //service category filter home button
        filterList.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());                            //service category filter general buuton
        filterList.Add(researchUpdater.Btns.Find("avions").GetComponent<UIEventTrigger>());                             //service category filter avions button
        filterList.Add(researchUpdater.Btns.Find("cargo").GetComponent<UIEventTrigger>());                              //service category filter cargo button

        //hamburger button open menu button
        StartCoroutine(SetNextRoutine(2, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 2, filterList));
        StartCoroutine(BuyServiceStepRoutine());
    }

    /// <summary>
    /// BuyServiceStep2
    /// </summary>
    private void BuyServiceStep2()
    {
        List<UIEventTrigger> filterList = new List<UIEventTrigger>();                                                   //service category filter custom list
        filterList.Add(researchUpdater.Btns.Find("Accueil").GetComponent<UIEventTrigger>());                            //service category filter home button
        filterList.Add(researchUpdater.Btns.Find("general").GetComponent<UIEventTrigger>());                            //service category filter general buuton
        filterList.Add(researchUpdater.Btns.Find("avions").GetComponent<UIEventTrigger>());                             //service category filter avions button
        filterList.Add(researchUpdater.Btns.Find("cargo").GetComponent<UIEventTrigger>());                              //service category filter cargo button
        //Close button
        StartCoroutine(SetExitRoutine(2, filterList));

        //hamburger button open menu button
        StartCoroutine(SetNextRoutine(2, researchUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>()));
        StartCoroutine(BuyServiceStepRoutine());
    }

    //Routine
    /// <summary>
    /// BuyServiceStepRoutine
    /// </summary>
    private IEnumerator BuyServiceStepRoutine()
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
