/*
 * Filters and orders the aircraft list on top of FilterHandler's pipeline. After the base class
 * narrows by search text, this class keeps only aircraft whose rental flag matches OwnMode and,
 * when HubID is nonzero, whose hub matches. Category filtering is switched off here. The footer's
 * type filter then either sorts the result or narrows it by range or cargo. HubChanged and the
 * footer events each re-run ApplyFilter in full.
 */
using System.Collections.Generic;
using System.Linq;
using APIJSON;
using BFA_HUBS = APIJSON.BFA_HUBS;

public class AircraftsListFilterHandler: FilterHandler<SortableAircraftItem>
{
    /// <summary>
    /// Range thresholds used by type cases 8 to 10: below 3700 is one band, 3700 to 7549 the next,
    /// and 7550 and above the last. A model with range 3700 lands in case 9, and one with 7550
    /// lands in case 10.
    /// </summary>
    private const int MIN_LONG_RANGE = 7550;
    private const int MIN_MEDIUM_RANGE = 3700;

    public int HubID;
    public AircraftListModeData.OwnMode OwnMode;

    public void HubChanged(BFA_HUBS.Hub hub)
    {
        // A null hub maps to 0, which PrepareForFilter treats as every hub; the list is
        // re-filtered only when the ID actually changes.
        var hubId = hub != null ? hub.id : 0;
        if (hubId != HubID)
        {
            HubID = hubId;
            ApplyFilter();
        }
    }

    protected override List<SortableAircraftItem> PrepareForFilter(List<SortableAircraftItem> content)
    {
        // Both branches keep only rental aircraft when OwnMode is Rental, and only non-rental ones
        // in any other mode; a nonzero HubID also requires an exact hub match.
        if(HubID == 0)
            return content.Where(arg => arg.AircraftProfile.isRental == (OwnMode == AircraftListModeData.OwnMode.Rental)).ToList();
        else
            return content.Where(arg => arg.AircraftProfile.hubId == HubID && arg.AircraftProfile.isRental == (OwnMode == AircraftListModeData.OwnMode.Rental)).ToList();
    }

    /// <summary>
    /// Returns the list untouched, so the footer's category choice has no effect here and the base
    /// class's out-of-range throw is never reached.
    /// </summary>
    protected override List<SortableAircraftItem> FilterByCategory(List<SortableAircraftItem> content)
    {
        return content;
    }

    protected override List<SortableAircraftItem> FilterByType(List<SortableAircraftItem> content)
    {
        // Cases 0 to 7, 11 and 12 only reorder the list, while 8, 9, 10 and 13 drop items and keep
        // their order; any other value leaves the list as it is.
        switch (typeFilter)
        {
            case 0:
                return content.OrderBy(arg => arg.GetName()).ToList();
            case 1:
                return content.OrderByDescending(arg => arg.GetName()).ToList();
            case 2:
                return content.OrderByDescending(arg => arg.AircraftProfile.wear).ToList();
            case 3:
                return content.OrderBy(arg => arg.AircraftProfile.wear).ToList();
            case 4:
                return content.OrderByDescending(arg => arg.AircraftProfile.benefits).ToList();
            case 5:
                return content.OrderBy(arg => arg.AircraftProfile.benefits).ToList();
            case 6:
                return content.OrderBy(arg => arg.AircraftProfile.utilization).ToList();
            case 7:
                return content.OrderByDescending(arg => arg.AircraftProfile.utilization).ToList();
            case 8:
                return content.Where(arg => arg.AircraftProfile.model.range < MIN_MEDIUM_RANGE).ToList();
            case 9:
                return content.Where(arg => arg.AircraftProfile.model.range >= MIN_MEDIUM_RANGE && arg.AircraftProfile.model.range < MIN_LONG_RANGE).ToList();
            case 10:
                return content.Where(arg => arg.AircraftProfile.model.range >= MIN_LONG_RANGE).ToList();
            case 11:
                // Sorts by the sum of ecoSeats, busSeats and firstSeats, e.g. 150 + 20 + 8 = 178.
                return content.OrderByDescending(arg => arg.AircraftProfile.ecoSeats + arg.AircraftProfile.busSeats + arg.AircraftProfile.firstSeats).ToList();
            case 12:
                return content.OrderBy(arg => arg.AircraftProfile.ecoSeats + arg.AircraftProfile.busSeats + arg.AircraftProfile.firstSeats).ToList();
            case 13:
                return content.Where(arg => arg.AircraftProfile.IsFullCargo()).ToList();
            default:
                return content;
        }
    }
}
