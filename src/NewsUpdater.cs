/*
 * Loads the day's news when the object is enabled and, once any cloud animation has finished,
 * decides what to show at startup. OnEnable subscribes OnFinish to the news event and fires the
 * request. OnFinish hands the result to a coroutine that waits for the animation, then either
 * opens a promo panel or a text notification. It then checks three PlayerPrefs timestamps in a
 * fixed order. At most one of those checks acts per run, because each stops the coroutine once it
 * fires.
 */
using UnityEngine;
using System.Collections;
using static AM; // AM is the API root class
using APIJSON.ALERTS;
using System;

public class NewsUpdater : MonoBehaviour
{
    private int timeRequest;
    public UIScrollView scrollView;
    public GameObject promoPrefab;
    public UITweener tweenScale;
    bool opened;
    public DayNotif dayNotif;

    void OnEnable()
    {
        this.timeRequest = AMTools.TimeStamp();
        // The handler is removed before it is added, so enabling the object again does not attach
        // OnFinish twice and run the routine twice for one result.
        AM.API.Alerts.OnNewsRequestFinished -= this.OnFinish;
        AM.API.Alerts.OnNewsRequestFinished += this.OnFinish;
        Debug.Log("REQUEST NEWS RIGHT NOW");
        AM.API.Alerts.RequestNews();
    }

    void OnDestroy()
    {
        AM.API.Alerts.OnNewsRequestFinished -= this.OnFinish;
    }

    void OnFinish(NewsResult newsResult)
    {
        StartCoroutine(IsFinishedRoutine(newsResult));
    }

    IEnumerator IsFinishedRoutine(NewsResult newsResult)
    {
        // Polls once per frame until the cloud animation stops, so nothing opens while the screen
        // is still animating.
        while (NuageManager.instance.nuageAnimationInProgress)
        {
            yield return null;
        }

        // The routine can resume frames later, after this object has been destroyed. Unity's
        // overloaded null check catches that case and skips all work.
        if (this != null)
        {
            if (!API_AM_Info._isInTuto)
            {
                Debug.Log(newsResult.ToString());

                // These three keys are seeded with the current time on the first run. Every HasKey
                // check further down is therefore already true when it is reached.
                if (!PlayerPrefs.HasKey("lastMiniGameLaunched"))
                {
                    PlayerPrefs.SetString("lastMiniGameLaunched", DateTime.Now.ToString());
                }

                if (!PlayerPrefs.HasKey("lastGazetteLaunched"))
                {
                    PlayerPrefs.SetString("lastGazetteLaunched", DateTime.Now.ToString());
                }

                if (!PlayerPrefs.HasKey("lastCASLaunched"))
                {
                    PlayerPrefs.SetString("lastCASLaunched", DateTime.Now.ToString());
                }

                // OPEN PROMO PANEL
                if (newsResult.wordOfTheDay != null && !string.IsNullOrEmpty(newsResult.wordOfTheDay.image) && string.IsNullOrEmpty(OriginManager.OriginParameter))
                {
                    GameObject promoPanel = NGUITools.AddChild(this.transform.Find("Camera").gameObject, promoPrefab);
                    promoPanel.GetComponent<PromoGestion>().Init(newsResult.wordOfTheDay);
                    yield break;
                }
                else if (newsResult.wordOfTheDay != null && !string.IsNullOrEmpty(newsResult.wordOfTheDay.message))
                {
                    this.dayNotif.OpenNotif(string.Empty, newsResult.wordOfTheDay.message, newsResult.wordOfTheDay.link);
                }

                if (PlayerPrefs.HasKey("lastMiniGameLaunched"))
                {
                    DateTime lastPlayed = DateTime.Parse(PlayerPrefs.GetString("lastMiniGameLaunched"));
                    // For example, with a stored time three days old, TotalDays is about 3, which
                    // is more than 2. The stamp is reset to now and the routine stops, so the
                    // gazette and CAS checks wait until a later run.
                    if ((DateTime.Now - lastPlayed).TotalDays > 2)
                    {
                        PlayerPrefs.SetString("lastMiniGameLaunched", DateTime.Now.ToString());
                        yield break;
                    }
                }

                // The gazette and CAS checks act at most once ever. Their Displayed flag is set
                // when they fire, and the flag is never cleared here.
                if (PlayerPrefs.HasKey("lastGazetteLaunched") && !PlayerPrefs.HasKey("MDJGazetteDisplayed"))
                {
                    DateTime lastPlayed = DateTime.Parse(PlayerPrefs.GetString("lastGazetteLaunched"));
                    if ((DateTime.Now - lastPlayed).TotalDays > 4)
                    {
                        PlayerPrefs.SetString("lastGazetteLaunched", DateTime.Now.ToString());
                        PlayerPrefs.SetString("MDJGazetteDisplayed", "true");
                        yield break;
                    }
                }

                if (PlayerPrefs.HasKey("lastCASLaunched") && !PlayerPrefs.HasKey("MDJCASDisplayed"))
                {
                    DateTime lastPlayed = DateTime.Parse(PlayerPrefs.GetString("lastCASLaunched"));
                    if ((DateTime.Now - lastPlayed).TotalDays > 5)
                    {
                        PlayerPrefs.SetString("lastCASLaunched", DateTime.Now.ToString());
                        PlayerPrefs.SetString("MDJCASDisplayed", "true");
                        yield break;
                    }
                }
            }
        }

        yield break;
    }
}
