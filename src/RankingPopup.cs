/*
 * Shows a paged airline leaderboard popup. Init clears the star sprites and OpenRanking subscribes
 * to drag and ranking events, shows a loading indicator and requests page -1. Each response fills
 * the header (name, rank, stars, structural profit against the rank above) and appends one row per
 * listed airline to a grid sorted by rank. Dragging past either end of the list requests the page
 * before topPage or after bottomPage. The _indicator field also acts as a busy flag: new requests
 * start only while it compares null, and the response handler destroys it.
 */
using I2.Loc;
using UnityEngine;
using APIJSON.RANKING;

public class RankingPopup : AMPopup {
    public UILabel PopupTitle;
    public GameObject RankedAirlinePrefab;

    public UILabel AirlineName;
    public UISprite[] AirlineStars;
    public UILabel RankNumberLabel;
    public UILabel TS_MeAmountLabel;
    public UILabel TS_SupRankLabel;
    public UILabel TS_SupAmountLabel;
    public UILabel TS_SupDiffLabel;

    /// <summary>
    /// topPage and bottomPage are the first and last page numbers currently loaded; pageCount from
    /// the latest response caps bottomPage.
    /// </summary>
    int topPage = 0;
    int bottomPage = 0;
    int pageCount = 0;
    public GameObject RankedAirlineListGO;
    public UIScrollView RankedAirlineListScrollView;
    public SpringPanel RankedAirlinesSpringPanel;
    public UIGrid RankedAirlinesGrid;

    public UILabel ErrorLabel;

    /// <summary>
    /// True while the pending response is an extra page fetched by scrolling; false for a fresh
    /// load that resets the page bounds and recentres on the player.
    /// </summary>
    bool UpdateList;
    public override void SetParameters()
    {
        base.SetParameters();
    }

    public override void Init()
    {
        base.Init();
        for (int i = 0; i < AirlineStars.Length; i++)
            AirlineStars[i].spriteName = string.Empty;
        OpenRanking();
    }

    void OpenRanking()
    {
        if (_indicator == null)
            _indicator = AMTools.SpawnLoadingPrefab(
            PrefabLoading, _loadingContainer, 1.0f, 11000);
        BugHandler.SetCurrentPosition("Ranking");
        _loading = true;
        UpdateList = false;
        RankedAirlineListScrollView.onDragFinished += OnDragFinished;

        AM.API.Ranking.OnRankingFinished += Ranking_OnRankingFinished;
        // -1 is the same argument GoToMyRank passes; GoToTopRank passes 1 and scrolling passes
        // explicit page numbers.
        AM.API.Ranking.RequestRanking(-1);
        // Rows are always added at the end of the grid, so a custom sort is needed for a previous
        // page's rows to land above the existing ones on Reposition.
        RankedAirlinesGrid.sorting = UIGrid.Sorting.Custom;
        RankedAirlinesGrid.onCustomSort += RankedAirlinesGrid_OnCustomSort;
    }

    /// <summary>
    /// Orders grid rows ascending by rank, returning 0 for equal ranks; every grid child must carry
    /// a RankedPlayerBehaviour.
    /// </summary>
    int RankedAirlinesGrid_OnCustomSort(Transform x, Transform y)
    {
        RankedPlayerBehaviour _x = x.GetComponent<RankedPlayerBehaviour>();
        RankedPlayerBehaviour _y = y.GetComponent<RankedPlayerBehaviour>();
        if (_x.myRankedPlayer.rank > _y.myRankedPlayer.rank)
            return 1;
        else if (_x.myRankedPlayer.rank == _y.myRankedPlayer.rank)
            return 0;
        else
            return -1;
    }

    void Ranking_OnRankingFinished(RankingResult result)
    {
        // A status of 0 is the error case: the message is shown and the list hidden, but the
        // indicator is still removed below.
        if (result.status == 0)
        {
            ErrorLabel.text = result.fullErrorMessage;
            RankedAirlineListGO.SetActive(false);
        }
        else
        {
            ErrorLabel.text = string.Empty;
            RankedAirlineListGO.SetActive(true);
            AirlineName.text = result.ranking.name;

            // Only a fresh load sets both bounds to the returned page; a scroll load has already
            // moved one bound before its request.
            if (!UpdateList)
            {
                topPage = result.paging.current;
                bottomPage = result.paging.current;
            }

            pageCount = result.paging.pageCount;

            RankNumberLabel.text = result.ranking.rank.ToString();
            // Stars come in tiers of five. For 7 stars: 1.4 floors to class 1 and 7 % 5 = 2,
            // giving two silver stars. For 10: class 2 and remainder 0 become class 1 with five
            // silver stars. Classes outside 0 to 2, such as 0 stars (class -1), match no case and
            // set no sprite.
            float rank = (float)result.ranking.stars / 5.0f;
            int RankClass = Mathf.FloorToInt(rank);
            int modulo = result.ranking.stars % 5;
            if (modulo == 0)
            {
                modulo = 5;
                RankClass--;
            }
            // modulo can reach 5, so AirlineStars needs at least five entries.
            for (int index = 0; index < modulo; index++)
            {
                switch (RankClass)
                {
                    case 0:
                        AirlineStars[index].spriteName = "bronzeStar_small";
                        AirlineStars[index].atlas = AMTools.GetAtlasForSprite(AirlineStars[index].spriteName);
                        break;
                    case 1:
                        AirlineStars[index].spriteName = "silverStar_small";
                        AirlineStars[index].atlas = AMTools.GetAtlasForSprite(AirlineStars[index].spriteName);
                        break;
                    case 2:
                        AirlineStars[index].spriteName = "goldStar_small";
                        AirlineStars[index].atlas = AMTools.GetAtlasForSprite(AirlineStars[index].spriteName);
                        break;
                }
            }

            TS_MeAmountLabel.text = AMTools.FormatNumberWithSpace(result.ranking.structuralProfit, true, true) + " $";
            // Rank 1 has no airline above it, so the comparison labels are blanked.
            if(result.ranking.rank > 1)
            {
                TS_SupRankLabel.text = ScriptLocalization.Get("Popup/PopupRanking/PanelTop/TS_Sup").Replace("#RANK#", ((result.ranking.rank)-1).ToString());
                TS_SupAmountLabel.text = AMTools.FormatNumberWithSpace(result.ranking.previousStructuralProfit, true, true) + " $";
                // Shown as the rank above's profit minus this airline's, with a leading plus sign.
                TS_SupDiffLabel.text = "( + " +AMTools.FormatNumberWithSpace(result.ranking.previousStructuralProfit - result.ranking.structuralProfit, true, true) + " $ )";
            }
            else
            {
                TS_SupRankLabel.text = string.Empty;
                TS_SupAmountLabel.text = string.Empty;
                TS_SupDiffLabel.text = string.Empty;
            }

            for (int i = 0; i < result.list.Length; i++)
            {
                GameObject go = NGUITools.AddChild(RankedAirlinesGrid.gameObject, RankedAirlinePrefab);
                RankedPlayerBehaviour pb = go.GetComponent<RankedPlayerBehaviour>();
                pb.Init(result.list[i]);
            }

            RankedAirlinesGrid.Reposition();

            // Does nothing when UpdateList is true, so scrolling to load pages keeps the current
            // view.
            CenterOnMyAirline();
        }
        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
    }

    void CleanPlayers()
    {
        // DestroyImmediate makes childCount drop on each pass; a deferred destroy would leave the
        // child in place and the loop would not end.
        while (RankedAirlineListScrollView.transform.childCount > 0)
        {
            GameObject.DestroyImmediate(RankedAirlineListScrollView.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Ignored while a request is pending; resets UpdateList so the response resets the page bounds
    /// and centres on the player.
    /// </summary>
    public void GoToTopRank()
    {
        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(
            PrefabLoading, _loadingContainer, 1.0f, 11000);
            UpdateList = false;
            CleanPlayers();
            RankedAirlineListScrollView.ResetPosition();
            AM.API.Ranking.RequestRanking(1);
        }
    }

    public void GoToMyRank()
    {
        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(
            PrefabLoading, _loadingContainer, 1.0f, 11000);
            UpdateList = false;
            CleanPlayers();
            RankedAirlineListScrollView.ResetPosition();
            AM.API.Ranking.RequestRanking(-1);
        }
    }

    void CenterOnMyAirline()
    {
        if (UpdateList == false)
        {
            for (int i = 0; i < RankedAirlinesGrid.transform.childCount; i++)
            {
                RankedPlayerBehaviour pb = RankedAirlinesGrid.transform.GetChild(i).GetComponent<RankedPlayerBehaviour>();
                if (pb.myRankedPlayer.airline.id == API_AM_Info._id_player)
                {
                    // Shifts the view by the row's negated position so the player's row moves to
                    // the panel origin, then clamps to the content bounds; if the player is not
                    // listed, nothing moves.
                    RankedAirlineListScrollView.MoveRelative(-pb.transform.localPosition);
                    RankedAirlineListScrollView.RestrictWithinBounds(true);
                }
            }
        }
    }

    void OnDragFinished()
    {
        if (RankedAirlinesSpringPanel.enabled)
        {
            // A spring target above the list's position loads the page before topPage; one below
            // loads the page after bottomPage. Disabling the spring stops the snap-back while the
            // page loads.
            if (RankedAirlinesSpringPanel.target.y > RankedAirlineListGO.transform.localPosition.y)
            {
                if(_indicator == null && topPage > 1)
                {
                    print("Loading previous ranks");
                    topPage--;
                    UpdateList = true;
                    AM.API.Ranking.RequestRanking(topPage);
                    RankedAirlinesSpringPanel.enabled = false;
                    _indicator = AMTools.SpawnLoadingPrefab(
                        PrefabLoading, _loadingContainer, 1.0f, 11000);
                }
            }

            if (RankedAirlinesSpringPanel.target.y < RankedAirlineListGO.transform.localPosition.y)
            {

                if (_indicator == null && bottomPage < pageCount)
                {
                    print("Loading next ranks");
                    bottomPage++;
                    UpdateList = true;
                    AM.API.Ranking.RequestRanking(bottomPage);
                    RankedAirlinesSpringPanel.enabled = false;
                    _indicator = AMTools.SpawnLoadingPrefab(
                        PrefabLoading, _loadingContainer, 1.0f, 11000);
                }
            }
        }
    }

    public void CloseRanking()
    {
        AMPopupManager.CloseAllPopup();
    }

    public override void Close()
    {
        base.Close();
        // Removes the handlers added in OpenRanking so a closed popup no longer receives drag or
        // ranking events.
        RankedAirlineListScrollView.onDragFinished -= OnDragFinished;
        AM.API.Ranking.OnRankingFinished -= Ranking_OnRankingFinished;
    }


}
