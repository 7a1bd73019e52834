/*
 * Writes one salary level into three labels. The first bonus entry, a worker count, fills the
 * employee line; every later entry adds a lettered bonus line, and a lone entry shows the no-bonus
 * text.
 */
using APIJSON.IATA;
using I2.Loc;
using UnityEngine;

public class StaffBonusSystemListElement : MonoBehaviour
{

    #region Inspector

    private const string ProvideTranslationKey =  "Popup/StaffSalaryBonus/Bonus/ProvideTitle";
    private const string BonusTranslationKey = "Popup/StaffSalaryBonus/Bonus/BonusDescription";
    private const string NoBonusTranslationKey = "Popup/StaffSalaryBonus/Bonus/NoBonus";
    
    [SerializeField] private UILabel _employeeLabel;
    [SerializeField] private UILabel _bonusLabel;
    [SerializeField] private UILabel _detailsLabel;

    #endregion

    #region Logic

    public void Init(string[] simplifiedBonus, string levelName)
    {
        // simplifiedBonus[0] must parse as a long. The level name is lowercased and followed by a
        // newline inside the translated title.
        _employeeLabel.text = LocalizationManager.GetTermTranslation(ProvideTranslationKey)
            .Replace("#NUMBER", AMTools.FormatNumberWithSeparator(long.Parse(simplifiedBonus[0])))
            .Replace("#LEVEL", levelName.ToLower()+System.Environment.NewLine);
        int simpBonusLength = simplifiedBonus.Length;
        if (simpBonusLength > 1)
        {
            _bonusLabel.text = "";
            int idx = 1; // Comme le premier index correspond au nombre de travailleurs sur le nveau, il ne faut pas l'inclure
            // Entry 1 gets letter A, entry 2 B and entry 3 C, through i - idx. For example,
            // {"1200", "5", "10"} gives two lines, bonus 5 with A and bonus 10 with B.
            for (int i = idx; i < simpBonusLength; i++)
            {
                _bonusLabel.text += LocalizationManager.GetTranslation(BonusTranslationKey).Replace("#BONUS", simplifiedBonus[i]).Replace("#LETTER",caracLetters[i-idx]);
                // The newline goes only between lines, so the label has no trailing empty line.
                if (i < simpBonusLength - 1)
                {
                    _bonusLabel.text += System.Environment.NewLine;
                }
            }
        }
        else
        {
            _bonusLabel.text = LocalizationManager.GetTermTranslation(NoBonusTranslationKey);
        }
    }
    private string[] caracLetters = { "A", "B", "C" };
    #endregion
}
