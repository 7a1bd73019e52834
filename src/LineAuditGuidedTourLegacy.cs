/*
 * Drives an eleven-step guided tour through the network menu, the line list popup and the rating
 * manager popup, binding one handler per step in Start. Each handler finds UIEventTrigger objects
 * by child name and passes them to base-class coroutines, together with step indices or a close
 * trigger. The line list component found in step 2 is stored in ligneListUpdater, and the rating
 * popup found in step 5 or 7 is stored in ratingManagerUpdater. Steps 3, 4, 6 and 8 to 10 read
 * these fields without looking them up, so they need an earlier step to have filled them. The
 * return button rewinds to step 0 or step 3, depending on the current index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LineAuditGuidedTourLegacy : GuidedTourLegacy
{

    /// <summary>
    /// Menu button triggers assigned in the inspector. Steps 0 and 1 each route one button and pass
    /// both to SetStopButtonOnMenu, and InitStepPositionRoutine anchors both step boxes on
    /// networkMenuButton.
    /// </summary>
    [Header("Line audit guide related")]
    public UIEventTrigger networkMenuButton;
    public UIEventTrigger networkManagementMenuButton;

    /// <summary>
    /// ChooseHubStep sets this. ChooseLigneRoutine clears it after one load cycle, and
    /// ChooseManagementFees also clears it, so only the first entry into step 3 after a hub choice
    /// waits for the line list to reload.
    /// </summary>
    private bool waitForLine = true;
    /// <summary>
    /// Filled by the WaitForPopup callback in ChooseHubRoutine. Steps 3 and 4 read it without a
    /// null check, so step 2 must have run first.
    /// </summary>
    private LignesListUpdater ligneListUpdater;
    /// <summary>
    /// Kept across steps. Steps 5 and 7 look the popup up only while this is null, and steps 6, 8,
    /// 9 and 10 use it directly.
    /// </summary>
    private RatingManagerUpdater ratingManagerUpdater;

    protected override void Start()
    {
        base.Start();
        // Handlers are bound by position, so steps must hold at least eleven entries, in the same
        // order as this list.
        EventDelegate.Add(steps[0].Actions, OpenReseauMenuStep);
        EventDelegate.Add(steps[1].Actions, OpenLineListStep);
        EventDelegate.Add(steps[2].Actions, ChooseHubStep);
        EventDelegate.Add(steps[3].Actions, ChooseLigneStep);
        EventDelegate.Add(steps[4].Actions, ChooseManagementFees);
        EventDelegate.Add(steps[5].Actions, PushAuditButtonStep);
        EventDelegate.Add(steps[6].Actions, ConfirmAuditStep);
        EventDelegate.Add(steps[7].Actions, ModifyPriceEcoClassStep);
        EventDelegate.Add(steps[8].Actions, ModifyPriceBussClassStep);
        EventDelegate.Add(steps[9].Actions, ModifyPriceFirstClassStep);
        EventDelegate.Add(steps[10].Actions, PushValidateButtonStep);

        // The exit delegate calls NextStepWithIndex with parameter 0.
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        // initPosition is cleared after the first call, so the 0.8 scaling in
        // InitStepPositionRoutine is not compounded on later starts.
        if (initPosition)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }
        base.StartGuidedTour();
    }

    public override void ReturnButtonUsed()
    {
        // Steps 2 to 4 rewind to step 0 and steps 5 to 10 rewind to step 3. At steps 0 and 1 the
        // return button does nothing here.
        if (stepIndex == 2 || stepIndex == 3 || stepIndex == 4)
        {
            NextStepWithIndex(0);
        }
        else if (stepIndex == 5 || stepIndex == 6 || stepIndex == 7 || stepIndex == 8 || stepIndex == 9 || stepIndex == 10)
        {
            NextStepWithIndex(3);
        }
    }

    private void InitStepPositionRoutine()
    {
        // Adds the button's local position to the configured box offset and scales the sum by 0.8.
        // For example, a button at (100, 0) with an offset of (50, 20) gives (120, 16).
        steps[0].positionBox = (networkMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
        steps[1].positionBox = (networkMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
    }

    private void OpenReseauMenuStep()
    {
        // Both coroutines start in the same frame. The menu button is the trigger for this step,
        // and the management button goes to SetStopButtonOnMenu as the second transform.
        StartCoroutine(SetStopButtonOnMenu(networkMenuButton.transform, networkManagementMenuButton.transform));
        StartCoroutine(SetNextRoutine(networkMenuButton));
    }

    private void OpenLineListStep()
    {
        StartCoroutine(SetStopButtonOnMenu(networkManagementMenuButton.transform, networkMenuButton.transform));
        // Passes index 0 and the manager's popup-close transition trigger along with the
        // management button.
        StartCoroutine(SetNextRoutine(networkManagementMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }

    private void ChooseHubStep()
    {
        waitForLine = true;
        StartCoroutine(ChooseHubRoutine());
    }

    IEnumerator ChooseHubRoutine()
    {
        // Waits for WaitForPopup to report the popup, then waits for _loading to clear, so hubs is
        // filled before its triggers are read.
        yield return StartCoroutine(WaitForPopup<LignesListUpdater>("Lignes liste", ((LignesListUpdater result) => { ligneListUpdater = result; })));
        while (ligneListUpdater._loading)
        {
            yield return null;
        }

        // Builds one trigger per hub object. An empty hubs list gives an empty trigger list.
        List<UIEventTrigger> hubTrigger = new List<UIEventTrigger>();
        foreach (GameObject hub in ligneListUpdater.hubs)
        {
            hubTrigger.Add(hub.GetComponent<UIEventTrigger>());
        }

        // The list's Close child is passed with index 0.
        StartCoroutine(SetNextRoutine(hubTrigger, 0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void ChooseLigneStep()
    {
        StartCoroutine(ChooseLigneRoutine());
    }

    IEnumerator ChooseLigneRoutine()
    {
        // Waits for _loading to turn true and then false, which is one full reload of the list
        // after the hub choice. This relies on the reload starting after this coroutine begins.
        if (waitForLine)
        {
            while (!ligneListUpdater._loading)
            {
                yield return null;
            }
            while (ligneListUpdater._loading)
            {
                yield return null;
            }
            waitForLine = false;
        }

        // The first child of the hub container and the Close button are both routed with index 2.
        StartCoroutine(SetExitRoutine(2, ligneListUpdater.hubContainer.transform.GetChild(0).GetComponent<UIEventTrigger>()));
        StartCoroutine(SetExitRoutine(2, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));

        // Each line adds its row trigger to lineTrigger and its Gerer child trigger to
        // buyLineTrigger.
        List<UIEventTrigger> buyLineTrigger = new List<UIEventTrigger>();
        List<UIEventTrigger> lineTrigger = new List<UIEventTrigger>();
        foreach (GameObject line in ligneListUpdater.lines)
        {
            lineTrigger.Add(line.GetComponent<UIEventTrigger>());
            buyLineTrigger.Add(line.transform.Find("Gerer").GetComponent<UIEventTrigger>());
        }

        // Row triggers are passed with 5 and Gerer triggers with 4.
        StartCoroutine(SetNextRoutine(5, lineTrigger));
        StartCoroutine(SetNextRoutine(4, buyLineTrigger));
    }

    private void ChooseManagementFees()
    {
        // Cleared so that a later return to step 3 reads lines straight away, without waiting for
        // another reload.
        waitForLine = false;
        StartCoroutine(SetExitRoutine(2, ligneListUpdater.hubContainer.transform.GetChild(0).GetComponent<UIEventTrigger>()));
        StartCoroutine(SetExitRoutine(0, ligneListUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));

        // lastLineClicked is read without a null check, so a line must have been clicked during
        // step 3.
        StartCoroutine(SetExitRoutine(3, ligneListUpdater.lastLineClicked.transform.Find("Gerer").GetComponent<UIEventTrigger>()));

        StartCoroutine(SetNextRoutine(5, ligneListUpdater.lastLineClicked.GetComponent<UIEventTrigger>()));

        // The four other PopupList buttons are each handed to SetNextRoutineEnd.
        StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/BuyPlane").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/Schedule").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/LineEfficiency").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ligneListUpdater.transform.Find("PopupList/Incidents").GetComponent<UIEventTrigger>()));

        
        Vector3 parentScale = ligneListUpdater.transform.localScale;

        Vector3 positionOffset = Vector3.zero;
        if (iPhoneXLayoutHandler.IsiPhoneX)
        {
            // The HD offsets are exactly twice the standard ones. When IsiPhoneX is true, the y
            // offset is lower: -190 instead of -150, or -380 instead of -300 in HD.
            positionOffset = AMTools.IsHd ? new Vector3(-603f, -380f, 0f) : new Vector3(-301.5f, -190f, 0f);
        }
        else
        {
            positionOffset = AMTools.IsHd ? new Vector3(-603f, -300f, 0f) : new Vector3(-301.5f, -150f, 0f);
        }
        Vector3 positionPopup = ligneListUpdater.transform.Find("PopupList").transform.localPosition;
        Vector3 positionParent = ligneListUpdater.transform.localPosition;
        Vector3 boxTargetPosition = Vector3.zero;

        // Shifts the PopupList local position by the offset, then scales and translates it by the
        // list's own transform. For example, a popup at (100, 50) with the standard offset
        // (-301.5, -150), scale 1 and the parent at the origin gives (-201.5, -100). z stays 0.
        boxTargetPosition.x = (positionPopup.x + positionOffset.x) * parentScale.x + positionParent.x;
        boxTargetPosition.y = (positionPopup.y + positionOffset.y) * parentScale.y + positionParent.y;

        // Overwrites the current step's box position every time the step runs, so the inspector
        // value for this step is replaced.
        steps[stepIndex].positionBox = boxTargetPosition;

        // Rating is passed with index 5.
        StartCoroutine(SetNextRoutine(5, ligneListUpdater.transform.Find("PopupList/Rating").GetComponent<UIEventTrigger>()));

        // Leaves out the clicked line. Every other line and its Gerer button are collected and
        // passed with index 4.
        List<UIEventTrigger> buyLineTrigger = new List<UIEventTrigger>();
        foreach (GameObject line in ligneListUpdater.lines)
        {
            if (ligneListUpdater.lastLineClicked != line)
            {
                buyLineTrigger.Add(line.GetComponent<UIEventTrigger>());
                buyLineTrigger.Add(line.transform.Find("Gerer").GetComponent<UIEventTrigger>());
            }
        }

        StartCoroutine(SetNextRoutine(4, buyLineTrigger));
    }

    private void PushAuditButtonStep()
    {
        StartCoroutine(PushAuditButtonRoutine());
    }

    IEnumerator PushAuditButtonRoutine()
    {
        // The popup is looked up only if no earlier step has stored it.
        if (ratingManagerUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<RatingManagerUpdater>("Rating Manager", ((RatingManagerUpdater result) => { ratingManagerUpdater = result;})));
            while (ratingManagerUpdater._loading)
            {
                yield return null;
            }
        }


        // Vente and Flights are always collected. Valider, Simul and SimulPlus are added only if
        // they exist under the first child of _bottom.
        List<UIEventTrigger> statsGestionTrigger = new List<UIEventTrigger>();
        statsGestionTrigger.Add(ratingManagerUpdater.transform.Find("Vente").GetComponent<UIEventTrigger>());
        statsGestionTrigger.Add(ratingManagerUpdater.transform.Find("Flights").GetComponent<UIEventTrigger>());
        if (ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Valider") != null)
        {
            statsGestionTrigger.Add(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Valider").transform.GetComponent<UIEventTrigger>());
        }
        if (ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Simul") != null)
        {
            statsGestionTrigger.Add(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Simul").transform.GetComponent<UIEventTrigger>());
        }
        if (ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("SimulPlus") != null)
        {
            statsGestionTrigger.Add(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("SimulPlus").transform.GetComponent<UIEventTrigger>());
        }

        // Audit is passed with 3 and the Close trigger.
        StartCoroutine(SetNextRoutine(ratingManagerUpdater.transform.Find("Audit").GetComponent<UIEventTrigger>(), 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(statsGestionTrigger));
    }

    void ConfirmAuditStep()
    {
        // NO is passed with 5 and YES with no step index. Both are passed with 3 and the Close
        // trigger.
        StartCoroutine(SetNextRoutine(5, ratingManagerUpdater.transform.Find("BuyPanel/NO").GetComponent<UIEventTrigger>(), 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutine(ratingManagerUpdater.transform.Find("BuyPanel/YES").GetComponent<UIEventTrigger>(), 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    private void ModifyPriceEcoClassStep()
    {
        StartCoroutine(ModifyPriceEcoClassRoutine());
    }

    IEnumerator ModifyPriceEcoClassRoutine()
    {
        // Step 7 can be reached while ratingManagerUpdater is still null, so it repeats the lookup
        // from step 5.
        if (ratingManagerUpdater == null)
        {
            yield return StartCoroutine(WaitForPopup<RatingManagerUpdater>("Rating Manager", ((RatingManagerUpdater result) => { ratingManagerUpdater = result; })));

            while (ratingManagerUpdater._loading)
            {
                yield return null;
            }
        }

        // Must run after the lookup above, because SetStopToButton dereferences
        // ratingManagerUpdater.
        SetStopToButton();
        
        // _inputs index 0 pairs with the Eco grid path. Steps 8 and 9 use indices 1 and 2 with the
        // Aff and Cla paths.
        UIEventTrigger inputPrice = ratingManagerUpdater._inputs[0].GetComponent<UIEventTrigger>();
        // If the path is missing, applyPrice is null and no route to step 8 is started.
        UIEventTrigger applyPrice = ratingManagerUpdater.transform.Find("Rating/EntetePanel/Grid/Eco/ApplyAdvisedPriceButton")?.GetComponent<UIEventTrigger>();
        if (applyPrice != null)
        {
            // 8 is the index of the next bound step.
            StartCoroutine(SetNextRoutine(8, applyPrice, 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        }
        StartCoroutine(SetNextRoutine(inputPrice, 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        // Valider is routed on its own, because SetStopToButton leaves it out of its list.
        StartCoroutine(SetNextRoutineEnd(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Valider").transform.GetComponent<UIEventTrigger>()));
    }


    /// <summary>
    /// Follows the same layout as step 7, using _inputs[1] and the Aff path. It does no lookup, so
    /// ratingManagerUpdater must already be set.
    /// </summary>
    private void ModifyPriceBussClassStep()
    {
        SetStopToButton();

        UIEventTrigger inputPrice = ratingManagerUpdater._inputs[1].GetComponent<UIEventTrigger>();
        UIEventTrigger applyPrice = ratingManagerUpdater.transform.Find("Rating/EntetePanel/Grid/Aff/ApplyAdvisedPriceButton")?.GetComponent<UIEventTrigger>();
        if (applyPrice != null)
        {
            StartCoroutine(SetNextRoutine(9, applyPrice, 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        }
        StartCoroutine(SetNextRoutine(inputPrice, 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Valider").transform.GetComponent<UIEventTrigger>()));
    }


    /// <summary>
    /// Follows the same layout, using _inputs[2] and the Cla path, with the apply button routed to
    /// 10.
    /// </summary>
    private void ModifyPriceFirstClassStep()
    {
        SetStopToButton();

        UIEventTrigger inputPrice = ratingManagerUpdater._inputs[2].GetComponent<UIEventTrigger>();
        UIEventTrigger applyPrice = ratingManagerUpdater.transform.Find("Rating/EntetePanel/Grid/Cla/ApplyAdvisedPriceButton")?.GetComponent<UIEventTrigger>();
        if (applyPrice != null)
        {
            StartCoroutine(SetNextRoutine(10, applyPrice, 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        }
        StartCoroutine(SetNextRoutine(inputPrice, 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Valider").transform.GetComponent<UIEventTrigger>()));
    }

    private void PushValidateButtonStep()
    {
        SetStopToButton();
        // Valider is passed with 3 and the Close trigger.
        StartCoroutine(SetNextRoutineEnd(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Valider").transform.GetComponent<UIEventTrigger>(), 3, ratingManagerUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }

    /// <summary>
    /// Collects Vente and Flights, adds Simul and SimulPlus when they exist, and hands them all to
    /// SetNextRoutineEnd. Valider is not included, so the price steps route it themselves.
    /// </summary>
    void SetStopToButton()
    {
        List<UIEventTrigger> statsGestionTrigger = new List<UIEventTrigger>();
        statsGestionTrigger.Add(ratingManagerUpdater.transform.Find("Vente").GetComponent<UIEventTrigger>());
        statsGestionTrigger.Add(ratingManagerUpdater.transform.Find("Flights").GetComponent<UIEventTrigger>());
        statsGestionTrigger.Add(ratingManagerUpdater.transform.Find("Audit").GetComponent<UIEventTrigger>());

        if (ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Simul") != null)
        {
            statsGestionTrigger.Add(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("Simul").transform.GetComponent<UIEventTrigger>());
        }
        if (ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("SimulPlus") != null)
        {
            statsGestionTrigger.Add(ratingManagerUpdater._bottom.transform.GetChild(0).transform.Find("SimulPlus").transform.GetComponent<UIEventTrigger>());
        }
        StartCoroutine(SetNextRoutineEnd(statsGestionTrigger));
    }
}
