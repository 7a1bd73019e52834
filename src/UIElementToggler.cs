using UnityEngine;

/// <summary>
/// Allow to enable an element (on click for example), modifying the sprite style of the object and activating/desactivating colliders
/// </summary>
public class UIElementToggler : MonoBehaviour
{
    [SerializeField] private UISpriteStyleData _inactiveStyle;
    [Tooltip("Default active style is the style of the styleApplier")]
    [SerializeField] private UISpriteStyleData _activeStyle;
    [SerializeField] private UISpriteStyleApplier _styleApplier;
    [SerializeField] private Collider _collider;

    private void Awake()
    {
        if (_activeStyle == null) _activeStyle = _styleApplier.GetStyle();
    }

    /// <summary>
    /// Change the state of the element on/off, changing the style applier and the enabled value of the collider
    /// </summary>
    /// <param name="enabled"></param>
    public void Enable(bool enabled = true)
    {
        _collider.enabled = enabled;
        _styleApplier.SetStyle(enabled ? _activeStyle : _inactiveStyle);
    }

    public bool IsEnabled => _collider.enabled && _styleApplier.GetStyle() == _activeStyle;
}
