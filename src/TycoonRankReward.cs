/*
 * Shows one reward bracket: a badge icon loaded from its picture, the badge title, the AM coin and
 * TC rewards, a dollars-or-AM+ reward, and, for brackets spanning several ranks, a localized ranks
 * label. FirstID and LastID keep the bracket's range for callers.
 */
using UnityEngine;

public class TycoonRankReward : MonoBehaviour
{
    [SerializeField] private UITexture _icon = null;
    [SerializeField] private UILabel _badgeName = null;
    [SerializeField] private UILabel _amc = null;
    [SerializeField] private UILabel _tc = null;
    [SerializeField] private UILabel _dollars = null;
    [SerializeField] private UILabel _companies = null;

    public int FirstID { get; private set; }
    public int LastID { get; private set; }

    public void Init(APIJSON.RANKINGTYCOONSEASON.Badge badge, APIJSON.RANKINGTYCOONSEASON.Gains gains, int firstID, int lastID)
    {
        // A badgeId of -1 or no matching badge hides the icon instead of loading a picture.
        if (gains.badgeId == -1 || badge == null)
            _icon.gameObject.SetActive(false);
        else
        {
            _icon.gameObject.SetActive(true);
            Helper.WebTextureHelper.Instantiate(badge.picture, _icon, null).Load(1f, true);
        }

        FirstID = firstID;
        LastID = lastID;

        SetRewards(gains.rewards);
        // A single-rank bracket such as 2 to 2 leaves the companies label untouched; a range such
        // as 4 to 10 fills #START and #END with each bound followed by the localized rank suffix.
        if (firstID != lastID)
        {
            string companies = I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/Overlay/SidePanel/TycoonRanking/Airlines", true, 0, true, false, null, null);
            companies = companies.Replace("#START", firstID + I2.Loc.LocalizationManager.GetTermTranslation("Number/ValueGlobalRank", true, 0, true, false, null, null));
            companies = companies.Replace("#END", lastID + I2.Loc.LocalizationManager.GetTermTranslation("Number/ValueGlobalRank", true, 0, true, false, null, null));
            _companies.text = companies;
        }
        // The badge name label is optional on the prefab, hence the null check.
        if (_badgeName != null)
            _badgeName.text = badge != null ? badge.title : string.Empty;
    }

    private void SetRewards(APIJSON.RANKINGTYCOONSEASON.Rewards rewards)
    {
        _amc.text = AMTools.AddCurrencyAndFormat(rewards.AmCoins, ":amc:", false);
        _tc.text = AMTools.AddCurrencyAndFormat(rewards.TC, ":tc:", false);
        // The third slot shows dollars when positive, otherwise AM+ days when positive, otherwise
        // nothing; dollars win when both are set.
        if (rewards.dollars > 0)
        {
            _dollars.text = AMTools.AddCurrencyAndFormat(rewards.dollars, ":dollars:", false);
        }
        else if (rewards.amplusDays > 0)
        {
            _dollars.text = AMTools.AddCurrencyAndFormat(rewards.amplusDays, ":amplus:", false);
        }
        else
        {
            _dollars.text = "";
        }
    }
}
