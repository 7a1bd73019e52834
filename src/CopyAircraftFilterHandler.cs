/*
 * Supplies the steps of a FilterHandler for aircraft copies. It sorts by the inherited typeFilter
 * and matches each copy against the fields held in CurrentAircraft. The category step passes the
 * list through unchanged.
 */
using System.Linq;
using System.Collections.Generic;

public class CopyAircraftFilterHandler : FilterHandler<SortableAircraftCopy>
{

    public struct Aircraft
    {
        public int minRange;
        public int speed;
        public int id;
    }

    /// <summary>
    /// Must be set before FilterByType runs. Left at its zero defaults, it would keep only copies
    /// with speed 0.
    /// </summary>
    public CopyAircraftFilterHandler.Aircraft CurrentAircraft;

    protected override List<SortableAircraftCopy> FilterByType(List<SortableAircraftCopy> content)
    {
        // Keeps copies whose range is at least minRange, whose speed equals speed exactly and
        // whose id differs. For example, minRange 3000 and speed 800 keep a copy with range 3500
        // and speed 800, but not one with speed 820.
        return content.Where(arg => (arg.AircraftCopyProfile.model.range >= CurrentAircraft.minRange && arg.AircraftCopyProfile.model.speed == CurrentAircraft.speed && arg.AircraftCopyProfile.id != CurrentAircraft.id)).ToList();
    }

    protected override List<SortableAircraftCopy> PrepareForFilter(List<SortableAircraftCopy> content)
    {
        // Each pair of values gives opposite orders of one field: 0/1 name ascending/descending,
        // 2/3 utilization highest/lowest first, 4/5 benefits highest/lowest first, 6/7 category
        // descending/ascending. Any other value keeps the incoming order.
        switch (this.typeFilter)
        {
            case 0:
                content = content.OrderBy(arg => (arg.GetName())).ToList();
                break;
            case 1:
                content = content.OrderByDescending(arg => (arg.GetName())).ToList();
                break;
            case 2:
                content = content.OrderByDescending(arg => (arg.AircraftCopyProfile.utilization)).ToList();
                break;
            case 3:
                content = content.OrderBy(arg => (arg.AircraftCopyProfile.utilization)).ToList();
                break;
            case 4:
                content = content.OrderByDescending(arg => (arg.AircraftCopyProfile.benefits)).ToList();
                break;
            case 5:
                content = content.OrderBy(arg => (arg.AircraftCopyProfile.benefits)).ToList();
                break;
            case 6:
                content = content.OrderByDescending(arg => (arg.GetCategory())).ToList();
                break;
            case 7:
                content = content.OrderBy(arg => (arg.GetCategory())).ToList();
                break;
        }
        return content;
    }

    protected override List<SortableAircraftCopy> FilterByCategory(List<SortableAircraftCopy> content)
    {
        // No category filtering is applied, so the list comes back as given.
        return content;
    }
}
