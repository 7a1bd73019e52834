/*
 * Tracks agenda objectives through a single live instance. It listens for agenda list responses to
 * record whether a guided tour is running, how many objectives remain and which one to
 * auto-expand, then notifies listeners through OnObjectiveListUpdated. CheckForAchievements
 * handles server messages reporting finished objectives: it sends analytics, queues up to three
 * achievements, may end the current guided tour, requests a fresh agenda list and starts a
 * coroutine showing one reward popup per queued achievement. Static helpers map API reward types
 * to display currencies or company bonus keys and icons. Static members that use Instance need
 * Start to have run first.
 */
using APIJSON.AGENDA;
using APIJSON.GLOBAL;
// using GameEventsManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
// using static Helper;
using static GuidedTourManager;
using I2.Loc;
// using GameJsonEnums;
// using static AMDataSender.Reporting;
using Objective = APIJSON.GLOBAL.Objective;

public class ObjectiveManager : MonoBehaviour
{
    public delegate void OnObjectiveListUpdatedHandler(Agenda[] agenda);
    public static event OnObjectiveListUpdatedHandler OnObjectiveListUpdated;

    void ObjectiveListUpdated(Agenda[] agenda)
    {
        if (OnObjectiveListUpdated != null)
            OnObjectiveListUpdated(agenda);
    }

    [SerializeField]
    private NoGuidedTourId _noGuidedTourId;
    private List<string> _noGuidedTourIds ;

    private List<Achievement> _achievements = new List<Achievement>();

    static int _remainingObjectivesCount;
    public static int RemainingObjectivesCount { get { return _remainingObjectivesCount; } }

    static int _currentAgendaId;

    public static ObjectiveManager Instance { get; private set; }
    public static string NeedToShowDetailsGuidedTourId { get; private set; }

    public static bool InGuidedTour { get; private set; }

    public static int WelcomeGiftId { get; set; }

    /// <summary>
    /// True while at least one reward popup is still queued; entries leave only when a popup's
    /// callback removes them.
    /// </summary>
    public static bool AreAchievementsComing => Instance != null && Instance._achievements.Count > 0;


    /// <summary>
    /// A second copy destroys its own GameObject and keeps the first instance.
    /// </summary>
    void Start()
    {
        if (Instance != null && Instance != this)
            Destroy(gameObject);
        else
            Instance = this;

        _noGuidedTourIds = _noGuidedTourId.NoGuidedTourIds;

        AM.API.Agenda.OnAgendaObjectiveListRequestFinished += OnAgendaObjectiveListRequestFinished;
    }


    public void OnAgendaObjectiveListRequestFinished(Agenda[] agenda)
    {
        // Only the first agenda is read; a null achievement list leaves every static value
        // unchanged and raises no event.
        Agenda firstAgenda = agenda[0];

        if (firstAgenda.achievementList == null)
            return;

        InGuidedTour = firstAgenda.isTuto;
        _currentAgendaId = firstAgenda.agendaId;

        Achievement[] achievements = firstAgenda.achievementList;

        // During a guided tour this counts incomplete achievements; otherwise it is 0.
        _remainingObjectivesCount = InGuidedTour ? achievements.Count(ac => !ac.isCompleted) : 0;
        // Null when every achievement is complete, so no row auto-expands.
        NeedToShowDetailsGuidedTourId = achievements.FirstOrDefault(objective => !objective.isCompleted)?.appName;

        BadgesManager.RefreshBadges();
        ObjectiveListUpdated(agenda);
    }


    public static void CheckForAchievements(BaseMessage objectiveResult)
    {
        // Status 0 or an empty objective list means nothing was finished.
        if (objectiveResult.status == 0 || AMTools.IsNullEmpty(objectiveResult.objective))
            return;
        
        // Decremented once per message whatever the objective count, e.g. going from 1 to 0 fires
        // the page-completed event. The list request below recomputes it.
        _remainingObjectivesCount--;

        foreach (Objective objective in objectiveResult.objective)
        {
            if (!AMTools.IsNullEmpty(objective.appName))
                TrackGuidedTourObjectiveFinished(objective);
        }

        if (_remainingObjectivesCount == 0)
            AMTools.AnalyticsTrackEvent($"agenda_page_{_currentAgendaId}_completed");

        foreach (Objective objective in objectiveResult.objective)
        {
            // The queue is capped at three pending achievements; further ones get no popup.
            if (Instance._achievements.Count < 3)
                Instance._achievements.Add(new Achievement(objective));
            
            if (GuidedTourManager.Instance && GuidedTourManager.Instance.InProgress && string.Equals(objective.appName, GuidedTourManager.Instance.CurrentGuidedTour.ObjectiveId))
                GuidedTourManager.EndGuidedTour();
        }

        BadgesManager.RefreshBadges();

        AM.API.Agenda.RequestAgendaObjectiveList();

        // The PlayerPrefs flag limits this analytics event to the first call that reaches it while
        // the key exists.
        if (!PlayerPrefs.HasKey("EndedAtLeastOneMission"))
        {
            AMTools.AnalyticsTrackEvent("step24_end_mission");
            PlayerPrefs.SetInt("EndedAtLeastOneMission", 1);
        }

        Instance.StartCoroutine(Instance.ShowObjectiveReward());
    }


    IEnumerator ShowObjectiveReward()
    {
        // Iterates a snapshot, since popup callbacks remove entries from the live list.
        Achievement[] ach = _achievements.ToArray();

        for (int i = 0; i < ach.Length; i++)
        {
            // Before each popup, waits a frame and then until no micro popup is open and the
            // reward popup manager is available.
            yield return null;
            while (MicroPopup.IsMicroPopupOpen || !RewardPopupManager.IsAvailable) yield return null;

            // Copied to a local so each callback removes its own entry.
            var achievement = ach[i];
            RewardPopupManager.ShowObjectiveCompletedRewardPopup(achievement, () =>
            {
                RemoveAchievement(achievement);
            });
        }
    }


    void RemoveAchievement(Achievement achievement)
    {
        _achievements.Remove(achievement);
    }


    public static string GetAMCurrencyFromApiCurrency(string apiCurrency)
    {
        switch (apiCurrency)
        {
            case "dollar":
                return ":dollars:";
            case "researchDollar":
                return ":rdollars:";
            case "amcoin":
                return ":amc:";
            case "caracShort":
            case "caracFirst":
            case "caracLong":
            case "caracEco":
                return "";
            case "amplusMonthly":
            case "collectionAircraft":
                return "Duration/AMPlusDaysCount".GetTermTranslation();
            default:
                // Any unlisted type throws, which aborts the caller's reward display.
                throw new Exception("The API returned an unknown apiCurrency as reward for the agenda: "+apiCurrency);
        }
    }


    /// <summary>
    /// Returns a localization key and sprite name for the four carac types, and (null, null)
    /// otherwise; callers test the first item to choose bonus display.
    /// </summary>
    public static (string, string) GetRewardCompanyBonus(string apiCurrency)
    {
        switch (apiCurrency)
        {
            case "caracShort":
                return ("StaffCaract/PricesAttractiveness", "Picto_AttractTarifs");
            case "caracFirst":
                return ("StaffCaract/Safety", "Picto_Securite");
            case "caracLong":
                return ("StaffCaract/Distraction", "Picto_Distraction");
            case "caracEco":
                return ("StaffCaract/Punctuality", "Picto_Ponctualite");
            default:
                return (null, null);
        }
    }

    public static bool ObjectiveHasNoGuidedTour(Achievement objective)
    {
        // Matches appName against ids taken from the serialized NoGuidedTourId component in Start.
        return Instance._noGuidedTourIds.Exists(id => id == objective.appName);
    }


    static void TrackGuidedTourObjectiveFinished(Objective objective)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "objectiveId", objective.stepListId },
            { "appName", objective.appName },
        };

        AMTools.AnalyticsTrackEvent("guidedTour_objective_completed", null, parameters);
    }
}
