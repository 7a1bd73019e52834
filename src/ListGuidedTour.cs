/*
 * Guided-tour step that highlights the footer display-switch control's icon and moves on when that
 * control's button is pressed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ListGuidedTour : GuidedTourScreen
{
    private FooterSwitchDisplayButton _nextButton;
    private List<UIButton> _listButton;

    protected override void Start()
    {
        // FindObjectOfType returns one active instance from the scene, or null if there is none.
        _nextButton = FindObjectOfType<FooterSwitchDisplayButton>();
        _listButton = new List<UIButton>() { _nextButton.Button };
        base.Start();
    }

    protected override GameObject GetHighLightedObject()
    {
        // Only the icon is highlighted, while the click comes from the component's Button.
        return _nextButton.Icon.gameObject;
    }

    protected override List<UIButton> GetNextStepButtons()
    {
        return _listButton;
    }
}
