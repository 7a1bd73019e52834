/*
 * Panel shown when the aircraft list is empty. SetValues points its single button at either the
 * purchase or the rental flow and sets the matching texts.
 */
using System.Collections;
using UnityEngine;

public class NoPlanePopup : MonoBehaviour
{
    public UILabel desc;
    public UIButton button;
    public UILabel buttonLabel;

    public void OpenAircraftPurchasePopup()
    {
        // Both open methods call the same transition popup and differ only in the "type" entry.
        Hashtable hash = new Hashtable();
        hash.Add("type", "buy");
        PopupOpener.HashOpenAircraftPurchaseTransitionPopup(hash);
    }

    public void OpenAircraftRentalPopup()
    {
        Hashtable hash = new Hashtable();
        hash.Add("type", "rental");
        PopupOpener.HashOpenAircraftPurchaseTransitionPopup(hash);
    }

    public void SetValues(bool isBought)
    {
        // Clearing first keeps repeated calls from stacking both handlers on the button.
        button.onClick.Clear();
        if (isBought)
        {
            button.onClick.Add(new EventDelegate(OpenAircraftPurchasePopup));
            buttonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupListeAvions/NoPlanes/Button");
            desc.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupListeAvions/NoPlanes/Desc");
        }
        else
        {
            button.onClick.Add(new EventDelegate(OpenAircraftRentalPopup));
            buttonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupListeAvions/NoPlanesRental/Button");
            desc.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupListeAvions/NoPlanesRental/Desc");
        }
        gameObject.SetActive(true);
    }
}
