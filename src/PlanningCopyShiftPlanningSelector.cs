/*
 * Turns a footer list selection into a shift event: picking an element raises
 * OnPlanningShiftChanged with the current data id before the base selection handling runs.
 */
using JetBrains.Annotations;

public class PlanningCopyShiftPlanningSelector : FooterDynamicList
{
    public delegate void OnPlanningShiftChangedHandler(int shiftId);

    public event OnPlanningShiftChangedHandler OnPlanningShiftChanged;

    private void ShiftChanged(int shiftId)
    {
        OnPlanningShiftChanged?.Invoke(shiftId);
    }

    protected override void ElementSelected()
    {
        ShiftChanged(GetCurrentDataId());
        base.ElementSelected();
    }

    [UsedImplicitly]
    public PlanningCopyShiftPlanningSelector()
    {
    }
}
