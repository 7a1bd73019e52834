/*
 * Serializable shapes for the in-flight view. CurrentFlight holds an array of Flights. Each
 * Flights pairs an Airports object, with departure and arrival coordinates, with an array of
 * Aircraft. Each Aircraft holds one Flight with its progress values.
 */
using APIJSON.GLOBAL;
using System;

namespace APIJSON.FLIGHT
{
    //API version 1.6
    [System.Serializable]
    public class CurrentFlight : BaseMessage
    {
        public Flights[] flights;
    }

    [System.Serializable]
    public class Flights
    {
        public int id;
        public Airports airports;
        public Aircraft[] aircrafts;
    }

    [System.Serializable]
    public class Airports
    {
        public Airport start; // departure
        public Airport end; // arrival
    }

    [System.Serializable]
    public class Airport
    {
        public int id;
        public string iata;
        public float latitude;
        public float longitude;
    }

    [System.Serializable]
    public class Aircraft
    {
        public int id;
        public string name;
        public string model;
        public Flight flight;
    }

    [System.Serializable]
    public class Flight
    {
        public int id;
        /// <summary>
        /// Kept as a string here, unlike the DateTime fields used in the other files, so any
        /// parsing of it happens outside this type.
        /// </summary>
        public string takeOffTime;
        public int duration;
        public int direction;
        /// <summary>
        /// Float progress value, alongside the whole-number duration and direction.
        /// </summary>
        public float percentage;

        // 1.8
        public int planningId;
    }
}
