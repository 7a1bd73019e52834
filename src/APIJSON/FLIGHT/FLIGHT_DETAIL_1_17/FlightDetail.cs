/*
 * Two result types for flight listings. One carries an array of per-flight records, and the other
 * a single aircraft flights object. Both add sumCa and sumBenefits as integer totals next to the
 * list.
 */
using APIJSON.GLOBAL;
using System;

namespace APIJSON.FLIGHT.FLIGHT_DETAIL_1_17
{
    // API version 1.17

    // Before : JavaScript/services/line.js showFlights()
    [System.Serializable]
    public class Line_ShowFlightsResult : BaseMessage
    {
        public ComplexFlightDetail_1_17[] flights;

        /// <summary>
        /// Whole-number totals, so any fractional part of a value is not carried.
        /// </summary>
        public int sumCa;
        public int sumBenefits;
    }

    // Before : JavaScript/services/aircraft.js showFlights()
    [System.Serializable]
    public class Aircraft_ShowFlightsResult : BaseMessage
    {
        public AircraftFlightsData aircraftFlightsData;

        public int sumCa;
        public int sumBenefits;
    }

}
