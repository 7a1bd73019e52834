/*
 * List settings tagged with whether their aircraft are bought or rented.
 */
using System;

[Serializable]
public class AircraftListModeData : ListData
{
    public enum OwnMode
    {
        Buy, Purchase = Buy,
        Rental
    }

    public OwnMode AircraftOwnMode;
}
