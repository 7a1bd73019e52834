/*
 * Serializable message classes for an airline profile. Airline wraps a Profile that gathers
 * identity, money, flight history, passenger and cargo scores, alliance, fleet and network counts,
 * and, in the 1.8 fields, the lines with their endpoint airports. PassengerStats and CargoStats
 * return their scores as arrays in a fixed order. Aircraft, AircraftProfile and Hub here are
 * separate, smaller types from the ones of the same name in APIJSON.AIRCRAFTS.
 */
using APIJSON.GLOBAL;

namespace APIJSON.AIRLINE
{
    // API version 1.6
    [System.Serializable]
    public class Airline : BaseMessage
    {
        public Profile profile;
    }

    [System.Serializable]
    public class Profile
    {
        public int id;
        public string name;
        public int stars;
        public bool hasNewStar;
        public string pseudo;
        public string secretary;
        public string logoPath;
        public bool hasCargo;
        public string picture;
        public int rank;
        /// <summary>
        /// money and valorization are long, as are structuralProfit and flightsCa below, so they
        /// can hold values past the int range.
        /// </summary>
        public long money;
        public string description;
        public long valorization;
        public FlightsSince flightsSince;
        public PassengerStats passengerStats;
        public CargoStats cargoStats;
        public Alliance alliance;
        public DateTime createdAt;
        public Fleet fleet;
        public Network network;
        public long structuralProfit;
        public long flightsCa;

        // 1.8
        public Flights[] lines;
        public int maxRank;
        public int registerMailGift;
        public string secretaryPicture;
        public Reporting reporting;
        public RankingsTycoon[] rankingsTycoon;
        public Badge[] badges;
        public int badgeId;
    }

    [System.Serializable]
    public class FlightsSince
    {
        public int flightsCount;
        public int paxCarried;
        public int payloadCarried;
        public string flightsBenefSince;
        public DateTime sinceWhen;
        public int nbOfIncident;
    }

    [System.Serializable]
    public class PassengerStats
    {
        public int fun;
        public int attractivity;
        public int punctuality;
        public int security;
        public int comfort;
        public int auxiliary;
        public int fee;
        public int paxDemand;

        /// <summary>
        /// Returns seven values in the fixed order fun, attractivity, punctuality, security,
        /// comfort, auxiliary, fee. paxDemand is left out, so index 6 is fee, and code that reads
        /// by position depends on this order.
        /// </summary>
        public int[] GetValues()
        {
            return new[] { fun, attractivity, punctuality, security, comfort, auxiliary, fee };
        }
    }

    [System.Serializable]
    public class CargoStats
    {
        public int delivery;
        public int attractivity;

        /// <summary>
        /// Index 0 is delivery and index 1 is attractivity.
        /// </summary>
        public int[] GetValues()
        {
            return new[] { delivery, attractivity };
        }
    }

    [System.Serializable]
    public class Alliance
    {
        /// <summary>
        /// Starts at -1 rather than 0, so an id that was never assigned can be told apart from a
        /// real id of 0.
        /// </summary>
        public int id = -1; // 1.11
        public string name;
        public int rank;
    }

    [System.Serializable]
    public class Fleet
    {
        public int count;
        /// <summary>
        /// Starts as an empty array, so a new Fleet can be looped over without a null check before
        /// a value is set.
        /// </summary>
        public APIJSON.AIRLINE.AircraftProfile[] profile = new APIJSON.AIRLINE.AircraftProfile[0];
    }

    [System.Serializable]
    public class AircraftProfile
    {
        public int id;
        public string filePath;
        public Aircraft aircraft;
    }

    [System.Serializable]
    public class Aircraft
    {
        public int id;
        public string model;
        public int count;
        public int category;
    }

    [System.Serializable]
    public class Network
    {
        public Hub hub;
        public Line line;
    }

    [System.Serializable]
    public class Hub
    {
        public int count;
    }

    [System.Serializable]
    public class Line
    {
        public int count;
    }

    // 1.8
    [System.Serializable]
    public class Flights
    {
        public int id;
        public APIJSON.AIRLINE.Airports airports;
    }

    [System.Serializable]
    public class Airports
    {
        public APIJSON.AIRLINE.Airport start;
        public APIJSON.AIRLINE.Airport end;
    }

    [System.Serializable]
    public class Airport
    {
        public int id;
        public string iata;
        /// <summary>
        /// The coordinates are strings and need parsing before any numeric use.
        /// </summary>
        public string latitude;
        public string longitude;
    }


}
