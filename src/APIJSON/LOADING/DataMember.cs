/*
 * Payloads of two loading answers and of the notification poll. Loading1 bundles the tutorial
 * step, flights, airline profile, event list, alerts, card holder status, special events and the
 * airline's line-distance figures. Loading2 adds the agenda and the premium state. Notification
 * gathers unread counts, available gifts and whether each mini-game may be played, all in one
 * answer deriving from BaseMessage.
 */
using System;
using APIJSON.ACCOUNT.SPONSORSHIP;
// using APIJSON.ACCOUNT.WORKSHOP;
using APIJSON.AGENDA;
using APIJSON.ALERTS;
using APIJSON.ALLIANCE;
using APIJSON.EVENT;
using APIJSON.FLIGHT;
using APIJSON.GLOBAL;
using APIJSON.GIFTS;
using APIJSON.MESSAGES;
using APIJSON.USER;
// using File = Global.File;


namespace APIJSON.LOADING
{
    #region Loading 1

    [Serializable]
    public class Loading1 : GLOBAL.BaseMessage
    {
        public WELCOME.Welcome stepTuto;
        public FLIGHT.Flights[] flights;
        public AIRLINE.Profile profile;
        public Event[] list;
        public AlertResult alertProfil;
        public bool rankingTycoon;
        public CardHolderStatus cardHolderStatus;
        public SpecialEvents[] specialEvents;
        public LineDistance lineDistance;
    }

    [Serializable]
    public class LineDistance
    {
        public int airlineTotal;
        public int alertThreshold;
        public int limit;
        /// <summary>
        /// freezeEnabled and canFreezeHubs are separate flags read from their own keys; this class
        /// does not derive one from the other.
        /// </summary>
        public bool freezeEnabled;
        public bool canFreezeHubs;
    }

    [Serializable]
    public class SpecialEvents
    {
        public string label;
        public GLOBAL.DateTime start;
        public GLOBAL.DateTime end;
        public int day;
    }

    [Serializable]
    public class CardHolderStatus
    {
        public bool enabled;
        public int timeRemaining;
        public int timeUntilStart;
    }

    #endregion Loading 1

    #region Loading 2

    [Serializable]
    public class Loading2 : GLOBAL.BaseMessage
    {
        public Agenda[] agenda;
        public Premium premium;
    }

    #endregion Loading2

    #region Notification
    [Serializable]
    public class Notification : GLOBAL.BaseMessage
    {
        public UnreadCount news;
        public MessageUnreadcount messages;
        public WordOfTheDay[] wordOfTheDay;
        /// <summary>
        /// This holds only whether one is free, unlike the CardHolderStatus of Loading1, which also
        /// carries its timings.
        /// </summary>
        public CardHolderFree cardHolder;
        public SponsorshipProfile sponsorship;
        public Gift gift;
        public SHOP.WORKSHOP.WorkshopBonus[] workshopGifts;
        public NewGazette gazette;
        public bool bobIsFree;
        public WheelTCGame wheelTCGame;
        public CockpitASousGame cockpitASous;
    }

    [Serializable]
    public class CardHolderFree
    {
        public bool hasOneFree;
    }

    /// <summary>
    /// NewGazette also derives from BaseMessage, so the gazette part of a Notification carries a
    /// status of its own beside the outer one.
    /// </summary>
    [Serializable]
    public class NewGazette : GLOBAL.BaseMessage
    {
        public bool hasAtLeastOneNewArticle;
    }

    [Serializable]
    public class WheelTCGame
    {
        public bool isAllowToPlay;
        public float multiplierBonus;
        public float[] multiplierList;
    }

    [Serializable]
    public class CockpitASousGame
    {
        public bool isAllowToPlay;
        public bool hasExceptionalEvent;
        public int nbRemainingGames;
    }

    #endregion Notification
}
