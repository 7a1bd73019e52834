/*
 * Fills and shows the confirmation panel for training workers from one level to the next:
 * description, count, cost, an optional manager warning and a more-info link.
 */
using APIJSON.IATA;
using I2.Loc;
using UnityEngine;

public class IATAConfirmTrain : IATAConfirmPopup
{
    [SerializeField] public UILabel countLabel;
    [SerializeField] public UILabel costsLabel;
    [SerializeField] public GameObject warningManager;
    [SerializeField] public UIEventTrigger moreInfoButtonTrigger;

    public void Open(IATALevel previousLevel, IATALevel currentLevel, IATACourses currentCourse, IATACourses courseToTrain, long totalWorkerSelected, long trainPrice, bool tooManyManagers = false, string message = "" )
    {
        this.confirmButtonTrigger.gameObject.SetActive(true);

        errorLabel.text = "";

        this.tween.gameObject.SetActive(true);
        // Replaces #L1 with currentLevel and #L2 with previousLevel, both upper-cased, and #COURSE
        // with the course label.
        desc.text = (LocalizationManager.GetTermTranslation("Popup/PopupIATA/Training/Confirm/Train/Desc").Replace("#L1", currentLevel.label.ToUpper()).Replace("#L2", previousLevel.label.ToUpper()).Replace("#COURSE", courseToTrain.label.ToUpper()));
        countLabel.text = AMTools.FormatNumberWithSeparator(totalWorkerSelected, false, false) + " " + previousLevel.label;

        // In English the currency token comes before the cost; in other languages it comes after.
        if (LocalizationManager.CurrentLanguage == "English")
        {
            costsLabel.text = ":dollar:" + AMTools.FormatNumberWithSeparator(trainPrice, false, false);
        }
        else
        {
            costsLabel.text = AMTools.FormatNumberWithSeparator(trainPrice, false, false) + ":dollar:";
        }

        // The warning text is set even when the warning is hidden.
        this.warningManager.SetActive(tooManyManagers);
        this.warningManager.GetComponent<UILabel>().text = message;

        // The click list is cleared before rebinding, so the link matches the course passed to
        // this call.
        moreInfoButtonTrigger.onClick.Clear();
        EventDelegate.Add(moreInfoButtonTrigger.onClick, delegate { OpenURL( courseToTrain.linkToIata ); });

        this.tween.PlayForward();
    }

    private void OpenURL( string url )
    {
        Application.OpenURL( url );
    }
}
