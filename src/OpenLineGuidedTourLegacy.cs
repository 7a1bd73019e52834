/*
 * A nine-step legacy tour through the network menu, line creation, hub, continent, country and
 * line choice, audit and purchase. Start binds each step index of the inherited steps to a method.
 * When a step runs, its method starts SetNextRoutine coroutines that link UI triggers in the
 * relevant menus and popups to step numbers. Popups are found with WaitForPopup, and the code
 * polls their _loading flag before reading their lists. They are cached in fields, so later steps
 * depend on earlier ones having run in this instance. ReturnButtonUsed sends the tour back to step
 * 0 or 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OpenLineGuidedTourLegacy : GuidedTourLegacy
{
    [Header("Open line guide related")]
    public UIEventTrigger reseauMenuButton;
    public UIEventTrigger lineCreationMenuButton;
    /// <summary>
    /// Set by ChooseHubRoutine and read by ChooseContinentStep, so step 3 needs step 2 to have run
    /// first.
    /// </summary>
    private LigneAchatUpdater ligneAchatUpdater;
    public GameObject btnPlanisphère;
    /// <summary>
    /// Set by ChooseCountryRoutine, or by ChooseLineRoutine when still null; steps 6 to 8 read its
    /// _lineSelected and child panels.
    /// </summary>
    private LigneAchatCountry ligneAchatCountry;

    protected override void Start()
    {
        base.Start();
        EventDelegate.Add(steps[0].Actions, OpenReseauMenuStep);
        EventDelegate.Add(steps[1].Actions, OpenLineCreationStep);
        EventDelegate.Add(steps[2].Actions, ChooseHubStep);
        EventDelegate.Add(steps[3].Actions, ChooseContinentStep);
        EventDelegate.Add(steps[4].Actions, ChooseCountryStep);
        EventDelegate.Add(steps[5].Actions, ChooseLineStep);
        EventDelegate.Add(steps[6].Actions, AuditDescriptionStep);
        // Index 7 is bound to BuyLineStep and index 8 to MakeAuditStep, which differs from the
        // order the methods are declared in.
        EventDelegate.Add(steps[7].Actions, BuyLineStep);
        EventDelegate.Add(steps[8].Actions, MakeAuditStep);
        // NGUI resolves NextStepWithIndex by name on this component; with the parameter set to 0,
        // this delegate sends the tour back to the first step.
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        // The step positions are adjusted only once per instance, because the flag is cleared.
        if (initPosition)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }
        base.StartGuidedTour();
    }

    public override void ReturnButtonUsed()
    {
        // Steps 2 and 3 go back to step 0, steps 4 to 8 go back to step 3, and steps 0 and 1 do
        // nothing.
        if (stepIndex == 2 || stepIndex == 3)
        {
            NextStepWithIndex(0);
        }
        else if (stepIndex == 4 || stepIndex == 5 || stepIndex == 6 || stepIndex == 7 || stepIndex == 8)
        {
            NextStepWithIndex(3);
        }
    }

    private void InitStepPositionRoutine()
    {
        // For example, a button local position of (100,0,0) with a box of (20,50,0) gives
        // (96,40,0). Both steps anchor on reseauMenuButton.
        steps[0].positionBox = (reseauMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
        steps[1].positionBox = (reseauMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
    }

    private void OpenReseauMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(reseauMenuButton.transform, lineCreationMenuButton.transform));
        StartCoroutine(SetNextRoutine(reseauMenuButton, -1));
    }

    private void OpenLineCreationStep()
    {
        StartCoroutine(SetStopButtonOnMenu(lineCreationMenuButton.transform, reseauMenuButton.transform));
        StartCoroutine(SetNextRoutine(lineCreationMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }

    private void ChooseHubStep()
    {
        StartCoroutine(ChooseHubRoutine());
    }

    private IEnumerator ChooseHubRoutine()
    {
        // coroutine to know when the ligneAchat is loaded
        yield return StartCoroutine(WaitForPopup<LigneAchatUpdater>("Ligne Achat", (result) =>
        {
            ligneAchatUpdater = result;
        }));
        while (ligneAchatUpdater._loading)
        {
            yield return null;
        }

        // actions to go to the next step
        List<UIEventTrigger> nextEvent = new List<UIEventTrigger>();
        foreach (GameObject b in ligneAchatUpdater.hubs)
        {
            nextEvent.Add(b.GetComponent<UIEventTrigger>());
        }  

        // The popup's Close trigger is passed alongside the hub triggers.
        StartCoroutine(SetNextRoutine(nextEvent, 0, ligneAchatUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void ChooseContinentStep()
    {
        List<UIEventTrigger> nextEvent = new List<UIEventTrigger>();
        foreach (Transform b in btnPlanisphère.transform)
        {
            nextEvent.Add(b.GetComponent<UIEventTrigger>());
        }

        // The triggers are the children of btnPlanisphère, and the woman panel's ReturnButton is
        // passed as the extra trigger.
        StartCoroutine(SetNextRoutine(nextEvent, 2, ligneAchatUpdater._woman.transform.Find("Woman/ReturnButton").GetComponent<UIEventTrigger>()));
    }

    private void ChooseCountryStep()
    {
        StartCoroutine(ChooseCountryRoutine());
    }

    private IEnumerator ChooseCountryRoutine()
    {
        yield return StartCoroutine(WaitForPopup<LigneAchatCountry>("Ligne Achat Country", (result) =>
        {
            ligneAchatCountry = result;
        }));
        while (ligneAchatCountry._loading)
        {
            yield return null;
        }

        List<UIEventTrigger> nextEvent = new List<UIEventTrigger>();
        foreach (GameObject b in ligneAchatCountry.countries)
        {
            nextEvent.Add(b.GetComponent<UIEventTrigger>());
        }

        StartCoroutine(SetNextRoutine(
            nextEvent,
            3,
            ligneAchatCountry.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    public void ChooseLineStep()
    {
        StartCoroutine(ChooseLineRoutine());
    }

    private IEnumerator ChooseLineRoutine()
    {
        // Reuses the country popup when step 4 has already found it.
        if (ligneAchatCountry == null)
        {
            yield return StartCoroutine(WaitForPopup<LigneAchatCountry>("Ligne Achat Country", (result) =>
            {
                ligneAchatCountry = result;
            }));
        }
        while (ligneAchatCountry._loading)
        {
            yield return null;
        }

        List<UIEventTrigger> nextEvent = new List<UIEventTrigger>();
        List<UIEventTrigger> nextEvent2 = new List<UIEventTrigger>();

        if (ligneAchatCountry.lines != null)
        {
            foreach (GameObject b in ligneAchatCountry.lines)
            {
                nextEvent.Add(b.GetComponent<UIEventTrigger>());
            } 
        }

        // Collects grid entries from each hamburger button that has an opened grid; buttons
        // without that path are skipped.
        for (int i = 0; i < ligneAchatCountry.transform.Find("HamburgerMenu/Buttons").childCount; i++)
        {
            Transform b = ligneAchatCountry.transform.Find("HamburgerMenu/Buttons").GetChild(i);
            if (b.transform.Find("Opened/ScrollView/Grid") != null)
            {
                for (int j = 0; j < b.transform.Find("Opened/ScrollView/Grid").childCount; j++)
                {
                    nextEvent2.Add(b.transform.Find("Opened/ScrollView/Grid").GetChild(j).GetComponent<UIEventTrigger>());
                }
            }
        }

        // Continue joins the line triggers and Change joins the hamburger grid triggers, so the
        // two routines below each get one warning-panel button.
        nextEvent.Add(ligneAchatCountry.transform.Find("WarningPanel/Continue").GetComponent<UIEventTrigger>());
        nextEvent2.Add(ligneAchatCountry.transform.Find("WarningPanel/Change").GetComponent<UIEventTrigger>());

        // Both routines run at the same time, each with its own list of triggers.
        StartCoroutine(SetNextRoutine(5, nextEvent2));
        StartCoroutine(SetNextRoutine(6, nextEvent, 3, ligneAchatCountry.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    public void SetLineNext(List<UIEventTrigger> eventTriggers)
    {
        // Lets other code hand over a fresh set of line triggers for step 6.
        StartCoroutine(SetNextRoutine(6, eventTriggers));
    }

    private void AuditDescriptionStep()
    {
        StartCoroutine(SetNextRoutine(3, ligneAchatCountry.transform.Find("Close").GetComponent<UIEventTrigger>()));
        // The audit buttons come from the currently selected line, so _lineSelected must be set
        // before this step runs.
        UIEventTrigger audit = ligneAchatCountry._lineSelected.transform.Find("Parent/BtnAudit").GetComponent<UIEventTrigger>();
        UIEventTrigger auditVide = ligneAchatCountry._lineSelected.transform.Find("Parent/BtnAuditVide").GetComponent<UIEventTrigger>();
        StartCoroutine(SetNextRoutineEnd(ligneAchatCountry._lineSelected.transform.Find("Parent/Price").GetComponent<UIEventTrigger>(), 5, ligneAchatCountry._lineSelected.transform.Find("Parent/Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutine(8, new List<UIEventTrigger>() { audit, auditVide }));
    }

    private void MakeAuditStep()
    {
        // Links the buy panel's YES and NO triggers, paired with steps 7 and 6.
        StartCoroutine(SetNextRoutine(7, ligneAchatCountry.transform.Find("BuyPanel/YES").GetComponent<UIEventTrigger>(), 6, ligneAchatCountry.transform.Find("BuyPanel/NO").GetComponent<UIEventTrigger>()));
    }

    private void BuyLineStep()
    {
        StartCoroutine(SetNextRoutineEnd(ligneAchatCountry._lineSelected.transform.Find("Parent/Price").GetComponent<UIEventTrigger>(), 5, ligneAchatCountry._lineSelected.transform.Find("Parent/Close").GetComponent<UIEventTrigger>()));
    }
}
