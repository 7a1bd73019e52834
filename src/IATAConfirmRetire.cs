/*
 * Fills and shows the confirmation panel for retiring workers from a training level. It sets the
 * count and saving labels, computes the change in each characteristic's whole points, and picks
 * which of three notices to display.
 */
using I2.Loc;
using UnityEngine;
using APIJSON.IATA;

public class IATAConfirmRetire : IATAConfirmPopup
{
    [SerializeField] public GameObject bonusRoot;
    [SerializeField] public GameObject noBonusesLostLabel;
    [SerializeField] public UILabel retireCountLabel;
    [SerializeField] public UILabel retireSavedLabel;
    [SerializeField] public GameObject salaryIncreaseParent;
    [SerializeField] public UILabel salaryIncreaseLabel;

    /// <summary>
    /// bonusesData, totalImpact and characsImpact must be at least as long as
    /// totalCaracArrayForThisDomain, since all of them are indexed by the same i.
    /// </summary>
    public void Open(IATALevel currentLevel, long workerSelectedCount, long price, IATAFinalCourseUpdater.BonusesData[] bonusesData, IATACarac[] totalCaracArrayForThisDomain, float[] totalImpact, long idleWorkers)
    {
        this.confirmButtonTrigger.gameObject.SetActive(true);
        this.backButtonTrigger.gameObject.SetActive(true);

        errorLabel.text = "";

        this.tween.gameObject.SetActive(true);
        retireCountLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupIATA/Training/Confirm/Retire/Infos/Value").Replace("#VALUE", AMTools.FormatNumberWithSeparator(workerSelectedCount, false, false)).Replace("#LEVEL", currentLevel.label.ToLower());
        retireSavedLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupIATA/Training/Confirm/Retire/Saved/Value").Replace("#VALUE", AMTools.FormatNumberWithSeparator(price, false, false));

        int bonusesCount = 0;

        if ( totalCaracArrayForThisDomain != null )
        {
            for ( int i = 0; i < totalCaracArrayForThisDomain.Length; i++ )
            {
                // The change is the difference of whole parts after applying the impact, so
                // fractions only count when they cross an integer: 3.6 with impact -1.2 gives 2 -
                // 3 = -1.
                int value = 0;

                // For the characteristic named "frais" the impact is subtracted instead: 3.6 with
                // impact -1.2 gives 4 - 3 = +1.
                if ( totalCaracArrayForThisDomain[ i ].name != "frais" )
                {
                    value = (int)( totalCaracArrayForThisDomain[ i ].value + totalImpact[ i ] ) - (int)totalCaracArrayForThisDomain[ i ].value;
                }
                else
                {
                    value = (int)( totalCaracArrayForThisDomain[ i ].value - totalImpact[ i ] ) - (int)totalCaracArrayForThisDomain[ i ].value;
                }

                // Summing magnitudes counts gains and losses alike; a zero total means no whole
                // point changes.
                bonusesCount += Mathf.Abs(value);

                characsImpact[ i ].characName.text = totalCaracArrayForThisDomain[ i ].label;
                characsImpact[ i ].characValue.text = ( value >= 0 ? "+" : "" ) + value.ToString();
                // Each row takes its color from the matching final value label in bonusesData.
                characsImpact[ i ].characValue.color = bonusesData[ i ].finalValue.color;
            }
        }

        // A negative price hides the bonus list and shows the salary warning with the idle worker
        // count; otherwise the bonus list shows only when some whole point changes.
        if ( price < 0 )
        {
            bonusRoot.SetActive(false);
            noBonusesLostLabel.SetActive(false);

            salaryIncreaseParent.SetActive(true);
            salaryIncreaseLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupIATA/Training/Confirm/Retire/WarningMoneySaved").Replace("#VALUE", AMTools.FormatNumberWithSeparator(idleWorkers, false, false));
        }
        else if ( bonusesCount == 0 )
        {
            bonusRoot.SetActive(false);
            noBonusesLostLabel.SetActive(true);

            salaryIncreaseParent.SetActive(false);
        }
        else
        {
            bonusRoot.SetActive(true);
            noBonusesLostLabel.SetActive(false);

            salaryIncreaseParent.SetActive(false);
        }

        this.tween.PlayForward();
    }
}
