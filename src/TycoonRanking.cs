/*
 * Shows the tycoon season ranking: the player's own rank, stars and rewards, plus a scrollable
 * list of airlines with reward header rows between the brackets. Init clears the stars, fills the
 * rank brackets and calls OpenRanking, which subscribes to the ranking request's finished event
 * and asks for the page around the player. The handler turns each result into rows. Dragging past
 * an edge loads the page above or below, widening the range held in topPage and bottomPage.
 * GoToTopRank and GoToMyRank clear the list and reload from scratch. New requests go out only
 * while _indicator is null, so it works as a busy flag that the handler clears by destroying the
 * indicator.
 */
using System;
using System.Collections;
using APIJSON;
using UnityEngine;

[System.Obsolete]
public class TycoonRanking : AMPopupStandard
{
	/// <summary>
	/// A span of ranks sharing one reward; a span whose first and last are equal is a single
	/// winning place.
	/// </summary>
	private struct RankPlateau
	{
		public int first;

		public int last;

		public RankPlateau(int _first, int _last)
		{
			first = _first;
			last = _last;
		}
	}

	public GameObject RankedAirlinePrefab;

	public GameObject RankedAirlineWinnerPrefab;

	public GameObject RewardPrefab;

	public UILabel AirlineName;

	public UISprite[] AirlineStars;

	public UILabel RankNumberLabel;

	public UILabel TSLabel;

	public UILabel RewardAMC;

	public UILabel RewardTC;

	public UILabel RewardDollar;

	public GameObject RewardParent;

	public GameObject NoRewardParent;

	public GameObject NoRank;

	public GameObject NoTS;

	/// <summary>
	/// Init fills these as places 1, 2 and 3, then 4–10 and 11–500; ranks outside every span get a
	/// plain row and no header.
	/// </summary>
	private TycoonRanking.RankPlateau[] ranks = new TycoonRanking.RankPlateau[5];

	/// <summary>
	/// True while a result only extends the list by paging, so the page range and scroll position
	/// are kept rather than reset.
	/// </summary>
	private bool UpdateList;

	/// <summary>
	/// topPage and bottomPage bound the pages already loaded; pageCount is the last page the server
	/// reported.
	/// </summary>
	private int topPage;

	private int bottomPage;

	private int pageCount;

	public UILabel ErrorLabel;

	public UIScrollView RankedAirlineListScrollView;

	public UITable RankedAirlinesGrid;

	public GameObject RankedAirlineListGO;

	public SpringPanel RankedAirlinesSpringPanel;

	public override void Init()
	{
		base.Init();
		for (int i = 0; i < AirlineStars.Length; i++)
		{
			// Blanked because the result handler sets sprites only for the earned stars.
			AirlineStars[i].spriteName = "";
		}
		ranks[0] = new TycoonRanking.RankPlateau(1, 1);
		ranks[1] = new TycoonRanking.RankPlateau(2, 2);
		ranks[2] = new TycoonRanking.RankPlateau(3, 3);
		ranks[3] = new TycoonRanking.RankPlateau(4, 10);
		ranks[4] = new TycoonRanking.RankPlateau(11, 500);
		OpenRanking();
	}

	private void OpenRanking()
	{
		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1f, 11000);
		}
		_loading = true;
		UpdateList = false;
		// Close removes these subscriptions, and the GoTo methods remove before adding, so the
		// handler stays attached once.
		RankedAirlineListScrollView.onDragFinished += OnDragFinished;
		AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished += RankingTycoonSeason_OnRankingTycoonSeasonFinished;
		AM.API.RankingTycoonSeason.RequestRankingTycoonSeason();
		RankedAirlinesGrid.sorting = UITable.Sorting.Custom;
		RankedAirlinesGrid.onCustomSort += RankedAirlinesGrid_OnCustomSort;
	}

	public void OpenGeneralRanking()
	{
		PopupOpener.OpenRanking();
	}

	/// <summary>
	/// Sorts by firstID, lowest first. With equal firstID and different lastID, x goes first when y
	/// covers one rank: x 4–10 against y 4–4 returns -1, so the wider span comes first.
	/// </summary>
	private int RankedAirlinesGrid_OnCustomSort(Transform x, Transform y)
	{
		RankReward xReward = x.GetComponent<RankReward>();
		RankReward yReward = y.GetComponent<RankReward>();
		if (xReward.firstID == yReward.firstID)
		{
			if (xReward.lastID == yReward.lastID)
			{
				return 0;
			}
			if (yReward.firstID == yReward.lastID)
			{
				return -1;
			}
			return 1;
		}
		if (xReward.firstID <= yReward.firstID)
		{
			return -1;
		}
		return 1;
	}

	private void RankingTycoonSeason_OnRankingTycoonSeasonFinished(APIJSON.RANKINGTYCOONSEASON.RankingResult result)
	{
		// A status of 0 is handled as a failure: the server message is shown and the list hidden.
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
			// Only a fresh load resets the range to the returned page; a paging load keeps the
			// range OnDragFinished already widened.
			if (!UpdateList)
			{
				topPage = result.paging.current;
				bottomPage = result.paging.current;
			}
			pageCount = result.paging.pageCount;
			// Five stars per tier. Example: 7 stars gives tier 1 and count 2, so two silver stars.
			// 10 stars gives a remainder of 0, which becomes five silver stars (tier 1); 5 stars
			// gives five bronze. Tiers above 2 set no sprite.
			int starTier = Mathf.FloorToInt(result.ranking.stars / 5f);
			int starCount = result.ranking.stars % 5;
			if (starCount == 0)
			{
				starCount = 5;
				starTier--;
			}
			for (int i = 0; i < starCount; i++)
			{
				switch (starTier)
				{
				case 0:
					AirlineStars[i].spriteName = "Common_Star_Bronze";
					AirlineStars[i].atlas = AMTools.GetAtlasForSprite(AirlineStars[i].spriteName);
					break;
				case 1:
					AirlineStars[i].spriteName = "Common_Star_Silver";
					AirlineStars[i].atlas = AMTools.GetAtlasForSprite(AirlineStars[i].spriteName);
					break;
				case 2:
					AirlineStars[i].spriteName = "Common_Star_Gold";
					AirlineStars[i].atlas = AMTools.GetAtlasForSprite(AirlineStars[i].spriteName);
					break;
				}
			}
			// Own rank and rewards show only when the player is ranked and has a badge; otherwise
			// the placeholder objects show.
			if (result.ranking.rank > -1 && result.ranking.gains.badgeId > -1)
			{
				RewardParent.SetActive(true);
				TSLabel.gameObject.SetActive(true);
				RankNumberLabel.gameObject.SetActive(true);
				NoRewardParent.SetActive(false);
				NoTS.SetActive(false);
				NoRank.SetActive(false);
				RankNumberLabel.text = result.ranking.rank.ToString();
				TSLabel.text = AMTools.FormatNumberWithSeparator(result.ranking.structuralprofit, true, true, false) + " :dollar:";
				RewardAMC.text = " x " + AMTools.FormatNumberWithSeparator(result.ranking.gains.rewards.AmCoins, false, false, false);
				RewardTC.text = " x " + AMTools.FormatNumberWithSeparator(result.ranking.gains.rewards.TC, false, false, false);
				if (result.ranking.gains.rewards.dollars >= 1000000000)
				{
					RewardDollar.text = " x " + AMTools.FormatNumberWithSeparator(result.ranking.gains.rewards.dollars, false, true, false);
				}
				else
				{
					RewardDollar.text = " x " + AMTools.FormatNumberWithSeparator(result.ranking.gains.rewards.dollars, true, false, false);
				}
			}
			else
			{
				RewardParent.SetActive(false);
				TSLabel.gameObject.SetActive(false);
				RankNumberLabel.gameObject.SetActive(false);
				NoRewardParent.SetActive(true);
				NoTS.SetActive(true);
				NoRank.SetActive(true);
			}
			// For each entry, the first span holding its rank decides the row. A single-place span
			// makes a winner row. The first rank of a wider span also gets a header whose badge
			// has id k + 1: rank 4 adds a header with badge 4, rank 11 one with badge 5.
			for (int j = 0; j < result.list.Length; j++)
			{
				bool isWinner = false;
				for (int k = 0; k < ranks.Length; k++)
				{
					if (ranks[k].first <= result.list[j].rank && ranks[k].last >= result.list[j].rank)
					{
						isWinner = ranks[k].first == ranks[k].last;
						if (!isWinner && ranks[k].first == result.list[j].rank)
						{
							NGUITools.AddChild(RankedAirlinesGrid.gameObject, RewardPrefab).GetComponent<RankReward>().Init(Array.Find(result.badges, (APIJSON.RANKINGTYCOONSEASON.Badge x) => x.id == k + 1), result.list[j].airline.gains, ranks[k].first, ranks[k].last);
						}
						break;
					}
				}
				GameObject prefab = (isWinner ? RankedAirlineWinnerPrefab : RankedAirlinePrefab);
				NGUITools.AddChild(RankedAirlinesGrid.gameObject, prefab).GetComponent<RankedTycoonSeasonPlayer>().Init(result.list[j], result.badges);
			}
			// Reposition lays the children out in the custom order, so rows from a page above
			// still land before the existing ones.
			RankedAirlinesGrid.Reposition();
			CenterOnMyAirline();
		}
		// Runs on success and on failure, which re-enables new requests and lets RealignGrid
		// finish.
		if (_indicator != null)
		{
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}
	}

	private void CenterOnMyAirline()
	{
		// Only a fresh load recenters; paging leaves the user's scroll position alone.
		if (!UpdateList)
		{
			bool found = false;
			for (int i = 0; i < RankedAirlinesGrid.transform.childCount; i++)
			{
				if (RankedAirlinesGrid.transform.GetChild(i).GetComponent<RankedTycoonSeasonPlayer>() != null)
				{
					RankedTycoonSeasonPlayer player = RankedAirlinesGrid.transform.GetChild(i).GetComponent<RankedTycoonSeasonPlayer>();
					if (player.myRankedPlayer.airline.id == API_AM_Info._id_player)
					{
						// Shifting by minus the row's local position brings the player's own row
						// into view; without a match, the first child is used.
						RankedAirlineListScrollView.MoveRelative(-player.transform.localPosition);
						RankedAirlineListScrollView.RestrictWithinBounds(true);
						found = true;
					}
				}
			}
			if (!found)
			{
				RankedAirlineListScrollView.MoveRelative(-RankedAirlinesGrid.transform.GetChild(0).localPosition);
				RankedAirlineListScrollView.RestrictWithinBounds(true);
			}
		}
	}

	private void CleanPlayers()
	{
		while (RankedAirlineListScrollView.transform.childCount > 0)
		{
			// DestroyImmediate removes the child at once, so childCount drops on each pass and the
			// loop ends.
			UnityEngine.Object.DestroyImmediate(RankedAirlineListScrollView.transform.GetChild(0).gameObject);
		}
	}

	public void GoToTopRank()
	{
		// Ignored while a request is in flight.
		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1f, 11000);
			UpdateList = false;
			CleanPlayers();
			RankedAirlineListScrollView.ResetPosition();
			// Removing before adding keeps exactly one subscription even when OpenRanking already
			// added one.
			AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished -= RankingTycoonSeason_OnRankingTycoonSeasonFinished;
			AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished += RankingTycoonSeason_OnRankingTycoonSeasonFinished;
			AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(1);
			// The current x position and clip offset are captured now and put back once the reload
			// has finished.
			StartCoroutine(RealignGrid(RankedAirlineListScrollView.transform.localPosition.x, RankedAirlineListScrollView.GetComponent<UIPanel>().clipOffset.x));
		}
	}

	public void GoToMyRank()
	{
		if (_indicator == null)
		{
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1f, 11000);
			UpdateList = false;
			CleanPlayers();
			AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished -= RankingTycoonSeason_OnRankingTycoonSeasonFinished;
			AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished += RankingTycoonSeason_OnRankingTycoonSeasonFinished;
			AM.API.RankingTycoonSeason.RequestRankingTycoonSeason();
			StartCoroutine(RealignGrid(RankedAirlineListScrollView.transform.localPosition.x, RankedAirlineListScrollView.GetComponent<UIPanel>().clipOffset.x));
		}
	}

	private IEnumerator RealignGrid(float xPos, float xOffset)
	{
		// Waits one frame at a time until the result handler destroys the indicator, then restores
		// x and the clip offset while keeping the reloaded y.
		while (_indicator != null)
		{
			yield return null;
		}
		RankedAirlineListScrollView.transform.localPosition = new Vector3(xPos, RankedAirlineListScrollView.transform.localPosition.y);
		RankedAirlineListScrollView.GetComponent<UIPanel>().clipOffset = new Vector2(xOffset, RankedAirlineListScrollView.GetComponent<UIPanel>().clipOffset.y);
	}

	private void OnDragFinished()
	{
		// With the spring panel disabled no bounce-back is pending, so nothing loads.
		if (!RankedAirlinesSpringPanel.enabled)
		{
			return;
		}
		// A spring target above the list's position counts as a pull past the top, so the page
		// before topPage is loaded (topPage 3 requests 2). The spring is disabled and an indicator
		// spawned, so only one page is requested until the result arrives.
		if (RankedAirlinesSpringPanel.target.y > RankedAirlineListGO.transform.localPosition.y && _indicator == null && topPage > 1)
		{
			topPage--;
			UpdateList = true;
			AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(topPage);
			RankedAirlinesSpringPanel.enabled = false;
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1f, 11000);
		}
		// The same for a pull past the bottom, loading the page after bottomPage while pages
		// remain.
		if (RankedAirlinesSpringPanel.target.y < RankedAirlineListGO.transform.localPosition.y && _indicator == null && bottomPage < pageCount)
		{
			bottomPage++;
			UpdateList = true;
			AM.API.RankingTycoonSeason.RequestRankingTycoonSeason(bottomPage);
			RankedAirlinesSpringPanel.enabled = false;
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1f, 11000);
		}
	}

	public void CloseRanking()
	{
		AMPopupManager.CloseAllPopup(true);
	}

	public override void Close()
	{
		base.Close();
		RankedAirlineListScrollView.onDragFinished -= OnDragFinished;
		// Detaching here stops a result that arrives after closing from reaching this handler.
		AM.API.RankingTycoonSeason.OnRankingTycoonSeasonFinished -= RankingTycoonSeason_OnRankingTycoonSeasonFinished;
	}

	public override void ReturnButtonUse()
	{
		AMPopupManager.ClosePopup();
	}
}
