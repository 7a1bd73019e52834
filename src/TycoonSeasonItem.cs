/*
 * Fills one season card in the seasons list. Init always sets the season title, the ranking button
 * and the date range, then branches on rank. A participating airline gets its rank, structural
 * profit, value and rewards; otherwise the card shows the no-participation message with dashes.
 * Each branch shows one of the rewards and no-participation panels and hides the other.
 */
using System;
using System.Globalization;
using UnityEngine;

public class TycoonSeasonItem : MonoBehaviour
{
    [Header("Rank")]
    [SerializeField] private UILabel _seasonLabel = null;
    [SerializeField] private UILabel _rank = null;
    [SerializeField] private UILabel _sp = null;
    [SerializeField] private UILabel _value = null;
    [SerializeField] private UILabel _rankingButtonLabel = null;
    [SerializeField] private UIButton _goToRanking = null;

    [Header("NoParticipation")]
    [SerializeField] private GameObject _noParticipationParent = null;
    [SerializeField] private UILabel _noParticipationMessage = null;

    [Header("Rewards")]
    [SerializeField] private GameObject _rewardsParent = null;
    [SerializeField] private UILabel _tc = null;
    [SerializeField] private UILabel _amc = null;
    [SerializeField] private UILabel _dollars = null;

    [SerializeField] private UILabel _duration = null;
    private int _season;


    public void Init(APIJSON.AIRLINE.RankingsTycoon season, EventDelegate.Callback action)
    {
        InitSeason(season.season, action);
        InitDuration(season);

        if (ParticipatedInSeason(season.rank))
        {
            InitHeader(season);
            InitRewards(season.gains.rewards);
        }
        else
        {
            InitNoParticipation(season.message);
        }
    }

    private void InitDuration(APIJSON.AIRLINE.RankingsTycoon season)
    {
        // Dates use the short date pattern "d" of a culture built from the user's language
        // preference.
        CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference());
        _duration.text = I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/Overlay/SidePanel/TycoonRanking/Date", true, 0, true, false, null, null).Replace("#STARTDATE", season.startDate.GetDateTime().ToString("d", cultureInfo)).Replace("#ENDDATE", season.endDate.GetDateTime().ToString("d", cultureInfo));
    }

    private void InitSeason(int season, EventDelegate.Callback action)
    {
        _season = season;
        _seasonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/Overlay/SidePanel/TycoonRanking/Season", true, 0, true, false, null, null).Replace("#COUNT", AMTools.FormatNumberWithSeparator(season, false, false, false));
        _rankingButtonLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/Overlay/SidePanel/TycoonRanking/RankingButton", true, 0, true, false, null, null).Replace("#COUNT", AMTools.FormatNumberWithSeparator(season, false, false, false));
        // This adds rather than replaces, so calling Init twice on one item leaves both callbacks
        // on the button.
        _goToRanking.onClick.Add(new EventDelegate(action));
    }


    private void InitNoParticipation(string message)
    {
        _noParticipationParent.SetActive(true);
        _rewardsParent.SetActive(false);

        // The rank label is left as it is here; only profit and value show dashes.
        _sp.text = "-";
        _value.text = "-";

        _noParticipationMessage.text = message;
    }

    private bool ParticipatedInSeason(int rank)
    {
        // A rank of -1 marks no participation; 0 or above counts as a rank.
        return rank > -1;
    }

    private void InitRewards(APIJSON.AIRLINE.Rewards rewards)
    {
        // These panel toggles mirror InitNoParticipation, so a reused card shows only one panel.
        _noParticipationParent.SetActive(false);
        _rewardsParent.SetActive(true);
        _tc.text = AMTools.AddCurrencyAndFormat(rewards.TC, ":tc:", false);
        _amc.text = AMTools.AddCurrencyAndFormat(rewards.AmCoins, ":amc:", false);

        // Same priority as on the rewards page: dollars if positive, else AM+ days, else blank.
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

    private void InitHeader(APIJSON.AIRLINE.RankingsTycoon season)
    {
        _rank.text = AMTools.FormatNumberWithSeparator(season.rank, false);
        // Structural profit and valorization both carry the dollars icon.
        _sp.text = AMTools.AddCurrencyAndFormat(season.structuralprofit, ":dollars:", false);
        _value.text = AMTools.AddCurrencyAndFormat(season.valorization, ":dollars:", false);
    }
}
