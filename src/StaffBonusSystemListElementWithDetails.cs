using APIJSON.IATA;
using I2.Loc;
using UnityEngine;

// The managers' row of the salary bonus grid: the level's bonuses, plus how many workers a manager manages and the salary saved.
public class StaffBonusSystemListElementWithDetails : StaffBonusSystemListElement
{
    private const string ManagerDetailsTranslationKey = "Popup/StaffSalaryBonus/Bonus/ManagerDetails";

    [SerializeField] private UILabel _managerDetailsLabel;

    public void Init(string[] simplifiedBonus, string levelName, IATAConfig iataConfig)
    {
        Init(simplifiedBonus, levelName);
        _managerDetailsLabel.text = LocalizationManager.GetTermTranslation(ManagerDetailsTranslationKey)
            .Replace("#VALUE", AMTools.FormatNumberWithSeparator(iataConfig.oneManagerManage))
            .Replace("#PERCENT", Mathf.RoundToInt(iataConfig.managerReduceSalary * 100f) + "%");
    }
}
