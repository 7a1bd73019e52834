using System.Collections.Generic;
using UnityEngine;

// Members of the newer planning flight (the "Planning Weekly Flights" screen): a bar on the week's grid that the
// player drags to another day and hour, or onto the deletion area; a flight that runs past Sunday midnight goes on
// with its Monday part.
public partial class PlanningFlight
{
    [SerializeField] private UIWidget _itemWidget;
    [SerializeField] private UISprite _background;
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private GameObject _mondayPart;
    [SerializeField] private UIWidget _mondayWidget;
    [SerializeField] private UISprite _mondayBackground;
    [SerializeField] private UILabel _mondayNameLabel;

    private static readonly Color IntersectingColor = new Color(1f, 0.3f, 0.3f);

    private bool _moving;
    private MoveType _moveType;
    private Vector3 _positionBeforeMove;
    private int _fullWidth;

    public PlanningWeeklyFlights PlanningWeeklyFlights { get; set; }

    public FlightInfo Flight
    {
        get { return info; }
        set { info = value; }
    }

    // The flight as it was before being moved (given back if the server refuses the move).
    public FlightInfo PreviousFlightInfo { get; set; }

    // Where the flight would take off (seconds from Monday 00:00) at its current place on the grid.
    public int TempTakeOffHour { get; set; }

    // The widgets that have the flight's length.
    public IEnumerable<UIWidget> ItemWidgets
    {
        get
        {
            yield return _itemWidget;
            if (_mondayWidget != null)
                yield return _mondayWidget;
        }
    }

    public void SetPosition(Vector3 position)
    {
        transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
    }

    // The bar's place on the grid (its left end, at its take-off).
    public Vector3 GetItemToConsiderPosition()
    {
        return transform.localPosition;
    }

    public void SetName(string flightName)
    {
        _nameLabel.text = flightName;
        if (_mondayNameLabel != null)
            _mondayNameLabel.text = flightName;
    }

    public void SetBackgroundColor(Color color)
    {
        _background.color = color;
        if (_mondayBackground != null)
            _mondayBackground.color = color;
    }

    // A Sunday flight that lands after midnight shows its end on Monday: the bar keeps its Sunday part,
    // the Monday part has the rest of the length.
    public void SundayMondayManagement(Planning.DAYS flightDay)
    {
        if (_fullWidth == 0)
            _fullWidth = _itemWidget.width;
        int endOfDay = ((int)flightDay + 1) * 86400;
        int end = info.takeOffTime + info.duration;
        bool overflows = flightDay == Planning.DAYS.Sunday && info.duration > 0 && end > endOfDay;
        if (_mondayPart != null)
            _mondayPart.SetActive(overflows);
        if (!overflows || _mondayWidget == null)
        {
            _itemWidget.width = _fullWidth;
            return;
        }
        float mondayShare = (float)(end - endOfDay) / info.duration;
        _mondayWidget.width = Mathf.Max(2, Mathf.RoundToInt(_fullWidth * mondayShare));
        _itemWidget.width = Mathf.Max(2, _fullWidth - _mondayWidget.width);
    }

    // The flight follows the pointer: an existing one being moved, or a new one being placed.
    public void MoveToMoveState(int moveType)
    {
        if (PlanningWeeklyFlights == null || _moving)
            return;
        _moving = true;
        _moveType = (MoveType)moveType;
        _positionBeforeMove = transform.localPosition;
        PreviousFlightInfo = (FlightInfo)info.Clone();
        TempTakeOffHour = info.takeOffTime;
        PlanningWeeklyFlights.CurrentlyBeingModifiedFlight = this;
        if (_moveType == MoveType.MOVE)
            PlanningWeeklyFlights.MoveInProgress = true;
        PlanningWeeklyFlights.ShowDeleteFlightPanel(true);
    }

    // The flight is dropped: deleted on the deletion area, put back if it overlaps another, else saved there.
    public void MoveToNormalState()
    {
        if (!_moving)
            return;
        _moving = false;
        PlanningWeeklyFlights.MoveInProgress = false;
        bool overDeletion = PlanningWeeklyFlights.FlightIsOverDeletePanel();
        PlanningWeeklyFlights.ShowDeleteFlightPanel(false);
        SetBackgroundColor(info.color);

        if (overDeletion)
        {
            PlanningWeeklyFlights.DeleteFlight(this);
            return;
        }
        TempTakeOffHour = PlanningWeeklyFlights.GetTempTakeOffTime(GetItemToConsiderPosition());
        if (PlanningWeeklyFlights.FlightIntersectAnotherFlight(this) != null)
        {
            if (_moveType == MoveType.ADD)
                PlanningWeeklyFlights.DeleteFlight(this);
            else
                DiscardPosition();
            return;
        }
        PlanningWeeklyFlights.SaveNewFlightPosition(this);
    }

    // Back to where the flight was before it was moved.
    public void DiscardPosition()
    {
        _moving = false;
        SetPosition(_positionBeforeMove);
        TempTakeOffHour = info.takeOffTime;
        if (PlanningWeeklyFlights != null)
            PlanningWeeklyFlights.MoveInProgress = false;
    }

    private void OnPress(bool pressed)
    {
        if (PlanningWeeklyFlights == null)
            return;
        if (pressed && !_moving && !PlanningWeeklyFlights.OperationInProgress && !PlanningWeeklyFlights.AddingFlight)
            MoveToMoveState((int)MoveType.MOVE);
        else if (!pressed && _moving)
            MoveToNormalState();
    }

    private void OnDrag(Vector2 delta)
    {
        if (!_moving)
            return;
        transform.localPosition += new Vector3(delta.x, delta.y, 0f);
        RefreshWhileMoving();
    }

    private void Update()
    {
        // A new flight follows the pointer until it is dropped.
        if (!_moving || _moveType != MoveType.ADD)
            return;
        Camera uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        if (uiCamera == null || transform.parent == null)
            return;
        Vector3 local = transform.parent.InverseTransformPoint(uiCamera.ScreenToWorldPoint(Input.mousePosition));
        SetPosition(local);
        RefreshWhileMoving();
    }

    private void RefreshWhileMoving()
    {
        TempTakeOffHour = PlanningWeeklyFlights.GetTempTakeOffTime(GetItemToConsiderPosition());
        bool intersects = PlanningWeeklyFlights.FlightIntersectAnotherFlight(this) != null;
        _background.color = intersects ? IntersectingColor : info.color;
    }
}
