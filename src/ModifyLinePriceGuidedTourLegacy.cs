/*
 * Runs a nine-step guided tour that leads the player from the network menu through a hub, a line
 * and its management popup to the rating screen, where the economy, business and first-class
 * prices are edited and then validated. Start binds each step's actions to one handler, and each
 * handler starts coroutines that wire the relevant UI triggers into the base tour's next, exit and
 * end routines. The line list and rating popups are found once by WaitForPopup and cached in
 * fields that later steps reuse, so the steps must run in order. The waitForLine flag carries
 * state between the hub, line and management-fee steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModifyLinePriceGuidedTourLegacy : GuidedTourLegacy
{
    /// <summary>
    /// True when entering the line step must first wait for the line list to finish a fresh load;
    /// it is set by the hub step and cleared once that load is seen or the management-fee step
    /// runs.
    /// </summary>
    bool waitForLine = true;
    [Header("Modify line price guide related")]
    public UIEventTrigger networkMenuButton;
    public UIEventTrigger networkManagementMenuButton;
    /// <summary>
    /// Cached by ChooseHubRoutine and read by every later line-list step.
    /// </summary>
    LignesListUpdater ligneListUpdater;
    /// <summary>
    /// Cached by ModifyPriceEcoClassRoutine; the business, first-class and validate steps
    /// dereference it without checking, so they depend on step 5 having run first.
    /// </summary>
    RatingManagerUpdater ratingManagerUpdater;

    protected override void Start()
    {
        base.Start();

        // Indexes 0 to 8 are used, so the steps array must hold at least nine entries before Start
        // runs.
        EventDelegate.Add(steps[0].Actions, new EventDelegate.Callback(OpenReseauMenuStep));
        EventDelegate.Add(steps[1].Actions, new EventDelegate.Callback(OpenLineListStep));
        EventDelegate.Add(steps[2].Actions, new EventDelegate.Callback(ChooseHubStep));
        EventDelegate.Add(steps[3].Actions, new EventDelegate.Callback(ChooseLigneStep));
        EventDelegate.Add(steps[4].Actions, new EventDelegate.Callback(ChooseManagementFees));
        EventDelegate.Add(steps[5].Actions, new EventDelegate.Callback(ModifyPriceEcoClassStep));
        EventDelegate.Add(steps[6].Actions, new EventDelegate.Callback(ModifyPriceBussClassStep));
        EventDelegate.Add(steps[7].Actions, new EventDelegate.Callback(ModifyPriceFirstClassStep));
        EventDelegate.Add(steps[8].Actions, new EventDelegate.Callback(PushValidateButtonStep));

        // The shared exit delegate calls NextStepWithIndex(0), sending the tour back to its first
        // step.
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        // Box positions are shifted relative to the menu button only once; without the flag each
        // restart would apply the offset again.
        if (initPosition)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }

        base.StartGuidedTour();

    }

    /// <summary>
    /// Left empty, so the return button has no effect on this tour.
    /// </summary>
    public override void ReturnButtonUsed()
    {
    }

    private void InitStepPositionRoutine()
    {
        // Adds the button's local position to the authored offset and scales by 0.8, e.g. button
        // (100, 50) plus box (20, 10) gives (120, 60) * 0.8 = (96, 48); both early steps anchor to
        // the network button.
        steps[0].positionBox = (networkMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
        steps[1].positionBox = (networkMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
    }

    private void OpenReseauMenuStep()
    {
        // The two menu steps pass the same pair of buttons in swapped order.
        StartCoroutine(SetStopButtonOnMenu(networkMenuButton.transform, networkManagementMenuButton.transform));
        StartCoroutine(SetNextRoutine(networkMenuButton));
    }

    private void OpenLineListStep()
    {
        StartCoroutine(SetStopButtonOnMenu(networkManagementMenuButton.transform, networkMenuButton.transform));
        StartCoroutine(SetNextRoutine(networkManagementMenuButton, 0, networkMenuButton));
    }

    private void ChooseHubStep()
    {
        waitForLine = true;
        StartCoroutine(ChooseHubRoutine());
    }

    IEnumerator ChooseHubRoutine()
    {
        // Waits for the popup named "Lignes liste", caches it, then waits out its loading so the
        // hubs list is filled before triggers are read from it.
        yield return StartCoroutine(WaitForPopup<LignesListUpdater>("Lignes liste", (LignesListUpdater result) => { ligneListUpdater = result; }));
        while (ligneListUpdater._loading)
            yield return null;

        List<UIEventTrigger> triggers = new List<UIEventTrigger>();
        foreach (var go in ligneListUpdater.hubs)
        {
            triggers.Add(go.GetComponent<UIEventTrigger>());
        }
        StartCoroutine(SetNextRoutine(triggers, 0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void ChooseLigneStep()
    {
        StartCoroutine(ChooseLigneRoutine());
    }

    IEnumerator ChooseLigneRoutine()
    {
        // The line list and close triggers are wired before any waiting, so the player can back
        // out while lines are still loading.
        StartCoroutine(SetExitRoutine(2, ligneListUpdater.hubContainer.transform.GetChild(0).GetComponent<UIEventTrigger>()));
        StartCoroutine(SetExitRoutine(0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));

        if (waitForLine)
        {
            // First waits for a load to begin and then for it to end, so the lines read below
            // belong to the hub just chosen and not to a previous list.
            while (!ligneListUpdater._loading)
                yield return null;
            while (ligneListUpdater._loading)
                yield return null;
            waitForLine = false;
        }

        List<UIEventTrigger> ligneTriggers = new List<UIEventTrigger>();
        List<UIEventTrigger> manageTriggers = new List<UIEventTrigger>();
        foreach (var go in ligneListUpdater.lines)
        {
            ligneTriggers.Add(go.GetComponent<UIEventTrigger>());
            manageTriggers.Add(go.transform.Find("Gerer").GetComponent<UIEventTrigger>());
        }
        // Each line row and its "Gerer" child are gathered in parallel lists and handed over with
        // different step numbers.
        StartCoroutine(SetNextRoutine(5, ligneTriggers));
        StartCoroutine(SetNextRoutine(4, manageTriggers));
    }

    private void ChooseManagementFees()
    {
        // Cleared so that returning to the line step from here reuses the current list without
        // waiting for a reload.
        waitForLine = false;
        StartCoroutine(SetExitRoutine(2, ligneListUpdater.hubContainer.transform.GetChild(0).GetComponent<UIEventTrigger>()));
        StartCoroutine(SetExitRoutine(0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        // Every trigger here is looked up relative to lastLineClicked, so the previous step must
        // have recorded a clicked line.
        StartCoroutine(SetExitRoutine(3, ligneListUpdater.lastLineClicked.transform.Find("Gerer").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutine(5, ligneListUpdater.lastLineClicked.GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/BuyPlane").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/Schedule").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/LineEfficiency").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/Incidents").GetComponent<UIEventTrigger>()));

        Vector3 ratio = ligneListUpdater.transform.localScale;
        Vector3 offset = Vector3.zero;
        // Picks the popup offset from two flags; each non-HD value is exactly half of the HD one,
        // and the iPhone X layout uses a lower y value.
        if (iPhoneXLayoutHandler.IsiPhoneX)
        {
            if (AMTools.IsHd)
            {
                offset = new Vector3(-603, -380, 0);
            }
            else
            {
                offset = new Vector3(-301.5f, -190, 0);
            }
        }
        else
        {
            if (AMTools.IsHd)
            {
                offset = new Vector3(-603, -300, 0);
            }
            else
            {
                offset = new Vector3(-301.5f, -150, 0);
            }
        }
        

        Vector3 pos = ligneListUpdater.transform.Find("PopupList").transform.localPosition;
        Vector3 pos2 = ligneListUpdater.transform.localPosition;
        Vector3 res = Vector3.zero;
        // Adds the offset to the PopupList position, scales by the list's local scale and adds the
        // list's own position, e.g. pos.x 700, offset -603, ratio 1, pos2.x 0 gives 97; only x and
        // y are set, so z stays 0.
        res.x = (pos.x + offset.x) * ratio.x + pos2.x;
        res.y = (pos.y + offset.y) * ratio.y + pos2.y;
        // Overwrites the box position of whatever step is current when this handler runs.
        steps[stepIndex].positionBox = res;

        StartCoroutine(SetNextRoutine(5, ligneListUpdater.transform.Find("PopupList/Rating").GetComponent<UIEventTrigger>()));
        List<UIEventTrigger> otherLineTriggers = new List<UIEventTrigger>();
        // Every line other than the clicked one gets both its row and its "Gerer" trigger routed
        // with step number 4.
        foreach (var go in ligneListUpdater.lines)
        {
            if (ligneListUpdater.lastLineClicked != go)
            {
                otherLineTriggers.Add(go.GetComponent<UIEventTrigger>());
                otherLineTriggers.Add(go.transform.Find("Gerer").GetComponent<UIEventTrigger>());
            }
        }
        StartCoroutine(SetNextRoutine(4, otherLineTriggers));
    }

    private void ModifyPriceEcoClassStep()
    {
        StartCoroutine(ModifyPriceEcoClassRoutine());
    }

    IEnumerator ModifyPriceEcoClassRoutine()
    {

        // The economy step is the first on the rating screen, so it alone waits for the "Rating
        // Manager" popup, caches it and waits for its loading to end.
        yield return StartCoroutine(WaitForPopup<RatingManagerUpdater>("Rating Manager", (RatingManagerUpdater result) => { ratingManagerUpdater = result; }));
        while (ratingManagerUpdater._loading)
            yield return null;

        // The sibling tabs and the simulation buttons are wired before the price controls for each
        // price step.
        SetStopToButton();

        // Input 0, the Eco grid and step number 6 are used here; the business and first-class
        // steps use input 1 with Aff and 7, and input 2 with Cla and 8.
        UIEventTrigger button = ratingManagerUpdater._inputs[0].GetComponent<UIEventTrigger>();
        UIEventTrigger applyTicket = ratingManagerUpdater.transform.Find("Rating/EntetePanel/Grid/Eco/ApplyAdvisedPriceButton")?.GetComponent<UIEventTrigger>();
        // The advised-price button is wired only when it exists and is active in the hierarchy;
        // the input field is wired either way.
        if (applyTicket != null && applyTicket.gameObject.activeInHierarchy)
        {
            StartCoroutine(SetNextRoutine(applyTicket, 6, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        }
        StartCoroutine(SetNextRoutine(button, 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Valider").transform.GetComponent<UIEventTrigger>()));
    }

    private void ModifyPriceBussClassStep()
    {
        SetStopToButton();
        UIEventTrigger button = ratingManagerUpdater._inputs[1].GetComponent<UIEventTrigger>();
        UIEventTrigger applyTicket = ratingManagerUpdater.transform.Find("Rating/EntetePanel/Grid/Aff/ApplyAdvisedPriceButton")?.GetComponent<UIEventTrigger>();
        if (applyTicket != null && applyTicket.gameObject.activeInHierarchy)
        {
            StartCoroutine(SetNextRoutine(applyTicket, 7, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        }
        StartCoroutine(SetNextRoutine(button, 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Valider").transform.GetComponent<UIEventTrigger>()));
    }

    private void ModifyPriceFirstClassStep()
    {
        SetStopToButton();
        UIEventTrigger button = ratingManagerUpdater._inputs[2].GetComponent<UIEventTrigger>();
        UIEventTrigger applyTicket = ratingManagerUpdater.transform.Find("Rating/EntetePanel/Grid/Cla/ApplyAdvisedPriceButton")?.GetComponent<UIEventTrigger>();
        if (applyTicket != null && applyTicket.gameObject.activeInHierarchy)
        {
            StartCoroutine(SetNextRoutine(applyTicket, 8, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        }
        StartCoroutine(SetNextRoutine(button, 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Valider").transform.GetComponent<UIEventTrigger>()));
    }

    private void PushValidateButtonStep()
    {
        SetStopToButton();
        // The validate button is wired alongside the close button, both with step number 3.
        StartCoroutine(SetNextRoutineEnd(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Valider").transform.GetComponent<UIEventTrigger>(), 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    void SetStopToButton()
    {
        List<UIEventTrigger> buttons = new List<UIEventTrigger>();
        // Gathers three children of the rating popup and the Simul and SimulPlus buttons from the
        // first child of its bottom panel, and passes them together to SetNextRoutineEnd.
        buttons.Add(ratingManagerUpdater.transform.Find("Vente").GetComponent<UIEventTrigger>());
        buttons.Add(ratingManagerUpdater.transform.Find("Flights").GetComponent<UIEventTrigger>());
        buttons.Add(ratingManagerUpdater.transform.Find("Audit").GetComponent<UIEventTrigger>());
        buttons.Add(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Simul").transform.GetComponent<UIEventTrigger>());
        buttons.Add(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("SimulPlus").transform.GetComponent<UIEventTrigger>());

        StartCoroutine(SetNextRoutineEnd(buttons));
    }
}
