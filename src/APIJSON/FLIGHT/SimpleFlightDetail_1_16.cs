/*
 * Flat record for one flight in an aircraft's history. Unlike the result classes, it has no
 * BaseMessage base.
 */
using APIJSON.GLOBAL;

namespace APIJSON.FLIGHT
{
    // API version 1.16 - Type used for listing flights (View aircraft detail tab History)
    [System.Serializable]
    public class SimpleFlightDetail_1_16
    {
        public int id;
        public int aircraftId;
        public string aircraftName;
        public string aircraftListName;
        public int category;
        public bool isInFuture;
        public int lineId;
        /// <summary>
        /// Each of the two airports has its own IATA code field and city field.
        /// </summary>
        public string iataAirportOne;
        public string iataAirportTwo;
        public string cityAirportOne;
        public string cityAirportTwo;
        /// <summary>
        /// Overall takeoff and end times, plus two departure/arrival pairs for separate legs,
        /// tracked alongside step.
        /// </summary>
        public DateTime takeOffTime;
        public DateTime endTime;
        public int paxCarried;
        public int payloadCarried;
        public int ca;
        public int benefits;
        public int step;
        public DateTime departure1; // boarding 1
        public DateTime arrival1; // landing 1
        public DateTime departure2;
        public DateTime arrival2;
    }
}
