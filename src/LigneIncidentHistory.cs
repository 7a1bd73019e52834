/*
 * Shows one line's maintenance incidents for a single in-game day, fetched page by page from the
 * API into a tweened panel. Opening starts at yesterday, page 1; the day buttons shift the date
 * and reload, pulling the list down past a threshold reloads page 1, and pulling past the end
 * fetches the next page. Every request subscribes the result handler, which appends entries,
 * toggles the empty label, unsubscribes itself, removes the loader and stores the page count. The
 * loader field doubles as a busy flag: a non-null loader blocks day changes and next-page fetches.
 */
using System;
using UnityEngine;
using DG.Tweening;
// using API_SERVICES; (no such namespace in this version)
using APIJSON.LINE;
using APIJSON.MAINTENANCE;
using APIJSON.USER;
using I2.Loc;
using System.Globalization;

public class LigneIncidentHistory : MonoBehaviour
{
    public TweenScale TweenIncidentHistory;
    public UIGrid GridIncidentHistory;
    public UIScrollView ScrollIncidentHistory;
    public GameObject PrefabIncidentHistory;
    public SpringPanel SpringPanelHistory;
    public GameObject LoaderPrefab;
    public UILabel HistoryTitleLabel;
    public GameObject NextDayButton;
    public GameObject PreviousDayButton;
    public GameObject EmptyListLabel;

    private LoadingIndicator loader;
    private int currentPage;
    private int pageCount;
    private LineProfile currentLine;
    private DateTime date;
    /// <summary>
    /// The setter rebuilds the header on every change; ProcessHeader reads currentLine, so the line
    /// must be set before the first assignment.
    /// </summary>
    private DateTime CurrentDateTime
    {
        get
        {
            return date;
        }
        set
        {
            date = value;
            ProcessHeader();
        }
    }

    public void OpenIncidentHistory(LineProfile lineProfile)
    {
        currentLine = lineProfile;
        TweenIncidentHistory.PlayForward();

        currentPage = 1;
        CurrentDateTime = AuthenticatedUser.Instance.GetInGameDateTime().AddDays(-1);

        EmptyListLabel.SetActive(false);

        ScrollIncidentHistory.ResetPosition();
        AM.API.Maintenance.GetIncidentsHistory(currentPage, currentLine.id, CurrentDateTime);

        if (loader == null)
            loader = AMTools.SpawnLoadingPrefab(LoaderPrefab, gameObject, 1f, 11000);
        // Remove then add keeps a single drag handler even when the history is opened repeatedly.
        ScrollIncidentHistory.onDragFinished -= OnDragFinished;
        ScrollIncidentHistory.onDragFinished += OnDragFinished;
        AM.API.Maintenance.OnIncidentsLoaded += AM_API_Maintenance_OnIncidentsLoaded;
    }
    
    public void CloseHistory()
    {
        TweenIncidentHistory.PlayReverse();
        // Clears the entries but leaves the API and drag subscriptions in place.
        NGUITools.DestroyChildren(GridIncidentHistory.transform);
    }

    void OnDragFinished()
    {
        // Acts only while the spring panel is pulling the list back, i.e. after an overscroll.
        if (SpringPanelHistory.enabled)
        {
            if (SpringPanelHistory.target.y > ScrollIncidentHistory.transform.localPosition.y)
            {
                // Pull-to-refresh threshold: 100 units on HD, 50 otherwise; on non-HD a target of
                // 0 with position -70 gives 70 > 50 and reloads page 1.
                if (SpringPanelHistory.target.y - ScrollIncidentHistory.transform.localPosition.y > (AMTools.IsHd ? 100 : 50))
                {

                    currentPage = 1;
                    NGUITools.DestroyChildren(GridIncidentHistory.transform);
                    SpringPanelHistory.enabled = false;
                    if (loader == null)
                        loader = AMTools.SpawnLoadingPrefab(LoaderPrefab, gameObject, 1f, 11000);
                    // Moves the scroll view back by its own offset, returning it to the origin.
                    ScrollIncidentHistory.MoveRelative(-ScrollIncidentHistory.transform.localPosition);
                    AM.API.Maintenance.OnIncidentsLoaded += AM_API_Maintenance_OnIncidentsLoaded;
                    AM.API.Maintenance.GetIncidentsHistory(currentPage, currentLine.id, CurrentDateTime);
                }
            }


            // Overscroll at the bottom fetches the next page only when idle and more pages exist;
            // page 2 of 3 requests page 3.
            if (SpringPanelHistory.target.y < ScrollIncidentHistory.transform.localPosition.y && loader == null && currentPage < pageCount)
            {
                currentPage++;
                AM.API.Maintenance.OnIncidentsLoaded += AM_API_Maintenance_OnIncidentsLoaded;
                AM.API.Maintenance.GetIncidentsHistory(currentPage, currentLine.id, CurrentDateTime);
                SpringPanelHistory.enabled = false;
                if (loader == null)
                    loader = AMTools.SpawnLoadingPrefab(LoaderPrefab, gameObject, 1f, 11000);
            }
        }
    }

    /// <summary>
    /// Appends to the grid without clearing it; callers clear children before any page-1 request.
    /// </summary>
    void AM_API_Maintenance_OnIncidentsLoaded(IncidentHistoryResult incidentHistoryResult)
    {
        for (int i = 0; i < incidentHistoryResult.maintenanceIncidents.Length; i++)
        {
            NGUITools.AddChild(GridIncidentHistory.gameObject, PrefabIncidentHistory).GetComponent<LineIncidentEntry>().Set(incidentHistoryResult.maintenanceIncidents[i]);
        }

        // The empty label reflects only this response's count.
        if (incidentHistoryResult.maintenanceIncidents.Length == 0)
        {
            EmptyListLabel.SetActive(true);
        }
        else
        {
            EmptyListLabel.SetActive(false);
        }

        GridIncidentHistory.Reposition();

        AM.API.Maintenance.OnIncidentsLoaded -= AM_API_Maintenance_OnIncidentsLoaded;
        if (loader != null)
            AMTools.DestroyIndicator(loader.transform.parent.gameObject);

        // Stored for the next-page check in OnDragFinished.
        pageCount = incidentHistoryResult.paging.pageCount;
    }

    public void GoToNextDay()
    {
        // Ignored while a request is still loading.
        if(loader == null)
        {
            CurrentDateTime = CurrentDateTime.AddDays(1);
            Reload();
        }
    }

    public void GoToPreviousDay()
    {
        if(loader == null)
        {
            CurrentDateTime = CurrentDateTime.AddDays(-1);
            Reload();
        }
    }

    private void Reload()
    {
        if (loader == null)
            loader = AMTools.SpawnLoadingPrefab(LoaderPrefab, gameObject, 1f, 11000);

        EmptyListLabel.SetActive(false);

        NGUITools.DestroyChildren(GridIncidentHistory.transform);

        currentPage = 1;
        ScrollIncidentHistory.ResetPosition();
        AM.API.Maintenance.OnIncidentsLoaded += AM_API_Maintenance_OnIncidentsLoaded;
        AM.API.Maintenance.GetIncidentsHistory(currentPage, currentLine.id, CurrentDateTime);
    }

    void ProcessHeader()
    {
        // Fills the #LINE# and #DATE# placeholders; "d" is the short date pattern in the user's
        // language culture.
        HistoryTitleLabel.text = LocalizationManager.GetTranslation("Popup/PopupListeLignes/IncidentPopup/Title").Replace("#LINE#", currentLine.name)
                                                    .Replace("#DATE#", CurrentDateTime.ToString("d", CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference())));

        // Hides the next-day button on the current in-game day, comparing day of year only.
        if (AuthenticatedUser.Instance.GetInGameDateTime().DayOfYear == CurrentDateTime.DayOfYear)
            NextDayButton.SetActive(false);
        else
            NextDayButton.SetActive(true);

        // The buttons show the dates they lead to, with arrow markers on the outer side.
        NextDayButton.GetComponentInChildren<UILabel>().text = ("> " + CurrentDateTime.AddDays(1).ToString("d", CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference())));
        PreviousDayButton.GetComponentInChildren<UILabel>().text = CurrentDateTime.AddDays(-1).ToString("d", CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference())) + " <";
    }
}
