/*
 * Runs a three-step tour from the games button to the play button of the TC wheel popup. Start
 * binds one handler per step. StartGuidedTour swaps step 0's text for a closed-menu variant when
 * the games button shows its closed sprite, offsets step 0's box once, then starts the base tour.
 * ReturnButtonUsed sends steps 1 and 2 back to step 0, and step 3 to step 1 or 2 depending on
 * whether the hamburger menu fits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoueTcGuidedTourLegacy : GuidedTourLegacy
{
    [Header("Roue TC guide related")]
    public UIEventTrigger gamesButton;
    public UIEventTrigger TCWheelButton;

    RoueTCPopup roueTCPopup;

    protected override void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, OpenGiftMenuStep);
        EventDelegate.Add(steps[1].Actions, GoToRoueTCStep);
        EventDelegate.Add(steps[2].Actions, TurnRoueTCStep);
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    public override void StartGuidedTour()
    {
        // The check depends on the exact sprite name. The key is swapped and translated on the
        // spot, and nothing here restores it for later starts.
        if (gamesButton.transform.Find("Sprite").GetComponent<UISprite>().spriteName == "Picto_Games_closed")
        {
            steps[0].keyTraduction = "MenuRoot/GuidedTour/GamesGuidedTour/StepStartClosed";
            steps[0].textBox = I2.Loc.LocalizationManager.GetTermTranslation(steps[0].keyTraduction);
        }


        if (initPosition)
        {
            InitStepPositionRoutine();

            initPosition = false;
        }

        base.StartGuidedTour();
    }

    public override void ReturnButtonUsed()
    {
        if (stepIndex == 1 || stepIndex == 2)
        {
            NextStepWithIndex(0);
        }
        else if (stepIndex == 3)
        {
            // Step 3 returns to step 1 when the hamburger menu fits opened, otherwise to step 2.
            NextStepWithIndex(HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened() ? 1 : 2);
        }
    }

    private void InitStepPositionRoutine()
    {
        // For a games button at (100, 50) and an offset of (20, -30), the box becomes (96, 16).
        steps[0].positionBox = (gamesButton.transform.localPosition + steps[0].positionBox) * 0.8f;
    }

    // Press gift menu
    private void OpenGiftMenuStep()
    {
        StartCoroutine(SetStopButtonOnMenu(gamesButton.transform, null));
        StartCoroutine(SetNextRoutine(gamesButton, -1));
    }

    // Press gift button
    private void GoToRoueTCStep()
    {
        StartCoroutine(SetStopButtonOnMenu(TCWheelButton.transform, gamesButton.transform));
        StartCoroutine(SetNextRoutine(TCWheelButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }

    // Turn roue TC
    private void TurnRoueTCStep()
    {
        StartCoroutine(TurnRoueTCRoutine());
    }

    private IEnumerator TurnRoueTCRoutine()
    {
        // The popup's Close trigger is passed along with the play button so the tour can be left
        // from the wheel.
        yield return StartCoroutine(WaitForPopup<RoueTCPopup>("Roue_TC", delegate (RoueTCPopup result) { roueTCPopup = result; }));
        StartCoroutine(SetNextRoutineEnd(roueTCPopup.PlayButton.GetComponent<UIEventTrigger>(), 0, roueTCPopup.transform.Find("Close").GetComponent<UIEventTrigger>()));
    }
}
