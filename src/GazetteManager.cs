/*
 * Controls a gazette side overlay with three category buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class GazetteManager : SideOverlayWithCat
{
    [Header("Bottom Actions")] 
    [SerializeField] private ButtonSelector _newSelector;
    [SerializeField] private ButtonSelector _currentSelector;
    [SerializeField] private ButtonSelector _archiveSelector;
    
    private List<ButtonSelector> _buttonSelectors;
    private static GazetteManager _instance;

    private void Awake()
    {
        // A later instance does not replace the first one registered.
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void Start()
    {
        RegisterButtonsActions();
    }

    public static void OpenGazette()
    {
        // The call reaches the field set in Awake, so it needs an instance to exist. Index 1 is
        // the current category.
        _instance.SelectAndDisplayCat(_instance._currentSelector, 1);
        
        _instance.overlayPanel.Open(true);
    }

    private void RegisterButtonsActions()
    {
        _buttonSelectors = new List<ButtonSelector> {_newSelector, _currentSelector, _archiveSelector};
        for (int i = 0; i < _buttonSelectors.Count; i++)
        {
            ButtonSelector buttonSelector = _buttonSelectors[i];
            // A copy of the index is made per iteration so each lambda keeps its own value: 0, 1
            // or 2.
            int index = i;
            // Clearing the handlers first keeps a repeated registration from adding a second
            // handler.
            buttonSelector.Button.onClick.Clear();
            EventDelegate.Add(buttonSelector.Button.onClick, () => { SelectAndDisplayCat(buttonSelector, index); });
        }
    }

    private void SelectAndDisplayCat(ButtonSelector button, int index)
    {
        foreach (ButtonSelector buttonSelector in _buttonSelectors)
        {
            // The buttons are matched by name, so every button that shares the clicked button's
            // name is shown as selected.
            buttonSelector.ChangeButtonState(buttonSelector.name.Equals(button.name));
        }

        DisplayCat(index);
    }
}
