/*
 * Runs a three-step guided tour that opens the games menu, opens the CAS entry and then plays the
 * game in the popup it shows. Start binds each step to a handler; the first two wire menu buttons
 * into the base tour's routines, and the last waits for the game popup before wiring its play,
 * auto-spin slider and close controls. StartGuidedTour may swap the first step's text based on the
 * games button sprite before the base tour starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoneyCockpitGuidedTourLegacy : GuidedTourLegacy
{
    public UIEventTrigger gamesMenuButton;
    public UIEventTrigger CASButton;
    CockpitASousUpdater cockpitASousUpdater;

    public override void StartGuidedTour()
    {
        // When the games button shows the closed sprite, step 0 gets a different localization key
        // and its text is looked up again, before base.StartGuidedTour can display it.
        if (gamesMenuButton.transform.Find("Sprite").GetComponent<UISprite>().spriteName == "Picto_Games_closed")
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
        // Only the second step reacts to the return button, by restarting from step 0; every other
        // step ignores it.
        if (stepIndex == 1)
        {
            NextStepWithIndex(0);
        }
    }

    private void InitStepPositionRoutine()
    {
        // Same shift-and-scale as the other tours, but only step 0 is anchored, to the games
        // button.
        steps[0].positionBox = (gamesMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
    }

    protected override void Start()
    {
        base.Start();

        EventDelegate.Add(steps[0].Actions, new EventDelegate.Callback(OpenGamesMenu));
        EventDelegate.Add(steps[1].Actions, new EventDelegate.Callback(OpenCAS));
        EventDelegate.Add(steps[2].Actions, new EventDelegate.Callback(PlayCAS));
        exitDelegate = new EventDelegate(this, "NextStepWithIndex");
        exitDelegate.parameters[0].value = 0;
    }

    private void OpenGamesMenu()
    {
        StartCoroutine(SetStopButtonOnMenu(gamesMenuButton.transform));
        StartCoroutine(SetNextRoutine(gamesMenuButton));
    }

    private void OpenCAS()
    {
        StartCoroutine(SetStopButtonOnMenu(CASButton.transform));
        // The shared transition popup's close trigger is passed alongside the CAS button with step
        // number 0.
        StartCoroutine(SetNextRoutine(CASButton, 0, GuidedTourManagerLegacy.instance.transitionPopupClose));
    }

    private void PlayCAS()
    {
        StartCoroutine(PlayCasCoroutine());
    }

    IEnumerator PlayCasCoroutine()
    {
        // Waits for the "Cockpit A Sous" popup and caches it; unlike the line list, no loading
        // flag is awaited.
        yield return StartCoroutine(WaitForPopup<CockpitASousUpdater>("Cockpit A Sous", (CockpitASousUpdater result) => { cockpitASousUpdater = result; }));

        List<UIEventTrigger> triggers = new List<UIEventTrigger>();
        triggers.Add(cockpitASousUpdater.transform.Find("Game/PlayButton").GetComponent<UIEventTrigger>());
        triggers.Add(cockpitASousUpdater.transform.Find("Game/AutoSpin/ButtonSlider").GetComponent<UIEventTrigger>());
        // A null trigger is passed so that only the close button is wired through this call.
        StartCoroutine(SetNextRoutine((UIEventTrigger)null, 0, cockpitASousUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
        // The auto-spin slider is wired twice: on drag here and, below, in the same list as the
        // play button.
        StartCoroutine(SetNextRoutineEndOnDrag(cockpitASousUpdater.transform.Find("Game/AutoSpin/ButtonSlider").GetComponent<UIEventTrigger>()));
        StartCoroutine(SetNextRoutineEnd(triggers,0));
    }
}
