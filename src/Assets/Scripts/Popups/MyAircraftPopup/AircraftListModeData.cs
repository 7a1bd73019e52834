using System;

[Serializable]
public class AircraftListModeData : ListData
{
    public enum OwnMode
    {
        Buy,
        Rental
    }

    public OwnMode AircraftOwnMode;
}
