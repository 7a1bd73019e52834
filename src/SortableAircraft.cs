/*
 * Wraps a shop aircraft for the generic filter, exposing its id, a combined name and manufacturer
 * for search, and a category of 0 when aircraftsCount is zero or less and 1 otherwise.
 */
using APIJSON;
using SKINSSHOP = APIJSON.SKINSSHOP;

public class SortableAircraft : SortableContent
{
    public SKINSSHOP.Aircraft aircraft;

    public SortableAircraft(SKINSSHOP.Aircraft aircraft)
    {
        this.aircraft = aircraft;
    }

    public override int GetCategory()
    {
        return aircraft.aircraftsCount <= 0 ? 0 : 1;
    }

    public override int GetID()
    {
        return aircraft.id;
    }

    public override string GetName()
    {
        return aircraft.name + " / " + aircraft.manufacturerName;
    }
}
