/*
 * Shows a paged history of maintenance incidents, optionally filtered by aircraft and line ids
 * passed in a Hashtable. Each page is requested from the maintenance API, and its result arrives
 * through the OnIncidentsLoaded event, whose handler adds one row per incident to the grid. The
 * handler is subscribed for each pending request and removed once a result arrives, and again in
 * Clean. A drag that leaves the spring panel heading right fetches the next page, until the last
 * result's page count is reached.
 */
using UnityEngine;
using Helper;
using System.Collections;
using APIJSON.MAINTENANCE;

public class IncidentsHistoryPopup : AMPopupStandard
{
    #region SerializeField

    [SerializeField]
    private GridWithScrollView _incidentHistoryScrollGridWithScrollView;
    [SerializeField]
    private GameObject _incidentPrefab;
    [SerializeField]
    private GameObject _noIncidentsPrefab;
    #endregion

    private SpringPanel _incidentHistorySpringPanel;
    private UIGrid _incidentHistoryGrid;
    private UIScrollView _incidentHistoryScrollView;
    private const int IncidentFirstPage = 1;
    private int _currentIncidentsPage = 1;
    private int _incidentsPageCount = 0;
    /// <summary>
    /// Both ids stay -1 when the popup gets no value for them, and are passed to the request as is.
    /// </summary>
    private int _aircraftId = -1;
    private int _lineId = -1;

    #region Public Methods

    public override void Init()
    {
        base.Init();
        
        InitIncidentsHistory();
    }

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        if (hash["aircraftId"] != null)
            _aircraftId = (int)hash["aircraftId"];
        if (hash["lineId"] != null)
            _lineId = (int)hash["lineId"];
        InitIncidentsHistory();
    }
    #endregion

    private void InitIncidentsHistory()
    {
        _incidentHistoryGrid = _incidentHistoryScrollGridWithScrollView.G_Grid;
        _incidentHistoryScrollView = _incidentHistoryScrollGridWithScrollView.G_ScrollView;
        _incidentHistorySpringPanel = _incidentHistoryScrollView.GetComponent<SpringPanel>();
        _incidentHistoryScrollView.onDragFinished += new UIScrollView.OnDragNotification(OnDragFinished);

        // RequestIncidents is registered as the retry action, so a retry re-requests the current
        // page.
        SetRetryAction(RequestIncidents);

        RequestIncidents();
    }

    private void RequestIncidents()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Maintenance.GetIncidentsHistory(_currentIncidentsPage, _lineId, default(System.Nullable<System.DateTime>), _aircraftId);

        AM.API.Maintenance.OnIncidentsLoaded += new API_AM_MAINTENANCE.OnIncidentsLoadedHandler(Maintenance_OnIncidentsLoaded);
    }

    private void Maintenance_OnIncidentsLoaded(APIJSON.MAINTENANCE.IncidentHistoryResult incidentHistoryResult)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);

        // Removed before the result is checked so each request gets one callback; every new
        // request subscribes again.
        AM.API.Maintenance.OnIncidentsLoaded -= Maintenance_OnIncidentsLoaded;
        // A status of 0 shows the server error and closes this popup when the error popup closes.
        if (incidentHistoryResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(incidentHistoryResult);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }
        _incidentsPageCount = incidentHistoryResult.paging.pageCount;

        AM.API.Agenda.RequestAgendaEndedObjectives();
        
        // The placeholder shows only when there is no data and at most one page; nothing is added
        // to the grid then.
        if (AMTools.IsNullEmpty(incidentHistoryResult.maintenanceIncidents) && _incidentsPageCount <= 1)
        {
            _noIncidentsPrefab.SetActive(true);
            return;
        }
        else
        {
            foreach (Incident incident in incidentHistoryResult.maintenanceIncidents)
            {
                NGUITools.AddChild(_incidentHistoryGrid.gameObject, _incidentPrefab).GetComponent<IncidentHistoryItem>().Init(incident);
            }
            _incidentHistoryGrid.Reposition();
            // Only the first page resets the scroll position; later pages are appended and keep
            // the view where it was dragged.
            if (_currentIncidentsPage == IncidentFirstPage)
            {
                _incidentHistoryScrollView.ResetPosition();
            }
        }
    }

    private void OnDragFinished()
    {
        if (!(_incidentHistorySpringPanel).enabled)
            return;
        // The spring target lying right of the panel's current x is taken as the signal to load
        // more; the panel is then disabled, so the early return above skips drags while it stays
        // disabled.
        if ((_incidentHistorySpringPanel).target.x > (_incidentHistorySpringPanel).transform.localPosition.x && _currentIncidentsPage < _incidentsPageCount)
        {
            _currentIncidentsPage++;
            AM.API.Maintenance.OnIncidentsLoaded += new API_AM_MAINTENANCE.OnIncidentsLoadedHandler(Maintenance_OnIncidentsLoaded);
            AM.API.Maintenance.GetIncidentsHistory(_currentIncidentsPage, _lineId, default(System.Nullable<System.DateTime>), _aircraftId);
            _incidentHistorySpringPanel.enabled = false;
            FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        }
    }

    protected override void Clean()
    {
        base.Clean();
        AM.API.Maintenance.OnIncidentsLoaded -= Maintenance_OnIncidentsLoaded;
    }
}
