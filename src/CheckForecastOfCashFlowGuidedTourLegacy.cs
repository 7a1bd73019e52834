/*
 * Runs a one-step guided tour anchored on a drawer button and its parent, in which pressing either
 * one ends the tour. Before the first start, the step's box is positioned once from the drawer's
 * layout, and the return button has no effect.
 */
using UnityEngine;

public class CheckForecastOfCashFlowGuidedTourLegacy : GuidedTourLegacy
{
    [Header("Check forecast of cash flow guide related")]
    public UIEventTrigger anchorDrawer;

    public UIEventTrigger anchorParentDrawer;

    protected override void Start()
    {
        base.Start();
        EventDelegate.Add(steps[0].Actions, OpenAnchorDrawerStep);
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        if (initPosition)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }
        base.StartGuidedTour();
    }

    public override void ReturnButtonUsed()
    {
    }

    private void InitStepPositionRoutine()
    {
        if (iPhoneXLayoutHandler.IsiPhoneX)
        {
            // The box lands at the parent drawer's local position plus the local position of its
            // parent.parent plus the configured offset. On iPhone X layouts it is shifted another
            // 200 units to the right.
            steps[0].positionBox = anchorParentDrawer.transform.localPosition + anchorParentDrawer.transform.parent.parent.localPosition + steps[0].positionBox + Vector3.right * 200f;
        }
        else
        {
            steps[0].positionBox = anchorParentDrawer.transform.localPosition + anchorParentDrawer.transform.parent.parent.localPosition + steps[0].positionBox;
        }
    }

    private void OpenAnchorDrawerStep()
    {
        StartCoroutine(SetStopButtonOnMenu(anchorDrawer.transform, anchorParentDrawer.transform));
        StartCoroutine(SetNextRoutineEnd(anchorDrawer));
        StartCoroutine(SetNextRoutineEnd(anchorParentDrawer));
    }
}
