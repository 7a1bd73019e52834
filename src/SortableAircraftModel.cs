/*
 * Wraps an Aircraft as SortableContent so that sorting code reads its category, id and name
 * through the overridden accessors.
 */
using APIJSON.AIRCRAFTS;

public class SortableAircraftModel: SortableContent
{
    public Aircraft aircraft;

    public SortableAircraftModel(Aircraft aircraft) {
        this.aircraft = aircraft;
    }

    public override int GetCategory() {
        return aircraft.category;
    }

    public override int GetID() {
        return aircraft.id;
    }

    public override string GetName() {
        return aircraft.name;
    }
}
