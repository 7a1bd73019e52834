/*
 * Serializable flight line with an id, a distance, a hub airport and a destination airport, each
 * airport given by name and city.
 */
using System;

namespace APIJSON.LINE
{
    [Serializable]
    public class Airport
    { 
        public string name;
        public string city;
    }

    [Serializable]
    public class CurrentFlightLine
    {
        public int id;
        public int distance;
        public Airport hubAirport;
        public Airport destinationAirport;
    }
}
