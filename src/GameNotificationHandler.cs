/*
 * Keeps a local copy of the server notification record and turns its changes into badge refreshes.
 * Initialize stores the static instance, turns off per-frame updates and sends the first request.
 * The completion handler stores the result, refreshes badges, runs one-time actions and re-enables
 * the component. From then on, Update polls again once more than 7 * 60 units of AMTools.TimeStamp
 * have passed since the last request or response. isLoading stops Initialize and Update from
 * starting a request while one is pending. The other public methods either patch one field of the
 * stored notification and refresh badges, or request the whole record again.
 */
using APIJSON.ACCOUNT.SPONSORSHIP;
using APIJSON.LOADING;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Handle notification about messages, gazette, tcwheel and simulator
/// </summary>
public class GameNotificationHandler : MonoBehaviour
{
    public NewsUpdater newsUpdater;
    /// <summary>
    /// Time of the last request, response or timer restart, in AMTools.TimeStamp units; Update
    /// measures the poll interval against it.
    /// </summary>
    private int timeRequest;

    [HideInInspector]
    public Notification notification;
    public static GameNotificationHandler instance;
    [HideInInspector]
    public bool isLoading;
    public bool isLoaded = false;
    /// <summary>
    /// True while a request started by Update is pending; the completion handler reads it to skip
    /// the word-of-the-day setup for polls.
    /// </summary>
    bool fromUpdate = false;

    public void Initialize()
    {
        instance = this;
        // Update stays off until the first successful response sets enabled back to true, so no
        // poll overlaps the initial request.
        enabled = false;

        if (isLoading)
            return;

        isLoading = true;
        fromUpdate = false;
        RequestNotification();
    }

    public void RefreshMessages()
    {
        // The handler is attached before the request is sent and detaches itself after one reply.
        AM.API.Messages.OnHasUnreadMessagesRequestFinished += Messages_OnHasUnreadMessagesRequestFinished;

        AM.API.Messages.HasUnreadMessages();
    }

    private void Messages_OnHasUnreadMessagesRequestFinished(SimpleJSON.JSONNode json)
    {
        notification.messages.unread = json["messages"]["unread"].AsInt;
        BadgesManager.RefreshBadges();
        AM.API.Messages.OnHasUnreadMessagesRequestFinished -= Messages_OnHasUnreadMessagesRequestFinished;
    }

    public void RefreshAlliance()
    {
        AM.API.Alliance.OnAllianceUnreadCounted += Alliance_OnAllianceUnreadCounted;

        AM.API.Alliance.CountUnreadMessage();
    }

    public void RefreshTCWheel()
    {
        RequestNotification();
    }

    private void Alliance_OnAllianceUnreadCounted(APIJSON.ALLIANCE.UnreadResult unreadResult)
    {
        notification.news.count = unreadResult.news.count;
        BadgesManager.RefreshBadges();
        AM.API.Alliance.OnAllianceUnreadCounted -= Alliance_OnAllianceUnreadCounted;
    }

    public void RefreshBob()
    {
        RequestNotification();
    }

    private void OnEnable()
    {
        // Requests a fresh notification whenever the component is enabled while the scene loader
        // carries a "from" parameter.
        if (SceneLoader.LoadingParameters["from"] != null)
        {
            RequestNotification();
        }
    }

    private void Update()
    {
        // Example: with timeRequest at 1000 and a current timestamp of 1421, the gap of 421 is
        // above 420, so a poll is due.
        if (AMTools.TimeStamp() - timeRequest > 7 * 60)
        {
            if (!isLoading && !API_AM_Info.IsInTuto)
            {
                isLoading = true;
                fromUpdate = true;
                RequestNotification();
            }
            else
            {
                // While a request is pending or the tutorial runs, the timer restarts, so the next
                // attempt waits another full interval.
                timeRequest = AMTools.TimeStamp();
            }
        }
    }

    private void RequestNotification()
    {
        isLoaded = false;
        timeRequest = AMTools.TimeStamp();
        // Removing before adding leaves one subscription even if several requests are sent before
        // a reply arrives.
        AM.API.Loading.OnNotificationRequestFinished -= OnNotificationFinishedHandler;
        AM.API.Loading.OnNotificationRequestFinished += OnNotificationFinishedHandler;
        AM.API.Loading.RequestNotification();
    }

    private void OnNotificationFinishedHandler(Notification notification)
    {
        // A status of 0 counts as a failed answer; the stored notification, isLoading and isLoaded
        // then stay as they were.
        AM.API.Loading.OnNotificationRequestFinished -= OnNotificationFinishedHandler;
        if (notification.status == 0)
            return;

        this.notification = notification;
        // The poll interval is counted from the response, not from when the request was sent.
        timeRequest = AMTools.TimeStamp();

        BadgesManager.RefreshBadges();

        if (OriginManager.OriginParameter.Contains("amPainterLogin"))
        {
            OriginManager.OriginParameter = ""; // Reset parameter so it only open once
            ExternalAppDeepLinkingManager.Instance.OpenPainter();
        }

        if (!fromUpdate)
            WordOfTheDayReconnectionPopup.Instance.InitializeWordOfTheDayList(notification.wordOfTheDay);

        // Enables Update, which starts the periodic polling.
        enabled = true;

        if (notification.gift != null && notification.gift.availability)
            ObjectiveManager.WelcomeGiftId = notification.gift.giftProfile.id;

        News news = notification.sponsorship.sponsorshipStatus.news;

        // The sponsorship reward popup appears only when the server reports at least one new
        // sponsee.
        if (news != null && news.countNewSponsees > 0)
            RewardPopupManager.ShowSponsorshipNewsRewardPopup(news);

        // These flags are cleared only at the end, so Update and Initialize cannot start another
        // request while this response is being applied.
        isLoading = false;
        isLoaded = true;
        fromUpdate = false;
    }

    public void DisableFreeBob()
    {
        notification.bobIsFree = false;
        BadgesManager.RefreshBadges();
    }

    public void UpdateMessagesHandler(int count)
    {
        notification.messages.unread = count;
        BadgesManager.RefreshBadges();
    }

    /// <summary>
    /// AllMessagesRead and AllGazetteReaded do not refresh badges themselves, so a single refresh
    /// follows both of them.
    /// </summary>
    public void Reset()
    {
        AllMessagesRead();
        AllGazetteReaded();
        BadgesManager.RefreshBadges();
    }

    /// <summary>
    /// when open Aliance messages
    /// </summary>
    /// <param name="number">number of news</param>
    public void AlliancesMessagesUnreadLeft(int number)
    {
        notification.news.count = number;
        BadgesManager.RefreshBadges();
    }

    /// <summary>
    /// Reset unread message
    /// </summary>
    public void AllMessagesRead()
    {
        notification.messages.unread = 0;
    }

    /// <summary>
    /// Reset has new article
    /// </summary>
    public void AllGazetteReaded()
    {
        notification.gazette.hasAtLeastOneNewArticle = false;
    }

    public void SetCockpitAllowedToPlay(bool allowToPlay)
    {
        notification.cockpitASous.isAllowToPlay = allowToPlay;
        BadgesManager.RefreshBadges();
    }

    public void UpdateCockpitLeftGame(int nbLeftGame)
    {
        notification.cockpitASous.nbRemainingGames = nbLeftGame;
        BadgesManager.RefreshBadges();
    }

    public void RefreshGiftInWorkshop()
    {
        RequestNotification();
    }
}
