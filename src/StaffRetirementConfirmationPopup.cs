/*
 * Fills a retirement confirmation popup with the number of workers retired, their level name and
 * icon, the daily saving and one row per characteristic change. Row i pairs caracs[i] with
 * deltaBonus[i] and _caracList[i]. A change is colored positive when its sign matches the
 * characteristic's bonus multiplier, negative when it does not, and neutral at zero.
 */
using System.Collections.Generic;
using APIJSON.IATA;
using I2.Loc;
using UnityEngine;

public class StaffRetirementConfirmationPopup : ConfirmationPopup
{
    #region Inspector

    private const string CostPerDayTranslationKey = "BaseTranslation/CostPerDay";
    private const string SavingTranslationKey = "Popup/RetirementConfirmationPopup/Saving";

    [Header("Left Content")]
    
    [SerializeField] private UILabel _retireNumberLabel;
    [SerializeField] private UILabel _retireLevelLabel;
    [SerializeField] private UISprite _levelSprite;

    [Header("Stats")]
    
    [SerializeField] private List<CaracInfo> _caracList;

    [Header("Bottom")]
    
    [SerializeField] private UILabel _savingLabel;

    [System.Serializable]
    private class CaracInfo
    {
        public UILabel NameLabel;
        public UILabel ValueLabel;
    }
    #endregion

    #region Logic

    public void Init(long workerSelected, int level, long saving, APIJSON.IATA.IATACarac[] caracs, int[] deltaBonus)
    {
        _retireNumberLabel.text = AMTools.FormatNumberWithSeparator(workerSelected);
        _retireLevelLabel.text = LocalizationManager.GetTermTranslation(IATAConstants.GetEmployeeLevelTranslationKey(level));
        _levelSprite.spriteName = IATAConstants.PictoLevel.GetPicto(level);
        
        // The translations nest: the formatted saving fills the cost-per-day template, and that
        // whole text fills #VALUE in the saving sentence.
        _savingLabel.text = LocalizationManager.GetTermTranslation(SavingTranslationKey)
            .Replace("#VALUE", LocalizationManager.GetTermTranslation(CostPerDayTranslationKey).Replace("#VALUE", AMTools.FormatNumberWithSeparator(saving)));

        UpdateStatsInfo(caracs, deltaBonus);
    }

    void UpdateStatsInfo(IATACarac[] caracs, int[] deltaBonus)
    {
        // The loop follows caracs, so deltaBonus and _caracList each need at least caracs.Length
        // entries.
        for (int i = 0; i < caracs.Length; i++)
        {
            _caracList[i].NameLabel.text = caracs[i].label;
            int deltaValue = deltaBonus[i];
            // A positive delta gets a "+", while zero and negative deltas print as they are.
            _caracList[i].ValueLabel.text = (deltaValue > 0 ? "+" : "") + deltaValue;
            
            float multiplicator = IATAConstants.GetCaracBonusMultiplicator(caracs[i]);
            Color color;
            if (deltaValue == 0)
            {
                color = AMColors.BaseColor;
            }
            else if (System.Math.Sign(deltaValue) ==  System.Math.Sign(multiplicator))
            {
                color = AMColors.PositiveNumberColor;
            }
            else
            {
                color = AMColors.NegativeNumberColor;
            }
            _caracList[i].ValueLabel.color = color;
        }
    }

    #endregion
}
