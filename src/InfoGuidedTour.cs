/*
 * Guided-tour step that highlights the header's info button and moves on when that same button is
 * pressed.
 */
using System.Collections.Generic;
using DG.Tweening;
using Header;
using UnityEngine;

public class InfoGuidedTour : GuidedTourScreen
{
    private UIButton _nextButton;
    private List<UIButton> _listButton;

    protected override void Start()
    {
        _nextButton = MenuHeaderHandler.Instance.InfoButton;
        _listButton = new List<UIButton>() { _nextButton };
        // Both fields are set before base.Start runs, so they are already filled when the base
        // class starts.
        base.Start();
    }

    protected override GameObject GetHighLightedObject()
    {
        return _nextButton.gameObject;
    }

    protected override List<UIButton> GetNextStepButtons()
    {
        return _listButton;
    }
}
