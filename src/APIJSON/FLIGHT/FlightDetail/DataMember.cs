/*
 * Flight-detail payloads for the flights of a line, of an aircraft and of an accounting entry, all
 * built around ComplexFlightDetail with its aircraft, line, step times and financial breakdown.
 * FlightFromAccounting adds an indexer that finds the flight flown by a given aircraft. Aircraft
 * can turn itself into the general AIRCRAFTS.AircraftProfile, copying its seat counts into that
 * model's layout.
 */
using System;

namespace APIJSON.FLIGHT.FlightDetail
{
    #region Line_ShowFlightsResult

    [Serializable]
    public class Line_ShowFlightsResult : GLOBAL.BaseMessage
    {
        public ComplexFlightDetail[] flights;
        public int sumCa;
        public int sumBenefits;
    }

    #endregion Line_ShowFlightsResult

    #region Aircraft_ShowFlightsResult

    [Serializable]
    public class Aircraft_ShowFlightsResult : GLOBAL.BaseMessage
    {
        public AircraftFlightsData aircraftFlightsData;
        /// <summary>
        /// The totals appear both here and inside aircraftFlightsData, and each is read from its
        /// own key, so either one can stay 0 when the server sends only the other.
        /// </summary>
        public int sumCa;
        public int sumBenefits;
    }

    [Serializable]
    public class AircraftFlightsData
    {
        public ComplexFlightDetail[] flights;
        public int sumCa;
        public int sumBenefits;
    }

    #endregion Aircraft_ShowFlightsResult

    #region FlightFromAccounting

    [Serializable]
    public class FlightFromAccounting : GLOBAL.BaseMessage
    {
        public ComplexFlightDetail[] flightList;

        /// <summary>
        /// Returns the first flight whose aircraft is the same object as the argument or, when both
        /// are non-null, has the same id; with no match it returns null. A null argument matches
        /// only a flight with no aircraft. flightList must be non-null and hold no null entries.
        /// Example: with flights whose aircraft ids are 4 and 7, a lookup with a separate Aircraft
        /// of id 7 returns the second flight.
        /// </summary>
        public ComplexFlightDetail this[Aircraft aircraft]
        {
            get
            {
                for (int i = 0; i < flightList.Length; i++)
                {
                    if (aircraft == flightList[i].aircraft || (aircraft != null && flightList[i].aircraft != null && aircraft.id == flightList[i].aircraft.id))
                        return flightList[i];
                }

                return null;
            }
        }
    }

    #endregion FlightFromAccounting

    #region FlightDetails

    [Serializable]
    public class ComplexFlightDetail
    {
        public long id;
        public Aircraft aircraft;
        public bool isInFuture;
        public Line line;
        public GLOBAL.DateTime takeOffTime;
        public GLOBAL.DateTime endTime;
        public int step;
        public StepsDateTime stepsDateTime;
        public FinancialDetails financialDetails;
        public APIJSON.MAINTENANCE.IncidentModel incidentModel;
        public double incidentCost;
    }

    [Serializable]
    public class Aircraft
    {
        public int id;
        public int skinId;
        public string name;
        public Model model;
        public int utilization;
        public int rentability;
        public int wear;
        public Seats seats;
        public int payload;

        /// <summary>
        /// Builds a new AircraftProfile with id, name, payload and seats. The business count fills
        /// both bus and business, and total is the sum of the three cabins, so 150 eco, 20 business
        /// and 8 first give 178. seats must be non-null. Model, skin, utilization, rentability and
        /// wear are not carried over.
        /// </summary>
        public AIRCRAFTS.AircraftProfile ConvertToGeneralAircraftProfile()
        {
            var result = new AIRCRAFTS.AircraftProfile();
            result.id = id;
            result.name = name;
            result.seats = new APIJSON.AIRCRAFTS.Seats();
            result.seats.eco = seats.eco;
            result.seats.bus = seats.business;
            result.seats.business = seats.business;
            result.seats.first = seats.first;
            result.seats.total = seats.eco + seats.business + seats.first;
            result.payload = payload;
            return result;
        }
    }

    [Serializable]
    public class Model
    {
        public string name;
        public int category;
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
        public GLOBAL.DateTime boarding1;
        public GLOBAL.DateTime takeOff1;
        public GLOBAL.DateTime landing1;
        public GLOBAL.DateTime endOfLanding1;
        public GLOBAL.DateTime boarding2;
        public GLOBAL.DateTime takeOff2;
        public GLOBAL.DateTime landing2;
        public GLOBAL.DateTime endOfLanding2;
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

    #endregion FlightDetails
}
