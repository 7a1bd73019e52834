/*
 * Registers this element's next-step and exit buttons with the guided tour screen on Start, only
 * while a tour is in progress whose objective id is not ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuidedTourListElement : MonoBehaviour
{
    [SerializeField] private GuidedTourScreen _guidedTourScreen;
    [SerializeField] private UIButton _nextStepButton;
    [SerializeField] private bool _addNextStepActionAutomatically = true;
    [SerializeField] private List<UIButton> _exitButtons;
    [SerializeField] private List<string> _guidedToursToIgnore;

    private void Start()
    {
        // Checked once in Start, so a tour begun after this object starts registers nothing here.
        if (!GuidedTourManager.Instance.InProgress || _guidedToursToIgnore.Contains(GuidedTourManager.Instance.CurrentGuidedTour.ObjectiveId)) return;

        if (_nextStepButton)
        {
            _guidedTourScreen.AddNextStepButton(_nextStepButton, _addNextStepActionAutomatically);
        }

        foreach (UIButton button in _exitButtons)
        {
            _guidedTourScreen.AddExitButton(button, true);
        }
    }
}
