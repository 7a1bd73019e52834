using UnityEngine;

/// <summary>
/// Class de gestion du tuto de visionnage du prévisionnel de trésorerie du menu budget de la société
/// </summary>
public class CheckForecastOfCashFlowGuidedTour : GuidedTour
{

    [Header("Check forecast of cash flow guide related")]
    // button attaché à l'UIEventTrigger lié à l'Anchor de l'AnchorDrawer du menu budget
    public UIEventTrigger anchorDrawer;

    protected override void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, OpenAnchorDrawerStep);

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
        steps[0].positionBox = anchorDrawer.transform.localPosition + anchorDrawer.transform.parent.parent.localPosition + steps[0].positionBox;
    }

    /// <summary>
    /// Applique le délégate de l'étape de l'appui sur l'Anchor de l'AnchorDrawer du menu budget
    /// </summary>
    private void OpenAnchorDrawerStep()
    {
        StartCoroutine(SetNextRoutineEnd(anchorDrawer));
    }
}
