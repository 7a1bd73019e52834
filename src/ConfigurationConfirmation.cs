/*
 * Confirmation popup that shows a warning with the empty percentage when a configuration is more
 * than 30% empty, and re-lays out its table after opening.
 */
using UnityEngine;

public class ConfigurationConfirmation : ConfirmationPopup
{
    [SerializeField]
    private UILabel _usageWarning;
    [SerializeField]
    private UITable _table;
    
    public void SetEmptiness(float emptyPercentage)
    {
        // Strictly above 30: a value of 30 hides the warning, while 30.5 shows it with "30.5"
        // replacing #PERCENT.
        if(emptyPercentage > 30)
        {
            _usageWarning.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAircraftPurchaseConfiguration/WarningNotFull").Replace("#PERCENT", emptyPercentage.ToString());
            _usageWarning.gameObject.SetActive(true);
        }
        else
        { 
            _usageWarning.gameObject.SetActive(false);
        }
    }

    public override void Open(string overrideTitleTranslationKey = "")
    {
        base.Open(overrideTitleTranslationKey);
        // Repositioned after the base open, so the layout reflects the warning's current
        // visibility.
        _table.Reposition();
    }
}
