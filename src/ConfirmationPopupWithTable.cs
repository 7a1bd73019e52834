/*
 * Adds a localized warning line, an icon and a table layout to the confirmation popup; the table
 * is repositioned after each open and the warning is hidden again on close.
 */
using I2.Loc;
using UnityEngine;

public class ConfirmationPopupWithTable : ConfirmationPopup
{
    [SerializeField] private UILabel _text2Label;
    [SerializeField] private UISprite icon;
    [SerializeField] UITable table;

    public void UpdateWarningWithKey(string key)
    {
        // A null or empty key hides the label, but the translation lookup still runs.
        _text2Label.gameObject.SetActive(!string.IsNullOrEmpty(key));
        _text2Label.text = LocalizationManager.GetTermTranslation(key);
    }

    public void SetIcon(string spriteName)
    {
        icon.ApplySprite(spriteName);
    }
    
    public override void Open(string overrideTitleTranslationKey = "")
    {
        base.Open(overrideTitleTranslationKey);
        table.Reposition();
    }

    public override void Close()
    {
        base.Close();
        _text2Label.gameObject.SetActive(false);
    }
}
