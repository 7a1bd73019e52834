using System.Collections.Generic;
using APIJSON.BFA_AIRCRAFT;
using UnityEngine;

/// <summary>
/// One aircraft of the "Planning Copy" list: ticked, it receives the copied planning, shifted by the hours chosen
/// in its list (0 to 23 hours later).
/// </summary>
public class PlanningCopyAircraftElement : MonoBehaviour
{
    private const int ShiftCount = 24;

    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UILabel _modelLabel;
    [SerializeField] private UIToggle _selectToggle;
    [SerializeField] private UIPopupListCustom _shiftList;
    [SerializeField] private UIWidget _rootWidget;

    private PlanningCopyPlanningPopup _popup;
    private SimpleAircraftProfile _aircraft;

    public void Init(PlanningCopyPlanningPopup popup, SimpleAircraftProfile aircraft)
    {
        _popup = popup;
        _aircraft = aircraft;
        _nameLabel.text = aircraft.name;
        _modelLabel.text = aircraft.model != null ? aircraft.model.name : "";

        _shiftList.Clear();
        for (int hours = 0; hours < ShiftCount; hours++)
            _shiftList.AddItem("+" + hours + "h", hours);
        _shiftList.Set(_shiftList.items[0], false);

        _selectToggle.onChange.Clear();
        _selectToggle.Set(false);
        EventDelegate.Add(_selectToggle.onChange, OnSelectionChanged);
        _shiftList.onChange.Clear();
        EventDelegate.Add(_shiftList.onChange, OnShiftChanged);
    }

    // Lists further down are drawn under the ones above them.
    public void SetDepth(int index, int count)
    {
        _rootWidget.depth = count - index;
    }

    // Where the shift list opens (above its button for the last elements).
    public void SetDisplayMode(UIPopupListCustom.Position position)
    {
        _shiftList.position = position;
    }

    private PlanningCopyPlanningPopup.SelectedAircraft CurrentSelection()
    {
        int shiftId = Mathf.Max(0, _shiftList.indexValue);
        int hours = _shiftList.data is int value ? value : 0;
        return new PlanningCopyPlanningPopup.SelectedAircraft(_aircraft, new KeyValuePair<int, int>(shiftId, hours));
    }

    private void OnSelectionChanged()
    {
        if (_selectToggle.value)
            _popup.AddAircraftInSelectedList(_aircraft.id, CurrentSelection());
        else
            _popup.RemoveAircraftFromSelectedList(_aircraft.id);
    }

    private void OnShiftChanged()
    {
        if (_selectToggle.value)
            _popup.UpdateAircraftInSelectedList(_aircraft.id, CurrentSelection());
    }
}
