/*
 * Tests whether the game server can be reached by fetching its ping endpoint, recording how long
 * each attempt took and setting API_AM_Info.internetReachable. CheckInternet starts the check as a
 * coroutine and returns it so callers can yield on it. GetMeanPingTime averages the durations kept
 * in a static list that every instance shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Manage all HTTP requests made in the game and relative to the Network

public class API_AM_NETWORK : MonoBehaviour
{
    private static List<float> pingTimes = new List<float>();

    private IEnumerator CheckInternetRoutine()
    {
        float time = Time.time;

        string url = string.Empty;

        // Once a user is authenticated, the main API is pinged; before that the authentication
        // server is pinged.
        if (APIJSON.USER.AuthenticatedUser.Instance != null)
            url += API_AM_Info.BASE_URL + "/ping";
        else
            url += API_AM_Info.AUTHENTIFICATION_URL + "/ping";

        Debug.Log("Checking Internet");

        using (WWW www = new WWW(url))
        {
            yield return www;

            // Trimming before adding keeps at most four samples: with four stored, one is removed
            // and the new one brings the count back to four.
            if (pingTimes.Count > 3)
            {
                pingTimes.RemoveAt(0);
            }

            // The duration is recorded even when the request failed, so failed attempts count
            // toward the mean.
            pingTimes.Add(Time.time - time);

            if (!String.IsNullOrEmpty(www.error))
            {
                AM.API.User.BadConnection();
                API_AM_Info.internetReachable = false;
                Debug.Log("No Internet");
            }
            else
            {
                API_AM_Info.internetReachable = true;
                Debug.Log("Internet");
            }
        }
    }

    public Coroutine CheckInternet(bool beforeRequest = false)
    {
        return StartCoroutine(CheckInternetRoutine());
    }

    public static float GetMeanPingTime()
    {
        float mean = 0;

        for (int i = 0; i < pingTimes.Count; i++)
        {
            mean += pingTimes[i];
        }

        // With no samples this is 0 divided by 0, which for float gives NaN.
        return mean / pingTimes.Count;
    }
}
