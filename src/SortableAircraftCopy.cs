/// <summary>
/// Wraps a SimpleAircraftProfile as SortableContent, giving the sorting code its name, model
/// category and id.
/// </summary>
[System.Serializable]
public class SortableAircraftCopy : SortableContent
{
    public APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile AircraftCopyProfile;

    public SortableAircraftCopy(APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile aircraftProfile)
    {
        this.AircraftCopyProfile = aircraftProfile;
    }

    public override string GetName()
    {
        // Joins the aircraft, model and manufacturer names, so name sorts order by aircraft name
        // first.
        return this.AircraftCopyProfile.name + " - " + this.AircraftCopyProfile.model.name + " - " + this.AircraftCopyProfile.model.manufacturer.name;
    }

    public override int GetCategory()
    {
        return this.AircraftCopyProfile.model.category;
    }

    public override int GetID()
    {
        return AircraftCopyProfile.id;
    }
}
