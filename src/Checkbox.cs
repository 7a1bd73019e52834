using UnityEngine;

/// <summary>
/// Un UIButton sous la forme d'une checkbox. Possède un état Enable qui est vrai si la checkbox est cochée
/// </summary>
public class Checkbox : MonoBehaviour
{
    [SerializeField] private UIButton _toggleButton;
    [SerializeField] private GameObject _toggleSprite;

    public bool Enable { protected get; set; }

    protected virtual void Start()
    {
        EventDelegate.Add(_toggleButton.onClick, Toggle);
    }

    private void Toggle()
    {
        EnableOrDisable(!Enable);
    }

    public void EnableOrDisable(bool enable)
    {
        Enable = enable;
        _toggleSprite.SetActive(Enable);
    }

    public void AddAction(EventDelegate.Callback action)
    {
        EventDelegate.Add(_toggleButton.onClick, action);
    }
}
