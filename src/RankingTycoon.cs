/*
 * Shows one season's tycoon ranking as a paged, scrollable list of airline rows, with a reward
 * header inserted where each rank plateau begins. Each request to the ranking API is preceded by
 * subscribing the result handler, and the handler unsubscribes itself when the response arrives,
 * so each response rebuilds the grid once. Hide also unsubscribes. Ending a drag past the list
 * asks for the neighbouring page, while the my-rank and top-rank buttons ask for page -1 or page
 * 1. After each rebuild the rows are custom-sorted and the view scrolls to the player's own
 * airline.
 */
using System.Collections.Generic;
using UnityEngine;
using Helper;
using APIJSON.RANKINGTYCOONSEASON;
using System;

public class RankingTycoon : TycoonRankSubPage {
    [SerializeField]
    private GameObject _companyPrefab;
    [SerializeField]
    private GameObject _rewardPrefab;
    [SerializeField]
    private MyProfile _profile;
    [SerializeField]
    private OtherProfile _otherProfile;
    [SerializeField]
    private TableWithScrollView _grid;
    [SerializeField]
    private SpringPanel _springPanel;
    [SerializeField]
    private GameObject _noElements;
    [SerializeField]
    private UILabel _seasonRewardsButtonLabel;

    private List<RankingTycoonElement> _elements = new List<RankingTycoonElement>();
    private List<TycoonRankReward> _rankElements = new List<TycoonRankReward>();

    /// <summary>
    /// Holds the rank plateaus. The plateau at index j pairs with the reward badge whose id is j +
    /// 1.
    /// </summary>
    private RankPlateau[] ranks = RankPlateau.Ranks;

    private int _season;
    private APIJSON.RANKINGTYCOONSEASON.RankingResult _result;

    private bool _scrolling = false;

    private int _currentPage; // Page number currently displayed
    private int _pageCount; // total number of pages

    internal void Open(int season) {
        _season = season;
        Display();
    }

    /// <summary>
    /// Drag-end is hooked to paging, and table repositioning is hooked to ending each row's loading
    /// state. These are wired once here, while the API listener is added per request.
    /// </summary>
    private void Awake() {
        _grid.G_ScrollView.onDragFinished = OnDragFinished;
        _grid.G_Table.onReposition = ShowItemsAfterLoading;
    }

    public override void Display() {
        base.Display();

        // Clears the old rows first because the empty-result branch of the handler does not clear,
        // so no stale entries remain.
        Clear();
        AddListeners();

        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        // Page -1 is the same argument that GoToMyRank sends.
        AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(-1, _season);

        _scrolling = false;
        _profile.DisplayProfilePicture();
    }

    public override void Hide() {
        Clear();
        RemoveListeners();
        base.Hide();
    }

    #region listing

    private void ShowItemsAfterLoading() {
        foreach (RankingTycoonElement re in _elements) {
            re.EndLoading();
        }
    }

    private void Clear() {
        _elements = new List<RankingTycoonElement>();
        _rankElements = new List<TycoonRankReward>();
        _grid.Clear();

    }

    private void OnDragFinished() {
        // Acts only while the spring panel is enabled, and disables it while the requested page
        // loads.
        if (!_springPanel.enabled)
            return;

        // A spring target below the table's y requests the previous page, and a target above it
        // requests the next page. The checks against 1 and _pageCount keep requests within range:
        // on page 3 of 3, only the first branch can fire.
        if (_springPanel.target.y < _grid.G_Table.transform.localPosition.y && _currentPage > 1) {
            _currentPage--;
            _scrolling = true;
            _springPanel.enabled = false;
            AddListeners();
            FullScreenLoader.InfiniteLoader.StaticBeginLoading();
            AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(_currentPage, _season);
        } else if (_springPanel.target.y > _grid.G_Table.transform.localPosition.y && _currentPage < _pageCount) {
            _currentPage++;
            _scrolling = true;
            _springPanel.enabled = false;
            AddListeners();
            FullScreenLoader.InfiniteLoader.StaticBeginLoading();
            AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(_currentPage, _season);
        }
    }

    // update the overlay when opened
    private void Ranking_OnRankingTycoonSeasonFinished(RankingResult rankingResult) {
        // Ends the loading and unsubscribes first, so a failed response also releases the loader
        // and no further responses are handled until the next request subscribes.
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        RemoveListeners();

        // Status 0 counts as failure: the profile overlay opens and the server error is shown, and
        // the current rows are left as they were.
        if (rankingResult.status == 0) {
            PopupOpener.OpenOverlayProfile();
            ErrorPopup.DisplayErrorFromServer(rankingResult);
            return;
        } else {
            _result = rankingResult;

            // The localized title has its #SEASON token replaced by the season number, so season 3
            // puts 3 in its place.
            SetTitle(I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/Overlay/SidePanel/TycoonRanking/SeasonResults").Replace("#SEASON", _season.ToString()));
            _seasonRewardsButtonLabel.text = GetSeasonRewardButtonText(_season);

            // Only an empty list with at most one page counts as no results. An empty page inside
            // a longer paging still takes the rebuild branch.
            if (rankingResult.list.Length == 0 && rankingResult.paging.pageCount <= 1) {
                _noElements.SetActive(true);
            } else {
                _noElements.SetActive(false);
                // Takes the paging state from the response, and OnDragFinished later checks
                // against these bounds.
                _currentPage = rankingResult.paging.current;
                Clear();
                _pageCount = rankingResult.paging.pageCount;
                for (int i = 0; i < rankingResult.list.Length; i++) {
                    //Add rank prizes first
                    for (int j = 0; j < ranks.Length; j++) {
                        // Adds a reward header just before the row whose rank equals a plateau's
                        // first rank. Array.Find yields null when no badge has id j + 1, and the
                        // gains come from that row's airline.
                        if (ranks[j].First == rankingResult.list[i].rank) {
                            KeyValuePair<TycoonRankReward, GameObject> reward = _grid.AddGameObject<TycoonRankReward>(_rewardPrefab);
                            TycoonRankReward rankReward = reward.Key;
                            rankReward.Init(Array.Find(rankingResult.badges, x => x.id == j + 1), rankingResult.list[i].airline.gains, ranks[j].First, ranks[j].Last);
                            _rankElements.Add(rankReward); 
                        }
                    }

                    APIJSON.RANKINGTYCOONSEASON.RankedPlayer ra = rankingResult.list[i];
                    // Copied into a local so that each row's click callback opens its own
                    // airline's profile.
                    int id = ra.airline.id;
                    KeyValuePair<RankingTycoonElement, GameObject> airline = _grid.AddGameObject<RankingTycoonElement>(_companyPrefab);
                    airline.Value.name = ra.rank.ToString();
                    airline.Key.Init(ra, () => OpenProfile(id));
                    _elements.Add(airline.Key);
                }
            }

            // The custom sort places each reward header directly before the first row of its
            // plateau.
            _grid.SetSortingMode(UITable.Sorting.Custom);
            _grid.SetCustomSorting(RankedAirlinesGrid_OnCustomSort);
            _grid.Sort();

            CenterOnMyAirline();
        }
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

    /// <summary>
    /// Resets the scroll, then moves the view by the negative of the player's row position so that
    /// row reaches the panel origin, clamped within the content bounds. If the airline is not on
    /// this page, the view stays reset.
    /// </summary>
    private void CenterOnMyAirline() {
        _grid.ResetPosition();
        for (int i = 0; i < _grid.G_Table.transform.childCount; i++) {
            RankingTycoonElement re = _grid.G_Table.transform.GetChild(i).GetComponent<RankingTycoonElement>();
            if (re != null && re.player.airline.id == API_AM_Info._id_player) {
                _grid.G_ScrollView.MoveRelative(-re.transform.localPosition);
                _grid.G_ScrollView.RestrictWithinBounds(true);
            }
        }
    }

    /// <summary>
    /// Orders a mix of airline rows and reward headers. Rows compare by rank. A row whose rank
    /// equals a header's FirstID goes after that header; otherwise its rank is compared with
    /// FirstID. Two headers compare one's FirstID with the other's LastID. Example: a header for
    /// 11..20 sorts before row 11, and row 10 sorts before the header because 10 &lt; 11.
    /// </summary>
    private int RankedAirlinesGrid_OnCustomSort(Transform x, Transform y) {
        RankingTycoonElement xrt = x.GetComponent<RankingTycoonElement>();
        RankingTycoonElement yrt = y.GetComponent<RankingTycoonElement>();

        TycoonRankReward xrr = x.GetComponent<TycoonRankReward>();
        TycoonRankReward yrr = y.GetComponent<TycoonRankReward>();

        //Both rank reward and tycoon element
        if (xrt != null) {
            if (yrt != null) {
                return xrt.Rank.CompareTo(yrt.Rank);
            } else {
                if (xrt.Rank == yrr.FirstID) {
                    return 1;
                } else {
                    return xrt.Rank.CompareTo(yrr.FirstID);
                }
            }
        } else if (yrt != null) {
            if (yrt.Rank == xrr.FirstID) {
                return -1;
            } else {
                return xrr.FirstID.CompareTo(yrt.Rank);
            }
        } else {
            return xrr.FirstID.CompareTo(yrr.LastID);
        }
    }


    #endregion //listing

    private void OpenProfile(int id) {
        // The player's own airline opens the player's profile page, and any other id opens the
        // other-profile view.
        if (id == AirlineInfo.Id) {
            _cat.OpenMyProfile();
        } else {
            _otherProfile.Open(id);
        }
    }

    private void AddListeners() {
        AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished += Ranking_OnRankingTycoonSeasonFinished;
    }

    private void RemoveListeners() {
        AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished -= Ranking_OnRankingTycoonSeasonFinished;
    }

    // Button to go to season results overlay
    public void GoToRewards() {
        // Passes the last successful result, which stays null until one arrives.
        _cat.OpenRewards(_season, _result);
    }

    /// <summary>
    /// Subscribes and requests like Display but keeps the current rows until the response rebuilds
    /// them. GoToTopRank does the same for page 1.
    /// </summary>
    public void GoToMyRank() {
        _scrolling = false;
        AddListeners();

        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(-1, _season);
    }

    public void GoToTopRank() {
        _scrolling = false;
        AddListeners();

        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(1, _season);
    }
}
