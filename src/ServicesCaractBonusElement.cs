using UnityEngine;

/// <summary>
/// Represents a carac element in the caract bonus list on the top of the screen
/// </summary>
public class ServicesCaractBonusElement : MonoBehaviour
{
    #region Unity inspector fields

    [SerializeField] private UISprite _icon = null;

    [SerializeField] private UILabel _nameLabel = null;

    [SerializeField] private UILabel _valueLabel = null;

    #endregion

    #region Public methods


    public void Init(string caractTag, string nameTxt, double value)
    {
        // Apply icon
        if (_icon != null)
            _icon.spriteName = ServicesConstants.Caract.GetPictoFromCaract(caractTag);
        // Apply value on labels
        _valueLabel.text = (value > 0 ? "+" : "") + value;
        // Apply name
        _nameLabel.text = nameTxt;
        // Apply colors
        ServicesPopup.ApplyColorOnCaractValueLabel(_valueLabel, value, caractTag);
    }

    #endregion
}
