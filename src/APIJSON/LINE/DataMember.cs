/*
 * Line payloads: incident counts, a line's fill rate by day together with the aircraft flying it,
 * and the answer to closing a line. The Aircraft of LineEfficiencyResult can be cast explicitly to
 * AircraftProfile, copying its identity, seats and payload for code that takes the general
 * profile.
 */
using System;
using APIJSON.AIRCRAFTS;
using APIJSON.IATA;

namespace APIJSON.LINE
{
    #region IncidentInfos

    [Serializable]
    public class IncidentInfos
    {
        public int incidentNb;
        public int incidentNoFlightNb;
    }
    #endregion IncidentInfos
    
    #region LineEfficiencyResult

    [Serializable]
    public class LineEfficiencyResult : GLOBAL.BaseMessage
    {
        public FillingByDay[] fillingByDay;
        public Aircraft[] aircrafts;
    }

    [Serializable]
    public class FillingByDay
    {
        public string day;
        public Pax percentages;
    }

    [Serializable]
    public class Aircraft
    {
        public int id;
        public string name;
        public Model model;
        public AIRCRAFTS.FlightInfo skin;
        public FlightByDay[] flightByDay;
        public Seats seats;
        public int payload;

        /// <summary>
        /// The conversion is explicit only, so it must be written as a cast. bus receives the
        /// business count, while business and total of the new Seats are not set here, unlike
        /// ConvertToGeneralAircraftProfile in the flight-detail model. seats must be non-null.
        /// </summary>
        public static explicit operator AircraftProfile(Aircraft myAircraft)
        {
            var optimizedResult = new AircraftProfile();
            optimizedResult.id = myAircraft.id;
            optimizedResult.name = myAircraft.name;
            optimizedResult.seats = new AIRCRAFTS.Seats();
            optimizedResult.seats.eco = myAircraft.seats.eco;
            optimizedResult.seats.bus = myAircraft.seats.business;
            optimizedResult.seats.first = myAircraft.seats.first;
            optimizedResult.payload = myAircraft.payload;
            return optimizedResult;
        }
    }

    [Serializable]
    public class Seats
    {
        public int eco;
        public int business;
        public int first;
    }

    [Serializable]
    public class FlightByDay
    {
        public string day;
        public bool hasFlight;
    }

    #endregion LineEfficiencyResult
    
    #region LineClose

    [Serializable]
    public class LineClose : GLOBAL.BaseMessage
    {
        public IATAIdleWorker iata;
    }

    #endregion LineClose
}
