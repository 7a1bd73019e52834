/*
 * Filters and sorts line items against the aircraft model picked through the footer button's
 * static event. A newly picked model is stored and the inherited ApplyFilter is called;
 * PrepareForFilter keeps items within the model's range and category, and FilterByType orders them
 * by typeFilter.
 */
using System.Collections.Generic;
using System.Linq;

public class LineCreationListFilterHandler : FilterHandler<SortableLineItem>
{
    private APIJSON.AIRCRAFTS.Model _referralAircraft;
    private CategoryFilter _category;

    public APIJSON.AIRCRAFTS.Model ReferralAircraft => _referralAircraft;

    public LineCreationListFilterHandler()
    {
        FooterSelectAircraftModelButton.OnModelChanged += OnAircraftModelChanged;
    }

    ~LineCreationListFilterHandler()
    {
        FooterSelectAircraftModelButton.OnModelChanged -= OnAircraftModelChanged;
    }

    public override void RemoveListeners()
    {
        base.RemoveListeners();
        // Removing a handler that is not subscribed leaves the event unchanged, so this and the
        // finalizer can both run.
        FooterSelectAircraftModelButton.OnModelChanged -= OnAircraftModelChanged;
    }

    private void OnAircraftModelChanged(APIJSON.AIRCRAFTS.Model model)
    {
        // Casting to object forces a reference comparison, so a distinct instance with equal
        // values still refilters.
        if ((object)ReferralAircraft == (object)model)
        {
            return;
        }

        _referralAircraft = model;
        ApplyFilter();
    }

    protected override List<SortableLineItem> PrepareForFilter(List<SortableLineItem> content)
    {
        // With no model chosen, the input list itself is returned.
        if (_referralAircraft == null)
        {
            return content;
        }

        // Both bounds are inclusive: with range 1000 and category 2, an item at distance 1000 and
        // category 2 is kept.
        return content.Where(
            lineItem => lineItem.GetDistance() <= _referralAircraft.range &&
                        lineItem.GetCategory() >= _referralAircraft.category).ToList();
    }

    protected override List<SortableLineItem> FilterByType(List<SortableLineItem> content)
    {
        switch (typeFilter)
        {
            case 0:
                return content.OrderByDescending(arg => arg.GetCategory()).ToList();
            case 1:
                return content.OrderBy(arg => arg.GetCategory()).ToList();
            case 2:
                return content.OrderByDescending(arg => arg.GetDistance()).ToList();
            case 3:
                return content.OrderBy(arg => arg.GetDistance()).ToList();
            case 4:
                return content.OrderByDescending(arg => arg.GetPrice()).ToList();
            case 5:
                return content.OrderBy(arg => arg.GetPrice()).ToList();
            case 6:
                return content.OrderBy(arg => arg.GetName()).ToList();
            case 7:
                return content.OrderByDescending(arg => arg.GetName()).ToList();
            // Unknown values return the input unsorted.
            default:
                return content;
        }
    }
}
