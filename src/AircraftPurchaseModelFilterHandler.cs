/*
 * Filters and sorts a list of aircraft models offered for purchase, using the currently selected
 * route line and an availability toggle. The constructor subscribes to two static footer events.
 * When the selected line or the availability state actually changes, the handler updates its
 * fields and calls ApplyFilter. PrepareForFilter keeps only aircraft that can fly the line and, if
 * required, are available. FilterByCategory and FilterByType then narrow the list by category and
 * order it. RemoveListeners detaches the footer subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using APIJSON.AIRCRAFTS;

public class AircraftPurchaseModelFilterHandler : FilterHandler<SortableAircraftModel>
{
    /// <summary>
    /// Minimum aircraft range a model must have to pass PrepareForFilter; it is 0 when no line is
    /// selected.
    /// </summary>
    public int distance;

    /// <summary>
    /// Cast from the base class's integer typeFilter; any value not listed here leaves the order
    /// unchanged in FilterByType.
    /// </summary>
    public enum FilterType
    {
        PriceAscending = 0,
        PriceDescending = 1,
        SpeedDescending = 2,
        SpeedAscending = 3,
        RangeDescending = 4,
        RangeAscending = 5,
        SeatsDescending = 6,
        SeatsAscending = 7,
        PayloadDescending = 8,
        PayloadAscending = 9,
        ManufacturerAscending = 10,
        ManufacturerDescending = 11
    }

    public AircraftListModeData.OwnMode ownMode;
    public string lineName = "";
    /// <summary>
    /// int.MaxValue means no category limit, so every aircraft category passes the "&lt;=" test.
    /// </summary>
    public int lineCategory = int.MaxValue;
    /// <summary>
    /// -1 marks that no line is selected; it is compared with the incoming line id so that
    /// re-selecting the same line does not filter again.
    /// </summary>
    private int lineId = -1;

    /// <summary>
    /// When true, availability is ignored and every aircraft that fits the line is kept.
    /// </summary>
    public bool displayUnavailable = true;

    public AircraftPurchaseModelFilterHandler()
    {
        FooterSelectLineButton.OnLineChanged += LineChanged;
        FooterSwitchAvailableAircraftButton.OnAvailableAircraftChanged += OnAvailableAircraftChanged;
    }

    private void OnAvailableAircraftChanged(int state)
    {
        // State 0 sets displayUnavailable to true, so every aircraft is shown; any other state
        // keeps only available aircraft.
        bool displayAvailable = state == 0;
        
        // Filters again only on a real change, so repeated events with the same state cost
        // nothing.
        if (displayAvailable != displayUnavailable)
        {
            displayUnavailable = displayAvailable;
            ApplyFilter();
        }
    }

    private void LineChanged(APIJSON.LINE.LineProfile line)
    {
        new APIJSON.LINE.LineProfile();
        // A null line clears the selection only if one was active, which resets every constraint
        // to its pass-all default.
        if (line == null && lineId != -1)
        {
            lineCategory = int.MaxValue;
            distance = 0;
            lineName = "";
            lineId = -1;
            
            ApplyFilter();
        }

        else if (line != null && lineId != line.id)
        {
            // A different line copies its category, distance and name. For example, distance 3000
            // drops any aircraft with a range below 3000.
            lineCategory = line.category;
            distance = line.distance;
            lineName = line.name;
            lineId = line.id;
            
            ApplyFilter();
        }
    }

    ~AircraftPurchaseModelFilterHandler()
    {
        FooterSelectLineButton.OnLineChanged -= LineChanged;
        FooterSwitchAvailableAircraftButton.OnAvailableAircraftChanged -= OnAvailableAircraftChanged;
    }

    /// <summary>
    /// The footer events are static and hold a delegate to this instance, so this must be called
    /// when the handler is discarded.
    /// </summary>
    public override void RemoveListeners()
    {
        base.RemoveListeners();
        FooterSelectLineButton.OnLineChanged -= LineChanged;
        FooterSwitchAvailableAircraftButton.OnAvailableAircraftChanged -= OnAvailableAircraftChanged;
    }

    protected override List<SortableAircraftModel> FilterByCategory(List<SortableAircraftModel> content)
    {
        // A new filter is built on each call so that it uses the current categoryFilter value.
        return new SelectingCategoryFilter<SortableAircraftModel>(categoryFilter).
            FilterContent(content);
    }

    protected override List<SortableAircraftModel> FilterByType(List<SortableAircraftModel> content)
    {
        // OrderBy is a stable sort, so aircraft with equal keys keep their previous relative
        // order; ToList materializes the sorted result.
        switch ((FilterType) typeFilter)
        {
            case FilterType.RangeDescending:
                content = content.OrderByDescending(arg => arg.aircraft.range).ToList();
                break;
            case FilterType.RangeAscending:
                content = content.OrderBy(arg => arg.aircraft.range).ToList();
                break;
            case FilterType.SpeedDescending:
                content = content.OrderByDescending(arg => arg.aircraft.speed).ToList();
                break;
            case FilterType.SpeedAscending:
                content = content.OrderBy(arg => arg.aircraft.speed).ToList();
                break;
            case FilterType.PriceDescending:
                content = content.OrderByDescending(arg => arg.aircraft.price.final).ToList();
                break;
            case FilterType.PriceAscending:
                content = content.OrderBy(arg => arg.aircraft.price.final).ToList();
                break;
            case FilterType.SeatsDescending:
                content = content.OrderByDescending(arg => arg.aircraft.seatsNbr).ToList();
                break;
            case FilterType.SeatsAscending:
                content = content.OrderBy(arg => arg.aircraft.seatsNbr).ToList();
                break;
            case FilterType.PayloadDescending:
                content = content.OrderByDescending(arg => arg.aircraft.payload).ToList();
                break;
            case FilterType.PayloadAscending:
                content = content.OrderBy(arg => arg.aircraft.payload).ToList();
                break;
            case FilterType.ManufacturerAscending:
                content = content.OrderBy(arg => arg.aircraft.manufacturer.name).ToList();
                break;
            case FilterType.ManufacturerDescending:
                content = content.OrderByDescending(arg => arg.aircraft.manufacturer.name).ToList();
                break;
        }

        return content;
    }

    protected override List<SortableAircraftModel> PrepareForFilter(List<SortableAircraftModel> content)
    {
        // The lambda reads the fields when it runs, so it always uses the latest line. For
        // example, with distance 3000 and lineCategory 5, an aircraft with range 3500 and category
        // 4 passes, while one with range 2800 is dropped. When displayUnavailable is false, the
        // aircraft must also pass IsAircraftAvailable.
        return new SelectingFilter<SortableAircraftModel>(arg =>
            (arg.aircraft.range >= distance && arg.aircraft.category <= lineCategory)
            && (displayUnavailable || IsAircraftAvailable(arg.aircraft)))
            .FilterContent(content);
    }

    /// <summary>
    /// In Buy mode an aircraft is available when it is unlocked; in any other mode it is available
    /// when it can also be rented.
    /// </summary>
    private bool IsAircraftAvailable(Aircraft aircraft)
    {
        if (ownMode == AircraftListModeData.OwnMode.Buy)
        {
            return aircraft.unlocked;
        }
        return aircraft.isAlsoAvailableForRent;
    }
}
