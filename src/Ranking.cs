/*
 * Shows a paged leaderboard of airlines in a side overlay, one server page at a time. Toggle(true)
 * subscribes to drag-finish and grid-reposition events and requests page -1. Every request site
 * subscribes Ranking_OnRankingFinished first; the handler unsubscribes itself, rebuilds the grid
 * from the result and stores the current, player and total page numbers. The first result after a
 * reset of _playerPageRetrieved becomes the player's page, and the pending centering flag makes
 * the handler scroll to the player's row. Drags past either end of the grid and CenterOnTopAirline
 * request the neighbouring or first page.
 */
using System.Collections.Generic;
using UnityEngine;
using Helper;
using UnityEngine.Events;
using APIJSON.AIRLINE;
using APIJSON.RANKING;

public class Ranking : SideOverlayCat {
    [SerializeField]
    private GameObject _companyPrefab;
    [SerializeField]
    private MyProfile _profile;
    [SerializeField]
    private OtherProfile _otherProfile;
    [SerializeField]
    private GridWithScrollView _grid;
    [SerializeField]
    private SpringPanel _springPanel;
    [SerializeField]
    private FooterDynamicList _popupList;
    [SerializeField]
    private GameObject _noElements;

    /// <summary>
    /// RankingElement components of the page on screen; ShowItemsAfterLoading ends their loading
    /// state once the grid repositions.
    /// </summary>
    private List<RankingElement> _elements = new List<RankingElement>();

    private bool _playerPageRetrieved = false;   // store if the number of page of the player airline has been retrieved already
    private bool _centerOnPlayerAirline = false; // indicates if the grid needs to be centered on player airline during the next load
    private int _currentPage; // Page number currently displayed
    private int _playerPage; // Page number where player is at
    private int _pageCount; // total number of pages

    public override void Toggle(bool isActive) {
        if (isActive) {
            _grid.G_ScrollView.onDragFinished += OnDragFinished;
            _playerPageRetrieved = false;
            _centerOnPlayerAirline = true;
            FullScreenLoader.InfiniteLoader.StaticBeginLoading();
            AM.API.Ranking.RequestRanking(-1);
            AM.API.Ranking.OnRankingFinished += Ranking_OnRankingFinished;
            _grid.G_Grid.onReposition += ShowItemsAfterLoading;
            _profile.DisplayProfilePicture();
        } else {
            Clear();
        }

        base.Toggle(isActive);
    }

    private void Clear() {
        if (_elements == null) {
            _elements = new List<RankingElement>();
        } else {
            _elements.Clear();
        }
        _grid.Clear();
    }

    /// <summary>
    /// Row names are set to the rank, so rows sort by numeric rank: "2" comes before "10", unlike
    /// plain string order.
    /// </summary>
    private int RankedAirlinesGrid_OnCustomSort(Transform x, Transform y) {
        return int.Parse(x.name).CompareTo(int.Parse(y.name));
    }

    private void Ranking_OnRankingFinished(APIJSON.RANKING.RankingResult result) {
        // Unsubscribing at once means each request is handled once; every caller subscribes again
        // before it requests.
        AM.API.Ranking.OnRankingFinished -= Ranking_OnRankingFinished;

        // Status 0 or 408 is treated as failure: the error is shown, the view is torn down, and
        // the left overlay closes when the error popup closes.
        if (result.status == 0 || result.status == 408) {
            ErrorPopup.DisplayErrorFromServer(result);
            Toggle(false);
            ErrorPopup.Instance.AddActionOnClose(LeftOverlayPanelManager.StaticCloseIfOpened);
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            return;
        }

        // An empty list with at most one page shows the empty marker, and the existing rows are
        // left in place.
        if (result.list.Length == 0 && result.paging.pageCount <= 1) {
            _noElements.SetActive(true);
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
        } else {
            Clear();
            _noElements.SetActive(false);
            _currentPage = result.paging.current;
            _pageCount = result.paging.pageCount;

            // Only the first result after a reset is taken as the player's page; later page loads
            // leave _playerPage unchanged.
            if (!_playerPageRetrieved) {
                _playerPage = result.paging.current;
                _playerPageRetrieved = true;
            }

            foreach (APIJSON.RANKING.RankedPlayer rankedPlayer in result.list) {
                // The id is copied into a local so each row's callback opens that row's airline.
                int id = rankedPlayer.airline.id;
                KeyValuePair<RankingElement, GameObject> airline = _grid.AddGameObject<RankingElement>(_companyPrefab);
                airline.Value.name = rankedPlayer.rank.ToString();
                airline.Key.Init(rankedPlayer, () => OpenProfile(id));
                _elements.Add(airline.Key);
            }
            _grid.SetSortingMode(UIGrid.Sorting.Custom);
            _grid.SetCustomSorting(RankedAirlinesGrid_OnCustomSort);
            _grid.Sort();
            _grid.ResetPosition();

            if (_centerOnPlayerAirline) {
                CenterOnMyAirline();
            }

            FullScreenLoader.InfiniteLoader.StaticEndLoading();
        }
    }

    private void OpenProfile(int id) {
        if (id == AirlineInfo.Id) {
            ((Profile)Parent).OpenMyProfile();
        } else {
            _otherProfile.Open(id);
        }
    }

    /// <summary>
    /// On the player's page, this moves the scroll view by the negative local position of the
    /// player's row so that row ends up at the origin. Otherwise it requests page -1 again with the
    /// centering flag set, so the result handler calls back here once that page is shown.
    /// </summary>
    public void CenterOnMyAirline() {
        if (_currentPage == _playerPage) {
            _centerOnPlayerAirline = false;
            _grid.ResetPosition();
            for (int i = 0; i < _grid.G_Grid.transform.childCount; i++) {
                RankingElement re = _grid.G_Grid.transform.GetChild(i).GetComponent<RankingElement>();
                if (re.player.airline.id == API_AM_Info._id_player) {
                    _grid.G_ScrollView.MoveRelative(-re.transform.localPosition);
                    _grid.G_ScrollView.RestrictWithinBounds(true);
                }
            }
        } else {
            _playerPageRetrieved = false;
            _centerOnPlayerAirline = true;
            _springPanel.enabled = false;
            FullScreenLoader.InfiniteLoader.StaticBeginLoading();
            AM.API.Ranking.OnRankingFinished += Ranking_OnRankingFinished;
            AM.API.Ranking.RequestRanking(-1);
        }
    }

    /// <summary>
    /// Pages above 1 trigger a request for page 1; on page 1 the grid is only scrolled back to its
    /// start.
    /// </summary>
    public void CenterOnTopAirline() {
        if (_currentPage > 1) {
            _springPanel.enabled = false;
            FullScreenLoader.InfiniteLoader.StaticBeginLoading();
            AM.API.Ranking.OnRankingFinished += Ranking_OnRankingFinished;
            AM.API.Ranking.RequestRanking(1);
        } else
        if (_currentPage == 1) {
            _grid.ResetPosition();
        }

    }

    private void ShowItemsAfterLoading() {
        foreach (RankingElement re in _elements) {
            re.EndLoading();
        }
    }

    private void OnDragFinished() {
        // The loader check keeps a drag from starting a second request while one is loading.
        if (_springPanel.enabled && !FullScreenLoader.BasicLoader.IsLoading) {
            // Scroll down
            if (_springPanel.target.y < _grid.G_Grid.transform.localPosition.y && _currentPage > 1) {
                // While the spring panel stays disabled, the guard above fails, so further drags
                // start no new load.
                _springPanel.enabled = false;
                FullScreenLoader.InfiniteLoader.StaticBeginLoading();
                AM.API.Ranking.OnRankingFinished += Ranking_OnRankingFinished;
                AM.API.Ranking.RequestRanking(_currentPage - 1);
            }
            // Scroll up
            else if (_springPanel.target.y > _grid.G_Grid.transform.localPosition.y && _currentPage < _pageCount) {
                _springPanel.enabled = false;
                FullScreenLoader.InfiniteLoader.StaticBeginLoading();
                AM.API.Ranking.OnRankingFinished += Ranking_OnRankingFinished;
                AM.API.Ranking.RequestRanking(_currentPage + 1);
            }
        }
    }
}
