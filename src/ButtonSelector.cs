/*
 * Toggles a button between a normal and a selected look by swapping the UIButton's normal sprite
 * name and the style set through a UISpriteStyleApplier. Both components must be on the same
 * GameObject.
 */
using UnityEngine;

public class ButtonSelector : MonoBehaviour
{
    [SerializeField] private UISpriteStyleData _normalStyle;
    [SerializeField] private UISpriteStyleData _selectedStyle;

    [SerializeField] private string NormalButtonState = "Common_Button_Normal";
    [SerializeField] private string SelectedButtonState = "Common_Button_Pressed";

    public UIButton Button { get; private set; }

    private UISpriteStyleApplier _styleApplier;

    private bool _isSelected;

    public bool IsSelected => _isSelected;

    private void Awake()
    {
        Button = GetComponent<UIButton>();
        _styleApplier = GetComponent<UISpriteStyleApplier>();
        // The initial state is selected only if the applier's current style is the selected one.
        _isSelected = _styleApplier.GetStyle() == _selectedStyle;
    }

    public void ChangeButtonState(bool isSelected)
    {
        _isSelected = isSelected;
        Button.normalSprite = isSelected ? SelectedButtonState : NormalButtonState;
        _styleApplier.SetStyle(isSelected ? _selectedStyle : _normalStyle);
    }

    public void Toggle()
    {
        ChangeButtonState(!_isSelected);
    }
}
