/*
 * Keeps the player's airline profile in static state and exposes it through accessors that fall
 * back to defaults until a profile is loaded. Awake waits for AM.API to exist, then subscribes the
 * handler to airline info responses. The handler drops responses with status 0 or for another
 * airline. It rebuilds the cached Airline from the response profile plus the loading data dates,
 * then refreshes hubs, the reconnection popup, server time, the home picture and other lists, and
 * raises OnPlayerAirlineUpdated last. A picture chosen before any profile exists is kept in
 * _profilePictureTemp and applied on the next response.
 */
using System;
using System.Collections;
using APIJSON.AIRLINE;
using I2.Loc;
using UnityEngine;

public class AirlineInfo : MonoBehaviour
{
    private static Airline airlineResume;
    public static bool AirlineProfileLoaded { get; private set; }
    public static int Id => airlineResume?.profile.id ?? 0;
    public static bool HasCargo => airlineResume != null && airlineResume.profile.hasCargo;
    public static int RegisterMailGift => airlineResume?.profile.registerMailGift ?? 0;
    public static long StructuralProfit => airlineResume?.profile.structuralProfit ?? 0;

    public static bool ShouldDisplayStartupNotif = true;
    public delegate void OnPlayerAirlineUpdatedHandler(Airline airline);
    public static event OnPlayerAirlineUpdatedHandler OnPlayerAirlineUpdated;
    public delegate void OnServerTimeUpdatedHandler(DateTime dateTime);
    public static event OnServerTimeUpdatedHandler OnServerTimeUpdated;
    
    public static string Username => airlineResume != null ? airlineResume.profile.pseudo : "";
    public static string ProfilePicture => airlineResume != null ? airlineResume.profile.picture : "";
    /// <summary>
    /// Stars and HubCount default to 1, not 0, while no profile is cached.
    /// </summary>
    public static int Stars => airlineResume?.profile.stars ?? 1;
    public static int HubCount => airlineResume?.profile.network.hub.count ?? 1;
    public static RankingsTycoon[] TycoonRankings => airlineResume?.profile.rankingsTycoon ?? null;
    public static DateTime LastServerTime { get; private set; }

    private DateTime lastAirlineCall;
    private DateTime lastBFAUpdate;

    private static string _profilePictureTemp;
    private float lastUpdate;
    /// <summary>
    /// 10 * 60 = 600 seconds of Time.time must pass between refreshes triggered by regaining focus.
    /// </summary>
    private const float reconnectionPopupDelay = 10 * 60f;

    private void ServerTimeUpdated(DateTime dateTime)
    {
        OnServerTimeUpdated?.Invoke(dateTime);
    }
    private void PlayerAirlineUpdated(Airline airline)
    {
        OnPlayerAirlineUpdated?.Invoke(airline);
    }
    public static void SetProfilePicture(int avatar)
    {
        string profilePicture = "avatar" + avatar;

        if (airlineResume == null)
        {
            _profilePictureTemp = profilePicture;
            AirlineInfo.RefreshAirlineInfo();
            return;
        }

        airlineResume.profile.picture = profilePicture;
    }

    private void Awake()
    {
        StartCoroutine(CallWhenAPIIsReady());
    }
    private IEnumerator CallWhenAPIIsReady()
    {
        while (!AM.API) yield return null;

        AM.API.Airline.OnAirlineInfoRequestFinished += AirlineOnAirlineInfoRequestFinished;
    }
    public static void SetHasCargo(bool hasCargo)
    {
        if (airlineResume == null)
            return;
        airlineResume.profile.hasCargo = hasCargo;
    }

    private void OnApplicationFocus(bool focusStatus)
    {
        // lastUpdate starts at 0, so the first focus refresh can only happen once Time.time
        // reaches 600, and only while no popup is open.
        if (focusStatus && airlineResume != null && AMPopupManager.instance.popupOpenList.Count == 0 &&
            Time.time - lastUpdate >= reconnectionPopupDelay)
        {
            lastUpdate = Time.time;
            AM.API.Airline.RequestAirlineInfo(PlayerPrefs.GetString("LastAirlineCall " + API_AM_Info._id_player));
        }            
    }

    public static void ClearInfo()
    {
        airlineResume = null;
    }
    private static bool IsPlayerAirline(Airline airline)
    {
        // Returns true while no profile is cached (Id is 0 whenever airlineResume is null), so the
        // first response is taken as the player's own.
        return Id == 0 || airlineResume == null || airlineResume.profile.id == airline.profile.id;
    }
    private void AirlineOnAirlineInfoRequestFinished(Airline profileMasterNode)
    {
        if (profileMasterNode.status == 0)
            return;

        if (!IsPlayerAirline(profileMasterNode))
            return;

        APIJSON.LOADING.Loading1 loading1 = LoadingHandler.Instance.loading1;
        // The profile comes from the response, but both dates are copied from loading1 rather than
        // from the response.
        airlineResume = new Airline
        {
            profile = profileMasterNode.profile,
            inGameDateTime = loading1.inGameDateTime,
            irlDateTime = loading1.irlDateTime
        };
        
        // loading1's flightsSince replaces the response's only when its flightsBenefSince is not
        // null.
        FlightsSince benefSince = loading1.profile.flightsSince;
        if (benefSince?.flightsBenefSince != null)
        {
            airlineResume.profile.flightsSince = benefSince;
        }

        if (AMTools.IsGuest() && !API_AM_Info.IsInTuto && TutoManager.IsFromTutoEnd)
        {
            HomePopupManager.SubscriptionPopup().Open("");
            if (TutoManager.IsFromTutoEnd)
            {
                FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
            }
        }

        // This local holds the response's in-game time and hides the field of the same name, which
        // UpdateBFAHubs reads.
        DateTime lastAirlineCall = profileMasterNode.GetInGameDateTime();

        AirlineProfileLoaded = true;

        UpdateBFAHubs(profileMasterNode);
        
        // RefreshAirlineInfo(false) clears the flag, and it is set back to true just below, so the
        // popup is skipped for one response only.
        if (!API_AM_Info.IsInTuto && ShouldDisplayStartupNotif)
        {
            OpenLastLoginResume(profileMasterNode);
        }

        // Récupération de l'argent depuis le json
        API_AM_Info._tsActuelle = StructuralProfit;

        if (!AMTools.IsNullEmpty(_profilePictureTemp))
        {
            airlineResume.profile.picture = _profilePictureTemp;
            _profilePictureTemp = "";
        }

        ShouldDisplayStartupNotif = true;

        DateTime currentServerTime = LastServerTime;
        
        // LastServerTime starts as default(DateTime), so the first response always sets it. It
        // also moves back to the response time when the stored value has a later year.
        if (currentServerTime < profileMasterNode.GetInGameDateTime() || currentServerTime.Year > lastAirlineCall.Year)
        {
            LastServerTime = lastAirlineCall;
            ServerTimeUpdated(LastServerTime);
        }

        HomePageProfilePicture.Update(Stars, ProfilePicture);
        
        // These requests go out before the event, so listeners see the updated static state.
        AM.API.WaitingList.RefreshWaitingList();
        AM.API.Agenda.RequestAgendaEndedObjectives();
        PlayerAirlineUpdated(profileMasterNode);
    }

    /// <summary>
    /// Requests all hubs when the response's in-game day of month is greater than the day in the
    /// field lastAirlineCall, or when at least 2 real hours have passed since the last request.
    /// lastBFAUpdate starts at DateTime.MinValue, so the first call always requests.
    /// </summary>
    private void UpdateBFAHubs(Airline profileMasterNode)
    {
        DateTime bfaUpdateTime = lastBFAUpdate;
        DateTime airlineCallTime = lastAirlineCall;
        
        bool tryUpdate = airlineCallTime.Day < profileMasterNode.GetInGameDateTime().Day ||
                         (profileMasterNode.GetIrlDateTime() - bfaUpdateTime).TotalHours >= 2;

        if (!tryUpdate)
            return;

        // The time is stored before the request is sent, so the 2-hour window starts at the
        // request, not at its answer.
        lastBFAUpdate = profileMasterNode.GetIrlDateTime();
        AM.API.Hubs.RequestAllHubsOptimized();
    }

    public static void UpdateHubCount()
    {
        // Expects a cached profile and a loaded hub list. The count becomes the number of loaded
        // hubs.
        airlineResume.profile.network.hub.count = LoadingHandler.Hubs.hubList.Length;
    }

    private void OpenLastLoginResume(Airline airline)
    {
        // Empeche d'ouvrir le popup si des popups sont deja ouvert lors de la connexion au jeu
        if (AMPopupManager.instance.popupOpenList.Count < 1)
        {
            // This stored irl time feeds the day comparison in UpdateBFAHubs and is also saved
            // through AMPlayerPrefs.
            this.lastAirlineCall = airline.irlDateTime.GetDateTime();
            AMPlayerPrefs.SetLastAirlineInfoCall(this.lastAirlineCall);
            WordOfTheDayReconnectionPopup.Instance.InitializeReconnection(airline, GameNotificationHandler.instance.notification.wheelTCGame);
        }
    }
    public static void RefreshAirlineInfo(bool shouldDisplayStartupNotif = false)
    {
        // Fetching airline Information
        AM.API.Airline.RequestAirlineInfo();

        // The flag is set after the request is sent, and the response handler reads it when the
        // answer arrives.
        ShouldDisplayStartupNotif = shouldDisplayStartupNotif;
    }
    public static (string str, bool bol) IsGuest()
    {
        // Reads the first Parametres row whose key is loginSpeed in speed mode, or login
        // otherwise.
        SQLiteDB.ArrayRow loginRow = DatabaseHandler.Database.SelectAllFromTable("Parametres", "key = '" + (API_AM_Info.IsSpeed ? "loginSpeed" : "login") + "'")[0];
        string login = loginRow.FindData("value").ToString();
        bool isGuest = login.Contains("zendaraguest");

        if (!isGuest)
        {
            OneSignal.DeleteTag("Guest");
            SettingsPlayerPrefs.DeleteGuestKey();
        }

        // Counts as a guest when the stored guest key or the login says so, and mail or password
        // is still unchanged. The login string is returned in every case.
        if (SettingsPlayerPrefs.HasGuestKey || isGuest != false)
        {
            if (!SettingsPlayerPrefs.MailChanged || !SettingsPlayerPrefs.PasswordChanged)
            {
                return (login, true);
            }
        }

        return (login, false);
    }
}
