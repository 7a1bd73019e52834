/*
 * A legacy guided tour that leads the player from randDMenuButton and servicesMenuButton into the
 * Services popup, then to its category and service buttons. Start binds one callback to each of
 * six steps. Each callback starts coroutines that find the on-screen buttons and pass them to the
 * base class's SetNextRoutine variants. Later steps read a ServicesUpdater, which is cached once
 * the popup is found and waited on until it stops loading.
 */
using System.Collections;
using System.Collections.Generic;
using Callania.Utils;
using UnityEngine;

public class ModifyServicesGuidedTourLegacy : GuidedTourLegacy
{
    [Header("Modify services guide related")]
    public UIEventTrigger randDMenuButton;
    public UIEventTrigger servicesMenuButton;
    public ServicesUpdater servicesUpdater;

    protected override void Start()
    {
        base.Start();

        // base.Start runs first, and steps must hold at least six entries in this order or the
        // indexing throws.
        EventDelegate.Add(steps[0].Actions, new EventDelegate.Callback(OpenRandDMenuStep));
        EventDelegate.Add(steps[1].Actions, new EventDelegate.Callback(OpenResearchAndDevelopmentStep));
        EventDelegate.Add(steps[2].Actions, new EventDelegate.Callback(OpenMenuStep));
        EventDelegate.Add(steps[3].Actions, new EventDelegate.Callback(SelectCategoryServicesStep));
        EventDelegate.Add(steps[4].Actions, new EventDelegate.Callback(ModifyServicesStep));
        EventDelegate.Add(steps[5].Actions, new EventDelegate.Callback(ModifyServicesStep2));

        // exitDelegate invokes NextStepWithIndex by name with its first parameter set to 0, the
        // same call ReturnButtonUsed makes.
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        // initPosition limits the offset to one run; repeating it would shift both boxes again
        // from their moved positions.
        if (initPosition)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }

        base.StartGuidedTour();

    }

    public override void ReturnButtonUsed()
    {
        // Only steps 2 to 5, which work inside the Services popup, go back to 0; on steps 0 and 1
        // the return button does nothing.
        if (stepIndex == 2 || stepIndex == 3 || stepIndex == 4 || stepIndex == 5)
        {
            NextStepWithIndex(0);
        }
    }

    private void InitStepPositionRoutine()
    {
        // Example: localPosition (100, 0, 0) plus positionBox (20, 10, 0) gives (120, 10, 0),
        // scaled by 0.8 to (96, 8, 0).
        steps[0].positionBox = (randDMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
        steps[1].positionBox = (randDMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
    }

    private void OpenRandDMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(randDMenuButton.transform, servicesMenuButton.transform));
        StartCoroutine(SetNextRoutine(randDMenuButton));
    }

    private void OpenResearchAndDevelopmentStep()
    {
        StartCoroutine(SetStopButtonOnMenu(servicesMenuButton.transform, randDMenuButton.transform));
        // The branches differ only by the leading 3 argument, chosen by whether the hamburger menu
        // fits opened.
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            StartCoroutine(SetNextRoutine(3, servicesMenuButton, 0, randDMenuButton));
        }
        else
        {
            StartCoroutine(SetNextRoutine(servicesMenuButton, 0, randDMenuButton));
        }    
    }

    private void OpenMenuStep()
    {
        StartCoroutine(OpenMenuStepRoutine());
    }

    IEnumerator OpenMenuStepRoutine()
    {
        // The yield waits until WaitForPopup's callback stores the popup, so the Find calls below
        // have something to search.
        if (servicesUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<ServicesUpdater>("Services", (ServicesUpdater result) => {
                servicesUpdater = result;
            }));
        }

        StartCoroutine(SetNextRoutine(3, servicesUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, servicesUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void SelectCategoryServicesStep()
    {
        StartCoroutine(SelectCategoryServicesRoutine());
    }

    IEnumerator SelectCategoryServicesRoutine()
    {
        if (servicesUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<ServicesUpdater>("Services", (ServicesUpdater result) => {
                servicesUpdater = result;
            }));
        }
        
        // Waiting on _loading keeps _btns from being read before loading ends.
        while (servicesUpdater._loading)
            yield return null;

        List<UIEventTrigger> triggers = new List<UIEventTrigger>();
        foreach (KeyValuePair<int, Transform> entry in servicesUpdater._btns)
        {
            // The key 0 button stays out of triggers and gets its own call only when the hamburger
            // menu does not fit opened.
            if (entry.Key == 0)
            {
                if (!HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
                {
                    StartCoroutine(SetNextRoutine(2, entry.Value.GetComponent<UIEventTrigger>()));
                }
            }
            else
            {
                triggers.Add(entry.Value.GetComponent<UIEventTrigger>());
            }          
        }

        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            StartCoroutine(SetNextRoutine(triggers, 0, servicesUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        }
        else
        {
            StartCoroutine(SetNextRoutine(5, triggers, 0, servicesUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        }

        StartCoroutine(SetNextRoutine(2, servicesUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>()));
    }

    private void ModifyServicesStep()
    {
        // servicesUpdater is read without the popup wait, so this step relies on step 2 or 3
        // having stored it, and _btns must hold key 0.
        StartCoroutine(SetNextRoutine(5, servicesUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, servicesUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            StartCoroutine(SetNextRoutine(3, servicesUpdater._btns[0].GetComponent<UIEventTrigger>()));
        }
        else
        {
            StartCoroutine(SetNextRoutine(2, servicesUpdater._btns[0].GetComponent<UIEventTrigger>()));
        }
        StartCoroutine(ModifyServicesRoutine());
    }

    private void ModifyServicesStep2()
    {
        StartCoroutine(SetNextRoutine(4, servicesUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, servicesUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(ModifyServicesRoutine());
    }


    IEnumerator ModifyServicesRoutine()
    {
        while (servicesUpdater._loading)
            yield return null;

        List<UIEventTrigger> triggers = new List<UIEventTrigger>();
        foreach (KeyValuePair<int, Transform> entry in servicesUpdater._btns)
        {
            if (entry.Key != 0)
            {
                triggers.Add(entry.Value.GetComponent<UIEventTrigger>());
            }
        }

        // Same key filter as in SelectCategoryServicesRoutine, but key 0 gets no call here.
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            StartCoroutine(SetNextRoutine(4, triggers));
        }
        else
        {
            StartCoroutine(SetNextRoutine(5, triggers));
        }

        // Every object in lvls needs a ServiceListLvl, or GetComponent returns null and reading
        // _itemReserve throws.
        List<UIEventTrigger> triggers2 = new List<UIEventTrigger>();
        foreach (GameObject go in servicesUpdater.lvls)
        {
            foreach (Transform tr in go.GetComponent<ServiceListLvl>()._itemReserve.transform)
            {
                triggers2.Add(tr.GetComponent<UIEventTrigger>());
            }
        }
        // These item triggers go to SetNextRoutineEnd, unlike every other list in this class.
        StartCoroutine(SetNextRoutineEnd(triggers2));
    }
}
