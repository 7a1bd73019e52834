/*
 * Narrows sortable aircraft results by category only; the type filter and the preparation step
 * return the list unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using APIJSON;

public class AircraftsResultsFilterHandler : FilterHandler<SortableAircraft>
{
    private enum AircraftCategory
    {
        All,
        ShortHaul,
        MediumHaul,
        Longhaul,
        Cargo,
    }
    public new enum CategoryFilter { All, SmallSingleEngine, LargeSingleEngine, TwinEngine, Cargo }

    /// <summary>
    /// Detaches OnFilterTypeChange from the footer's static filter-type event.
    /// </summary>
    public AircraftsResultsFilterHandler()
    {
        FooterSelectFilterTypeButton.OnFilterTypeChanged -= OnFilterTypeChange;
    }

    /// <summary>
    /// Casts categoryFilter by numeric value to the private enum, so value 3 keeps aircraft of type
    /// "lc". Values 0 and any value outside 0 to 4 keep the whole list.
    /// </summary>
    protected override List<SortableAircraft> FilterByCategory(List<SortableAircraft> content)
    {
        switch ((AircraftCategory) categoryFilter)
        {
            case AircraftCategory.All:
                return content;
            case AircraftCategory.ShortHaul:
                return content.Where(x => x.aircraft.type == "cc").ToList();
            case AircraftCategory.MediumHaul:
                return content.Where(x => x.aircraft.type == "mc").ToList();
            case AircraftCategory.Longhaul:
                return content.Where(x => x.aircraft.type == "lc").ToList();
            case AircraftCategory.Cargo:
                return content.Where(x => x.aircraft.type == "cargo").ToList();
            default:
                return content;
        }
    }

    protected override List<SortableAircraft> FilterByType(List<SortableAircraft> content)
    {
        return content;
    }

    protected override List<SortableAircraft> PrepareForFilter(List<SortableAircraft> content)
    {
        return content;
    }

}
