/*
 * Lists a season's reward brackets. Open shows the page, starts a full-screen loader and requests
 * the first page of that season's ranking. The response handler unsubscribes itself, builds one
 * reward row per bracket whose first rank appears in the results, sorts the rows by bracket and
 * ends the loader.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class TycoonRewards : TycoonRankSubPage
{
    [SerializeField] private GameObject _rewardPrefab = null;
    [SerializeField] private Helper.TableWithScrollView _grid = null;

    private List<TycoonRankReward> _rankElements = new List<TycoonRankReward>();
    private int _season;
    RankPlateau[] ranks = RankPlateau.Ranks;
    public void Open(int season, APIJSON.RANKINGTYCOONSEASON.RankingResult result)
    {
        _season = season;
        Display();
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");

        // Removal later uses a new delegate for the same method on this object, which delegate
        // equality treats as the same handler.
        AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished += new API_AM_RANKINGTYCOONSEASON.OnRankingTycoonSeasonFinishedHandler(Ranking_OnRankingTycoonSeasonFinished);
        AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(1, _season);
    }

    public override void Hide()
    {
        base.Hide();
        // Unsubscribing on hide means a response arriving after the page closes builds no rows.
        AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished -= new API_AM_RANKINGTYCOONSEASON.OnRankingTycoonSeasonFinishedHandler(Ranking_OnRankingTycoonSeasonFinished);
    }

    private void Ranking_OnRankingTycoonSeasonFinished(APIJSON.RANKINGTYCOONSEASON.RankingResult result)
    {
        _grid.Clear();
        _rankElements = new List<TycoonRankReward>();
        // The handler is one-shot; each Open subscribes it again.
        AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished -= new API_AM_RANKINGTYCOONSEASON.OnRankingTycoonSeasonFinishedHandler(Ranking_OnRankingTycoonSeasonFinished);

        SetTitle(I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/Overlay/SidePanel/TycoonRanking/RewardsButton", true, 0, true, false, null, null).Replace("#SEASON", _season.ToString()));

        for (int i = 0; i < result.list.Length; i++)
        {
            for (int j = 0; j < ranks.Length; j++)
            {
                // A row is made only when an entry's rank equals a bracket's first rank, and that
                // entry's gains stand for the whole bracket: rank 4's gains represent ranks 4 to
                // 10.
                if (ranks[j].First == result.list[i].rank)
                {
                    var rewardPair = _grid.AddGameObject<TycoonRankReward>(_rewardPrefab);
                    var element = rewardPair.Key;
                    // The badge id is the bracket index plus one, so bracket 3 (ranks 4 to 10)
                    // uses badge 4.
                    element.Init(Array.Find(result.badges, x => x.id == j + 1), result.list[i].airline.gains, ranks[j].First, ranks[j].Last);

                    _rankElements.Add(element);
                    // Naming the row by its bracket index lets the custom sort order rows 0 to 4
                    // regardless of the order of the results.
                    rewardPair.Value.name = j.ToString();
                }
            }
        }

        _grid.SetSortingMode(UITable.Sorting.Custom);
        _grid.SetCustomSorting(RankedAirlinesGrid_OnCustomSort);
        _grid.Sort();
        _grid.ResetPosition();

        FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
    }
    private int RankedAirlinesGrid_OnCustomSort(Transform x, Transform y)
    {
        // Names are parsed as integers, so the ordering is numeric rather than textual.
        return int.Parse(x.name).CompareTo(int.Parse(y.name));
    }
}
