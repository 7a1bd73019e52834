/*
 * Data shapes for flight detail results: a FlightFromAccounting response carries an array of
 * ComplexFlightDetail_1_17, each tying an Aircraft and a Line to timing data and a
 * FinancialDetails breakdown, and its indexer finds the flight for a given aircraft.
 * AircraftFlightsData holds a flights array next to two totals without deriving from BaseMessage.
 * DateTime here is the alias for APIJSON.GLOBAL.DateTime, so every time field is that string
 * wrapper rather than System.DateTime.
 */
using System;
using APIJSON.GLOBAL;
using DateTime = APIJSON.GLOBAL.DateTime;

namespace APIJSON.FLIGHT.FLIGHT_DETAIL_1_17
{
    [Serializable]
    public class AircraftFlightsData
    {
        public ComplexFlightDetail_1_17[] flights;
        public int sumCa;
        /// <summary>
        /// Held as received; nothing here sums them from flights, so editing flights leaves them
        /// unchanged.
        /// </summary>
        public int sumBenefits;

        public AircraftFlightsData()
        {
        }
    }

    [Serializable]
    public class FlightFromAccounting : BaseMessage
    {
        public ComplexFlightDetail_1_17[] flightList;

        /// <summary>
        /// Returns the first flight whose aircraft is the same reference as the argument, so a null
        /// argument matches a flight with a null aircraft. Failing that, it matches when both are
        /// non-null and share an id, and it returns null when nothing matches. flightList and each
        /// of its elements must be non-null, or the loop throws NullReferenceException. Example: an
        /// Aircraft with id 7 finds a flight that holds a different Aircraft instance with id 7.
        /// </summary>
        public ComplexFlightDetail_1_17 this[Aircraft aircraft]
        {
            get
            {
                for (int i = 0; i < flightList.Length; i++)
                {
                    if (aircraft == flightList[i].aircraft || (aircraft != null && flightList[i].aircraft != null && aircraft.id == flightList[i].aircraft.id))
                    {
                        return flightList[i];
                    }
                }

                return null;
            }
        }
    }

    [Serializable]
    public class ComplexFlightDetail_1_17
    {
        public int id;
        public Aircraft aircraft;
        public bool isInFuture;
        public Line line;
        public DateTime takeOffTime;
        public DateTime endTime;
        public int step;
        /// <summary>
        /// Eight times in two sets, suffixed 1 and 2, each running boarding, take-off, landing and
        /// end of landing.
        /// </summary>
        public StepsDateTime stepsDateTime;
        public FinancialDetails financialDetails;
    }

    [Serializable]
    public class Aircraft
    {
        public int id;
        public string name;
        public Model model;
        public int utilization;
        public int rentability;
        public int wear;
        public Seats seats;
        public int payload;
    }

    [Serializable]
    public class Model
    {
        public string name;
        public int category;
        public string image;
        public int range;
    }

    [Serializable]
    public class Seats
    {
        public int eco;
        public int business;
        public int first;
    }

    [Serializable]
    public class Line
    {
        public int id;
        public Airport airportOne;
        public Airport airportTwo;
    }

    [Serializable]
    public class Airport
    {
        public string iata;
        public string city;
        public string flagPath;
    }

    [Serializable]
    public class StepsDateTime
    {
        public DateTime boarding1;
        public DateTime takeOff1;
        public DateTime landing1;
        public DateTime endOfLanding1;
        public DateTime boarding2;
        public DateTime takeOff2;
        public DateTime landing2;
        public DateTime endOfLanding2;
    }

    [Serializable]
    public class FinancialDetails
    {
        public Turnover turnover;
        public FlightCost flightCost;
        public int benefits;
    }

    [Serializable]
    public class Turnover
    {
        public int ca;
        public CarriedCA carriedCa;
        public int additionalIncome;
    }

    [Serializable]
    public class CarriedCA
    {
        public int total;
        public Prices prices;
        public Carried carried;
    }

    [Serializable]
    public class Prices
    {
        public int priceEco;
        public int priceBus;
        public int priceFirst;
        public int pricePayload;
    }

    [Serializable]
    public class Carried
    {
        public int eco;
        public int bus;
        public int first;
        public int payload;
    }

    [Serializable]
    public class FlightCost
    {
        public int totalCost;
        public int kerozeneCost;
        public int taxCost;
        public int paxCost;
    }
}
