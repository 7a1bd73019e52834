/*
 * Fetches a ranking result from the server, either one page or the default listing, and hands the
 * parsed RankingResult to OnRankingFinished listeners. RequestRanking builds the URL, and
 * API_Request calls HandleServicesDelegate with the stored page. An unauthorized reply triggers a
 * token refresh followed by the same request.
 */
using ResponseState = API_Response.State; // the newer name of the response states
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
public class API_AM_RANKING : MonoBehaviour
{
    public event OnRankingFinishedHandler OnRankingFinished;
    public delegate void OnRankingFinishedHandler(APIJSON.RANKING.RankingResult result);

    private float requestStartRanking;
    /// <summary>
    /// A negative page, such as the default -1, asks for /ranking with no page segment. A page of 0
    /// or more asks for /ranking/{page}, so page 0 gives /ranking/0.
    /// </summary>
    public void RequestRanking( int page = -1 )
    {
        RequestRankingRoutine(page);
    }

    private void RequestRankingRoutine(int page)
    {
        requestStartRanking = Time.time;

        string siteUrl;
        if ( page >= 0 )
        {
            siteUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/ranking/" + page + "?access_token=");
        }
        else
        {
            siteUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/ranking?access_token=");
        }
        Debug.Log("Ranking :" + siteUrl);

        Hashtable passedParams = new Hashtable();
        // The page is stored even when negative, so a retry after refresh rebuilds the same URL
        // form.
        passedParams.Add("page", page);
        API_Request request = new API_Request(UnityWebRequest.Get(siteUrl), this, HandleServicesDelegate, passedParams);
    }

    /// <summary>
    /// On success, listeners get the parsed result and the time since requestStartRanking is
    /// reported. Errors other than unauthorized only reach AM.RequestFailed.
    /// </summary>
    private void HandleServicesDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == ResponseState.SUCCESS)
        {
            APIJSON.RANKING.RankingResult result = JsonUtility.FromJson<APIJSON.RANKING.RankingResult>(response.responseMessage);
            RankingFinished( result );

            AM.SendEvent("Ranking " , Time.time - requestStartRanking);
        }
        else
        {
            Debug.Log("Error in RequestRankingRoutine:" + response.responseMessage);
            AM.RequestFailed("Ranking", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(
                    () =>
                    {
                        RequestRanking((int)passedParams["page"]);

                    }
                );
            }
        }
    }

    private void RankingFinished(APIJSON.RANKING.RankingResult result)
    {
        if (OnRankingFinished != null)
        {
            OnRankingFinished(result);
        }
    }
}
