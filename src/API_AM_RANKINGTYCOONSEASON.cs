using UnityEngine;

// AM.API.RankingTycoonSeason: the Tycoon ranking of a season, by page (no page: the page of the player).
public class API_AM_RANKINGTYCOONSEASON : APIHandler
{
	public delegate void OnRankingTycoonSeasonFinishedHandler(APIJSON.RANKINGTYCOONSEASON.RankingResult result);

	public event OnRankingTycoonSeasonFinishedHandler OnRankingTycoonSeasonFinished;

	private float requestStartRankingTycoonSeason;

	// season -1: the current season
	public void RequestRankingTycoonSeason(int page = -1, int season = -1)
	{
		string path = "/ranking/tycoon" + (page >= 0 ? "/" + page : "") + (season >= 0 ? "?season=" + season : "");
		StartGetRequest(path, ref requestStartRankingTycoonSeason, "RANKINGTYCOONSEASON_Ranking", (response, passedParams) =>
			HandleResponse<APIJSON.RANKINGTYCOONSEASON.RankingResult>(response, passedParams, r => OnRankingTycoonSeasonFinished?.Invoke(r),
				() => RequestRankingTycoonSeason(page, season), "RankingTycoonSeason", requestStartRankingTycoonSeason));
	}
}
