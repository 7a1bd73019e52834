/*
 * Adds two guided-tour steps that open the games menu and then a second menu, on top of the
 * GuidedTourLegacy base. Start attaches OpenGamesMenu to step 0's actions and OpenBobMenu to step
 * 1's actions, and sets the exit delegate. StartGuidedTour adjusts step 0's text and position
 * before handing control to the base class.
 */
using UnityEngine;
using UnityEngine.Events;

public class BobGuidedTourLegacy : GuidedTourLegacy
{
    public UIEventTrigger gamesMenuButton = null;
    public UIEventTrigger bobMenuButton = null;
    public Transform parent = null;

    override protected void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, this.OpenGamesMenu);
        EventDelegate.Add(steps[1].Actions, this.OpenBobMenu);

        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        // The exit delegate calls NextStepWithIndex with the argument 0.
        exitDelegate.parameters[0].value = 0;
    }

    public override void Stop()
    {
        base.Stop();
    }

    public override void ReturnButtonUsed()
    { }

    public override void StartGuidedTour()
    {
        // When the games button's child "Sprite" shows the closed pictogram, step 0 switches to
        // another localized term.
        if(gamesMenuButton.transform.Find("Sprite").GetComponent<UISprite>().spriteName == "Picto_Games_closed")
        {
            steps[0].keyTraduction = "MenuRoot/GuidedTour/GamesGuidedTour/StepStartClosed";
            steps[0].textBox = I2.Loc.LocalizationManager.GetTermTranslation(steps[0].keyTraduction);
        }   

        // The initPosition flag makes the position shift run once; repeated tours would otherwise
        // keep moving the box.
        if (initPosition == true)
        {
            InitStepPositionRoutine();
            initPosition = false;
        }

        base.StartGuidedTour();
    }

    private void InitStepPositionRoutine()
    {
        // For example, a button at (100,50,0) with a box offset of (0,20,0) gives a box position
        // of (80,56,0).
        steps[0].positionBox = (gamesMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
    }

    private void OpenGamesMenu()
    {
        // Both coroutines are started together, so they run side by side rather than one after the
        // other.
        StartCoroutine(SetStopButtonOnMenu());
        StartCoroutine(SetNextRoutine(gamesMenuButton));
    }

    private void OpenBobMenu()
    {
        StartCoroutine(SetStopButtonOnMenu());
        StartCoroutine(SetNextRoutineEnd(bobMenuButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }
}
