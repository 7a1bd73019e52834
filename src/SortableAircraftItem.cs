/*
 * Wraps an aircraft profile so FilterHandler can search it by name and ID and filter it by its
 * model's category, while AircraftsListFilterHandler reads the profile fields directly.
 */
using APIJSON;
using BFA_AIRCRAFT = APIJSON.BFA_AIRCRAFT;

public class SortableAircraftItem : SortableContent
{
    public BFA_AIRCRAFT.SimpleAircraftProfile AircraftProfile;

    public SortableAircraftItem(BFA_AIRCRAFT.SimpleAircraftProfile aircraftProfile)
    {
        AircraftProfile = aircraftProfile;
    }

    public override string GetName()
    {
        return AircraftProfile.name;
    }

    public override int GetID()
    {
        return AircraftProfile.id;
    }

    public override int GetCategory()
    {
        return AircraftProfile.model.category;
    }
}
