/*
 * Runs one screen's part of the global guided tour. It picks the target entry for the current
 * objective and step, puts highlight particles on that entry's object, hooks its next-step
 * buttons, and makes a set of header, resource and footer buttons call
 * GuidedTourManager.EndGuidedTourConfirmation instead of their own actions. StartGuidedTour must
 * run first: it registers this screen with GuidedTourManager and sets _currentGuidedTourTarget,
 * which the button helpers and both unregister methods read. A next-step click removes both kinds
 * of hook and advances the shared GuidedTourManager.CurrentStep. It then either ends the tour or
 * restarts this screen a frame later. Exit buttons keep their own click delegates in
 * OriginalActions so they can be put back.
 */
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Header;
using UnityEngine;

public class GuidedTourScreen : MonoBehaviour
{
    [Serializable]
    public class GuidedTourTarget
    {
        /// <summary>
        /// SetHighlightParticlesSize maps Medium to a particle start size of 1.5 and Big to 2.
        /// </summary>
        public enum HighlightSize
        {
            Medium,
            Big
        }

        public string ObjectiveId;
        public List<UIButton> NextStepButtons;
        public GameObject HighLightedObject;
        public HighlightSize HighlightParticlesSize;
        /// <summary>
        /// GetGuidedTourTarget matches this together with ObjectiveId against
        /// GuidedTourManager.CurrentStep, and the first matching entry in the list wins.
        /// </summary>
        public int Step;
        public List<GuidedTourExitButton> ExitButtons;
        /// <summary>
        /// When true, a next-step click restarts this same screen on the new step; when false, this
        /// screen starts nothing after the click.
        /// </summary>
        public bool NextStepIsInSameGuidedTourScreen;
    }

    [Serializable]
    public class GuidedTourExitButton
    {
        public UIButton ExitButton;

        /// <summary>
        /// Stays null until SavePreviousActionsAndAddExitAction fills it, and UnregisterExitButtons
        /// leaves any button with a null value untouched.
        /// </summary>
        public List<EventDelegate> OriginalActions { get; set; }

        public GuidedTourExitButton(UIButton button)
        {
            ExitButton = button;
        }
    }

    [SerializeField] private List<GuidedTourTarget> _guidedTourTargets;
    private GuidedTourTarget _currentGuidedTourTarget;
    /// <summary>
    /// Holds the same list instance as the current target's ExitButtons, so anything added here
    /// also lands in that serialized list. It is null until InitExitButtons runs, which
    /// AddExitButton and UnregisterExitButtons need first.
    /// </summary>
    private List<GuidedTourExitButton> _currentExitButtons;

    /// <summary>
    /// Objective ids for which StartGuidedTourIfNeeded does nothing on this screen.
    /// </summary>
    [SerializeField] private List<string> _guidedToursToIgnore;

    [SerializeField] private bool _triggeredOnStart;

    public GuidedTourTarget CurrentGuidedTourTarget => _currentGuidedTourTarget;

    public bool IsNotOnAMPopup { get; private set; }
    public int Id { get; private set; }

    private void Awake()
    {
        // True only when this GameObject has neither popup component.
        IsNotOnAMPopup = GetComponent<AMPopup>() == null && GetComponent<AMPopupCat>() == null;
        // The int overload of Random.Range excludes its maximum, so this can never be
        // int.MaxValue.
        Id = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
    }

    protected virtual void Start()
    {
        StartBehaviour();
    }

    /// <summary>
    /// Takes the same entry path as Start, for reuse after a reset; it still does nothing unless
    /// _triggeredOnStart is set.
    /// </summary>
    public void StartAfterReset()
    {
        StartBehaviour();
    }

    private void StartBehaviour()
    {
        if (_triggeredOnStart)
        {
            StartGuidedTourIfNeeded();
        }
    }

    public void StartGuidedTourIfNeeded()
    {
        GuidedTour guidedTour = GuidedTourManager.Instance.CurrentGuidedTour;
        // A CurrentStep equal to Steps.Count means the tour is past its last step; with 5 steps,
        // CurrentStep 5 starts nothing.
        if (GuidedTourManager.Instance.InProgress
            && GuidedTourManager.CurrentStep != guidedTour.Steps.Count
            && !_guidedToursToIgnore.Contains(GuidedTourManager.Instance.CurrentGuidedTour.ObjectiveId))
        {
            StartGuidedTour(guidedTour);
        }
    }

    public void StartGuidedTour(GuidedTour guidedTour)
    {
        // The manager must know this screen before it refreshes its trackers.
        GuidedTourManager.Instance.SetCurrentGuidedTourScreen(this);
        UpdateCurrentGuidedTourTarget(guidedTour);

        GuidedTourManager.Instance.RefreshGuidedTourTrackers();

        GameObject highLightedObject = GetHighLightedObject();
        if (highLightedObject)
        {
            // The particle object's position is copied from the highlighted object, whatever
            // transform it was obtained with.
            GameObject highLightParticles =
                GuidedTourManager.Instance.HighLightParticlesInstance(highLightedObject.transform);
            highLightParticles.transform.position = highLightedObject.transform.position;
            SetHighlightParticlesSize(highLightParticles);
            highLightParticles.SetActive(true);
        }
        else
        {
            // With no object to highlight, the particles obtained for this screen are hidden
            // rather than left showing from an earlier step.
            GameObject highLightParticles = GuidedTourManager.Instance.HighLightParticlesInstance(transform);
            if (highLightParticles)
            {
                highLightParticles.SetActive(false);
            }
        }

        GuidedTourManager.DisplayGuidedTourSophia();

        foreach (UIButton nextStepButton in GetNextStepButtons())
        {
            RegisterGuidedTourButtonAction(guidedTour, nextStepButton);
        }

        InitExitButtons();
    }

    protected virtual List<UIButton> GetNextStepButtons()
    {
        return _currentGuidedTourTarget.NextStepButtons;
    }

    protected virtual GameObject GetHighLightedObject()
    {
        return _currentGuidedTourTarget.HighLightedObject;
    }

    private void SetHighlightParticlesSize(GameObject highlightParticles)
    {
        ParticleSystem.MainModule particleMainModule = highlightParticles.GetComponent<ParticleSystem>().main;
        // For example, Big gives startSize 2 and Medium gives 1.5.
        particleMainModule.startSize = _currentGuidedTourTarget.HighlightParticlesSize ==
                                       GuidedTourTarget.HighlightSize.Medium
            ? 1.5f
            : 2;
    }

    private void UpdateCurrentGuidedTourTarget(GuidedTour guidedTour)
    {
        _currentGuidedTourTarget = GetGuidedTourTarget(guidedTour.ObjectiveId, GuidedTourManager.CurrentStep);
    }

    public GuidedTourTarget GetGuidedTourTarget(string objectiveId, int step)
    {
        // Returns null when no entry matches. AddNextStepButton checks for that, but
        // StartGuidedTour reads the result without a check.
        return _guidedTourTargets.Find(target => target.ObjectiveId == objectiveId && target.Step == step);
    }

    private void RegisterGuidedTourButtonAction(GuidedTour guidedTour, UIButton button)
    {
        // Appends to the end of onClick, which UnregisterGuidedTourButtonAction relies on. The
        // lambda captures guidedTour for GoToNextGuidedTourStep.
        EventDelegate.Add(button.onClick, () => { GoToNextGuidedTourStep(guidedTour); });
    }

    public void UnregisterGuidedTourButtonAction()
    {
        IList<UIButton> nextStepButtons = GetNextStepButtons();
        foreach (UIButton button in nextStepButtons)
        {
            if (button.onClick.Count > 0)
            {
                // Removes only the last delegate on each button, which is where
                // RegisterGuidedTourButtonAction appended the step action.
                EventDelegate.Remove(button.onClick, button.onClick.Count - 1);
            }
        }
    }

    private void GoToNextGuidedTourStep(GuidedTour guidedTour)
    {
        // Unhooking must come before the step changes, while _currentGuidedTourTarget still points
        // at the old step's buttons.
        UnregisterGuidedTourButtonAction();

        UnregisterExitButtons();

        ++GuidedTourManager.CurrentStep;
        // For example, with 3 steps and CurrentStep 2, the increment gives 3 and the tour ends.
        if (GuidedTourManager.CurrentStep >= guidedTour.Steps.Count)
        {
            GuidedTourManager.EndGuidedTour();
        }
        else if (_currentGuidedTourTarget.NextStepIsInSameGuidedTourScreen)
        {
            StartCoroutine(StartGuidedTourIfNeededAfterOneFrame());
        }
    }

    public void JumpToStep(GuidedTour guidedTour, int step)
    {
        // Only Step is checked here, not ObjectiveId, so any target with that step number allows
        // the jump.
        if (_guidedTourTargets.FirstOrDefault(target => target.Step == step) == null)
        {
            return;
        }

        UnregisterGuidedTourButtonAction();

        UnregisterExitButtons();

        GuidedTourManager.CurrentStep = step;
        if (GuidedTourManager.CurrentStep >= guidedTour.Steps.Count)
        {
            GuidedTourManager.EndGuidedTour();
        }
        else
        {
            // Unlike GoToNextGuidedTourStep, a jump always restarts this screen, whatever
            // NextStepIsInSameGuidedTourScreen says.
            StartCoroutine(StartGuidedTourIfNeededAfterOneFrame());
        }
    }

    private IEnumerator StartGuidedTourIfNeededAfterOneFrame()
    {
        // Defers the restart to the end of the current frame, so the new step is hooked after the
        // click that triggered it has been handled.
        yield return new WaitForEndOfFrame();
        StartGuidedTourIfNeeded();
    }

    public void AddNextStepButton(UIButton nextStepButton, bool addNextStepActionAutomatically = true)
    {
        GuidedTour guidedTour = GuidedTourManager.Instance.CurrentGuidedTour;
        // The target is resolved again from the current step, and the button joins that target's
        // serialized NextStepButtons list.
        UpdateCurrentGuidedTourTarget(guidedTour);
        if (_currentGuidedTourTarget == null)
        {
            return;
        }

        GetNextStepButtons().Add(nextStepButton);
        if (addNextStepActionAutomatically)
        {
            RegisterGuidedTourButtonAction(guidedTour, nextStepButton);
        }
    }

    public void AddExitButton(UIButton button, bool addNextStepActionAutomatically = true)
    {
        GuidedTourExitButton exitButtonInfo = new GuidedTourExitButton(button);
        // Requires InitExitButtons to have run, or _currentExitButtons is null. With the flag
        // false, OriginalActions stays null and the button keeps its own actions.
        _currentExitButtons.Add(exitButtonInfo);

        if (addNextStepActionAutomatically)
        {
            SavePreviousActionsAndAddExitAction(exitButtonInfo);
        }
    }

    public void InitExitButtons()
    {
        _currentExitButtons = _currentGuidedTourTarget.ExitButtons;

        MenuHeaderHandler menuHeaderHandler = MenuHeaderHandler.Instance;
        _currentExitButtons.Add(new GuidedTourExitButton(menuHeaderHandler.CloseButton));

        // The info button is left out only for this one objective at step 2.
        if (_currentGuidedTourTarget.ObjectiveId != "tuto_3.0_followTheGuide4_researchDetail" ||
            _currentGuidedTourTarget.Step != 2)
        {
            _currentExitButtons.Add(new GuidedTourExitButton(menuHeaderHandler.InfoButton));
        }

        _currentExitButtons.Add(new GuidedTourExitButton(ResourcesUpdater.Instance.AMCoins.moreButton));
        _currentExitButtons.Add(new GuidedTourExitButton(ResourcesUpdater.Instance.Dollars.moreButton));
        _currentExitButtons.Add(new GuidedTourExitButton(ResourcesUpdater.Instance.TravelCards.moreButton));

        foreach (FooterButtonBehaviour footerButton in Footer.CurrentFooterButtons)
        {
            // Only footer buttons flagged as guided-tour exits are taken over.
            if (footerButton is FooterSimpleButton footerSimpleButton && footerSimpleButton.IsAGuidedTourExitButton)
            {
                _currentExitButtons.Add(new GuidedTourExitButton(footerSimpleButton.Button));
            }
        }

        foreach (GuidedTourExitButton exitButtonInfo in _currentExitButtons)
        {
            SavePreviousActionsAndAddExitAction(exitButtonInfo);
        }
    }

    private static void SavePreviousActionsAndAddExitAction(GuidedTourExitButton exitButtonInfo)
    {
        UIButton exitButton = exitButtonInfo.ExitButton;
        // The current delegates are copied before the clear, and the button is then left with the
        // confirmation as its only action.
        exitButtonInfo.OriginalActions = new List<EventDelegate>();

        foreach (EventDelegate eventDelegate in exitButton.onClick)
        {
            exitButtonInfo.OriginalActions.Add(eventDelegate);
        }

        exitButton.onClick.Clear();
        EventDelegate.Add(exitButton.onClick, GuidedTourManager.EndGuidedTourConfirmation);
    }

    public void UnregisterExitButtons()
    {
        foreach (GuidedTourExitButton exitButtonInfo in _currentExitButtons)
        {
            UIButton exitButton = exitButtonInfo.ExitButton;
            List<EventDelegate> originalActions = exitButtonInfo.OriginalActions;
            if (originalActions != null)
            {
                // Clearing before re-adding restores the saved delegates in their original order,
                // without the confirmation action.
                exitButton.onClick.Clear();
                SetBackOriginalActions(exitButton, originalActions);
            }
        }

        MenuHeaderHandler header = MenuHeaderHandler.Instance;
        // These removals drop the shared buttons added by InitExitButtons, so the target's list
        // keeps only its own entries. When Find returns null, Remove(null) finds no match and
        // changes nothing.
        _currentExitButtons.Remove(_currentExitButtons.Find(button => button.ExitButton == header.CloseButton));
        _currentExitButtons.Remove(_currentExitButtons.Find(button => button.ExitButton == header.InfoButton));
        _currentExitButtons.Remove(_currentExitButtons.Find(button => button.ExitButton == ResourcesUpdater.Instance.AMCoins.moreButton));
        _currentExitButtons.Remove(_currentExitButtons.Find(button => button.ExitButton == ResourcesUpdater.Instance.Dollars.moreButton));
        _currentExitButtons.Remove(_currentExitButtons.Find(button => button.ExitButton == ResourcesUpdater.Instance.TravelCards.moreButton));

        foreach (FooterButtonBehaviour footerButton in Footer.CurrentFooterButtons)
        {
            if (footerButton is FooterSimpleButton footerSimpleButton && footerSimpleButton.IsAGuidedTourExitButton)
            {
                GuidedTourExitButton exitButton =
                    _currentExitButtons.Find(button => button.ExitButton == footerSimpleButton.Button);
                _currentExitButtons.Remove(exitButton);
            }
        }
    }

    private static void SetBackOriginalActions(UIButton exitButton, List<EventDelegate> originalActions)
    {
        foreach (EventDelegate originalAction in originalActions)
        {
            exitButton.onClick.Add(originalAction);
        }
    }
}
