/*
 * A two-choice micro popup whose title, content and two button labels can be set from raw text or
 * from localization terms. Terms are resolved through LocalizationManager at the moment of the
 * call.
 */
using UnityEngine;
using I2.Loc;

public class ConfirmationPopup : TwoChoicesMicroPopup
{
    [UnityEngine.Header("Confirmation Popup")]
    [UnityEngine.SerializeField]
    protected UILabel TitleLabel;
    [UnityEngine.SerializeField]
    protected UILabel ContentLabel;
    [UnityEngine.SerializeField]
    protected UILabel Button1Label;
    [UnityEngine.SerializeField]
    protected UILabel Button2Label;

    public void UpdatePopupLabelsWithKeys(string titleKey, string contentKey)
    {
        // Each key is translated on its own, and each label's text is fully replaced.
        TitleLabel.text = LocalizationManager.GetTermTranslation(titleKey);
        ContentLabel.text = LocalizationManager.GetTermTranslation(contentKey);
    }

    public override void UpdatePopupContentLabel(string content)
    {
        // Sets the text exactly as given, without translation, unlike the key-based override
        // below.
        ContentLabel.text = content;
    }

    public override void UpdatePopupContentLabelWithKey(string contentKey)
    {
        ContentLabel.text = LocalizationManager.GetTermTranslation(contentKey);
    }

    public void UpdatePopupButtonLabelsWithKeys(string button1Key, string button2Key)
    {
        // Both button texts are replaced together, so both keys must be supplied even when only
        // one label changes.
        Button1Label.text = LocalizationManager.GetTermTranslation(button1Key);
        Button2Label.text = LocalizationManager.GetTermTranslation(button2Key);
    }
}
