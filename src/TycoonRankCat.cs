/*
 * Switches a side-overlay category between three tycoon ranking pages: the seasons list, one
 * season's ranking, and one season's rewards. Each Open method shows one page and hides the other
 * two. RankPlateau supplies the rank brackets that the rewards page groups by. Pages call back
 * into UpdateTitle to set the shared header.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fixed rank brackets, inclusive at both ends: ranks 1, 2 and 3 each on their own, then 4 to 10
/// and 11 to 500.
/// </summary>
public struct RankPlateau
{
    public int First { get; private set; }
    public int Last { get; private set; }

    private RankPlateau(int first, int last)
    {
        First = first;
        Last = last;
    }

    public static readonly RankPlateau[] Ranks =
    {
        new RankPlateau(1, 1),
        new RankPlateau(2, 2),
        new RankPlateau(3, 3),
        new RankPlateau(4, 10),
        new RankPlateau(11, 500)
    };
}

public class TycoonRankCat : SideOverlayCat
{
    [SerializeField] private RankingTycoon _rankingPage = null;
    [SerializeField] private TycoonRewards _rewardsPage = null;
    [SerializeField] private TycoonSeasonsList _seasonsListPage = null;

    public override void Toggle(bool isActive)
    {
        // Activating always starts from the seasons list; deactivating hides all three pages
        // before the base toggle runs.
        if (isActive)
            OpenSeasonsList();
        else
        {
            _rankingPage.Hide();
            _rewardsPage.Hide();
            _seasonsListPage.Hide();
        }
        base.Toggle(isActive);
    }

    public void UpdateTitle(string title, List<string> helpKeys)
    {
        // Sets the header key and help keys before UpdateHeader so the refreshed header uses both.
        SimpleHeaderInfo.HeaderTitleTranslationKey = title;
        SimpleHeaderInfo.SetHelpTranslationKeys(helpKeys);
        UpdateHeader();
    }

    public void OpenRanking(int season)
    {
        _rankingPage.Open(season);
        _rewardsPage.Hide();
        _seasonsListPage.Hide();
    }

    public void OpenRewards(int season, APIJSON.RANKINGTYCOONSEASON.RankingResult result)
    {
        _rankingPage.Hide();
        _seasonsListPage.Hide();
        _rewardsPage.Open(season, result);
    }

    public void OpenSeasonsList()
    {
        _rankingPage.Hide();
        _seasonsListPage.Display();
        _rewardsPage.Hide();
    }

    public void OpenMyProfile()
    {
        ((Profile)Parent).OpenMyProfile();
    }
}
