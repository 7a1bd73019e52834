/*
 * Sends the current player's gazette requests and turns the replies into events. It can fetch the
 * article list, post a reaction choice or fetch one article by id. Each public method calls a
 * private routine that builds a player-scoped URL through CheckAccessToken. The routine hands that
 * URL to API_Request with a handler, and sometimes with a Hashtable that comes back to the handler
 * as passedParams. On success a handler parses the JSON, raises its event and sends an analytics
 * event. On an unauthorized reply it refreshes the user and calls the public method again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class API_AM_GAZETTE : MonoBehaviour
{

	public delegate void OnGazetteArticlesRequestFinishedHandler(APIJSON.GAZETTE.GazetteRequest gazetteRequest);
	public event OnGazetteArticlesRequestFinishedHandler OnGazetteArticlesRequestFinished;
	public delegate void OnGazetteReactionChoiceRequestFinishedHandler();
	public event OnGazetteReactionChoiceRequestFinishedHandler OnGazetteReactionChoiceRequestFinished;
	public delegate void OnGazetteNewArticlesRequestFinishedHandler(APIJSON.GAZETTE.ArticleRequest articleRequest);
	public event OnGazetteNewArticlesRequestFinishedHandler OnGazetteNewArticlesRequestFinished;
	public delegate void OnGazetteNewArticlesRequestFailedHandler(string error);
	public event OnGazetteNewArticlesRequestFailedHandler OnGazetteNewArticlesRequestFailed;

	public void RequestGazetteArticles()
	{
		RequestGazetteArticlesRoutine();
	}

	private void RequestGazetteArticlesRoutine()
	{
		// The URL ends in "access_token=", and whatever CheckAccessToken returns is the URL that
		// gets requested.
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/gazette?access_token=");
        // No params Hashtable is passed, because the retry after a refresh needs no arguments.
        API_Request req = new API_Request(UnityWebRequest.Get(url), this, HandleGazetteArticlesDelegate);
    }

	private void HandleGazetteArticlesDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.States.Success)
		{
			Debug.Log(response.responseMessage);
			APIJSON.GAZETTE.GazetteRequest gazetteRequest = JsonUtility.FromJson<APIJSON.GAZETTE.GazetteRequest>(response.responseMessage);
			GazetteArticlesRequestFinished(gazetteRequest);
			AM.SendEvent("Gazette Articles", -1);
		}
		else
		{
            if (response.isUnauthorized())
            {
                // The retry goes back through RequestGazetteArticles, so a second unauthorized
                // reply would refresh and retry again. The log and the RequestFailed report still
                // run for this failed attempt.
                AM.API.User.Refresh(() => RequestGazetteArticles());
            }
            Debug.Log("Error in RequestGazetteArticlesRoutine:" + response.responseMessage);
            AM.RequestFailed("GazetteArticles", response.responseMessage);
        }
	}

	private void GazetteArticlesRequestFinished(APIJSON.GAZETTE.GazetteRequest gazetteRequest)
	{
		// The event is null when nothing has subscribed, so raising it without this check would
		// throw.
		if (OnGazetteArticlesRequestFinished != null)
		{
			OnGazetteArticlesRequestFinished(gazetteRequest);
		}
	}


	public void GiveGazetteReactionChoice(int reactionID)
	{
		GiveGazetteReactionChoiceRoutine(reactionID);
	}

	private void GiveGazetteReactionChoiceRoutine(int reactionID)
	{
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/gazette/reactionChoice?access_token=");
		Hashtable hash = new Hashtable();
		// This key must match the "reactionId" lookup and int cast in
		// HandleGazetteReactionChoiceDelegate. The same Hashtable becomes the form body and is
		// also passed back as passedParams for the retry.
		hash.Add("reactionId", reactionID);
        API_Request req = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, HandleGazetteReactionChoiceDelegate, hash);
	}

	private void HandleGazetteReactionChoiceDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.States.Success)
		{
			GazetteReactionChoiceRequestFinished();
			AM.SendEvent("Give Gazette Reaction Choice", -1);
		}
		else
		{
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => GiveGazetteReactionChoice((int)passedParams["reactionId"]));
            }
            Debug.Log("Error in GiveGazetteReactionChoiceRoutine:" + response.responseMessage);
            // Unlike the article-list failure, this report includes passedParams, so the reaction
            // id travels with it.
            AM.RequestFailed("GiveGazetteReactionChoice", response.responseMessage, passedParams);
        }
	}

	private void GazetteReactionChoiceRequestFinished()
	{
		if (OnGazetteReactionChoiceRequestFinished != null)
		{
			OnGazetteReactionChoiceRequestFinished();
		}
	}


	public void RequestGazetteNewArticles(int id)
	{
		RequestGazetteNewArticlesRoutine(id);
	}

	private void RequestGazetteNewArticlesRoutine(int id)
	{
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/gazette/article/" + id + "?access_token=");

		Hashtable hash = new Hashtable();
		// The id is already in the URL path. It is kept here only so an unauthorized retry can
		// read it back from passedParams.
		hash.Add("articleId", id);
        API_Request req = new API_Request(UnityWebRequest.Get(url), this, HandleGazetteNewArticleDelegate, hash);
    }

	private void HandleGazetteNewArticleDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.States.Success)
		{
			Debug.Log(response.responseMessage);
			APIJSON.GAZETTE.ArticleRequest articleRequest = JsonUtility.FromJson<APIJSON.GAZETTE.ArticleRequest>(response.responseMessage);
			GazetteNewArticlesRequestFinished(articleRequest);
			// This reuses the same analytics event name as the article-list request.
			AM.SendEvent("Gazette Articles", -1);
		}
		else
		{
            // Only this handler raises a failure event, and it skips that event when a
            // refresh-and-retry is scheduled. Subscribers therefore see failure only for errors
            // that are not unauthorized.
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestGazetteNewArticles((int)passedParams["articleId"]));
            }
            else
            {
                GazetteNewArticlesRequestFailed(response.responseMessage);
            }
			Debug.Log("Error in RequestGazetteNewArticlesRoutine:" + response.responseMessage);
            AM.RequestFailed("GazetteArticles", response.responseMessage);
        }
	}

	private void GazetteNewArticlesRequestFinished(APIJSON.GAZETTE.ArticleRequest articleRequest)
	{
		if (OnGazetteNewArticlesRequestFinished != null)
		{
			OnGazetteNewArticlesRequestFinished(articleRequest);
		}
	}

	private void GazetteNewArticlesRequestFailed(string error)
	{
		if (OnGazetteNewArticlesRequestFailed != null)
		{
			OnGazetteNewArticlesRequestFailed(error);
		}
	}
}
