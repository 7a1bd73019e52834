/*
 * Asks the game server whether the player may play the minigame and fetches a minigame result,
 * reporting each through an event. CheckMinigameAvailable and RequestMinigame each forward to a
 * routine that builds a token-checked URL and sends it through API_Request with no parameters. The
 * handlers parse the reply and raise OnMinigameAvaible or OnMinigameRequested when someone has
 * subscribed. Neither handler refreshes the token or retries.
 */
using APIWebRequest = API_Response; // the newer name of the response
using SimpleJSON;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class API_AM_MINIGAME : MonoBehaviour {

    #region Delegates

    public delegate void OnMinigameAvailableHandler(bool available);
    public delegate void OnMinigameRequestedHandler(JSONNode node);

    #endregion
    #region Events

    public event OnMinigameAvailableHandler OnMinigameAvaible;
    public event OnMinigameRequestedHandler OnMinigameRequested;

    #endregion

    public void RequestMinigame()
    {
        RequestMinigameRoutine();
    }

    private void CheckMinigameAvailableRoutine()
    {
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/minigame/available?access_token=");

        Debug.Log("MinigameAvailable:" + url);

        var www = new API_Request(UnityWebRequest.Get(url), this, HandleCheckMinigameAvailableDelegate, null);
    }

    private void HandleCheckMinigameAvailableDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == APIWebRequest.State.SUCCESS)
        {
            JSONNode resultNode = JSON.Parse(response.responseMessage);

            // Only status 1 means available; any other status, like a failed request, reports
            // false, so listeners get an answer on every path.
            if (resultNode["status"].AsInt == 1)
            {
                MinigameAvailable(true);
            }
            else
            {
                MinigameAvailable(false);
            }
        }
        else
        {
            // A transport failure reaches listeners as unavailable and is not passed to
            // AM.RequestFailed.
            MinigameAvailable(false);
        }
    }

    private void MinigameAvailable(bool available)
    {
        if (OnMinigameAvaible != null)
        {
            OnMinigameAvaible(available);
        }
    }

    public void CheckMinigameAvailable()
    {
        CheckMinigameAvailableRoutine();
    }

    private void RequestMinigameRoutine()
    {
        // The path ends with API_AM_Info.VERSION_CODE where the other requests put an action name.
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/minigame/" + API_AM_Info.VERSION_CODE + "?access_token=");

        Debug.Log("RequestMinigame:" + url);

        var www = new API_Request(UnityWebRequest.Get(url), this, HandleMinigameDelegate, null);
    }

    private void HandleMinigameDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == APIWebRequest.State.SUCCESS)
        {
            JSONNode resultNode = JSON.Parse(response.responseMessage);
            Debug.Log(resultNode);

            MinigameRequested(resultNode);
            // The analytics event name carries the result code, so a code of 5 gives
            // "MinigameGain:5"; -1 is sent as the duration because none is measured.
            AM.SendEvent("MinigameGain:" + resultNode["result"]["code"].Value, -1);
        }
        else
        {
            // The error body is parsed only to be logged; listeners receive no event on failure.
            JSONNode n = JSON.Parse(response.responseMessage);
            Debug.Log(n);
            Debug.Log("Error in RequestMinigameRoutine:" + response.responseMessage);
            AM.RequestFailed("RequestMinigameRoutine", response.responseMessage, null);
        }
    }

    private void MinigameRequested(JSONNode node)
    {
        if (OnMinigameRequested != null)
        {
            OnMinigameRequested(node);
        }
    }
}
