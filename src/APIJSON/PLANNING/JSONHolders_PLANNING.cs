/*
 * Serializable holders for an aircraft's planning screen and for the answer to a planning move.
 * AircraftPlanning returns the aircraft's existing slots together with the lines it can fly. Each
 * line carries its demand, and its remaining demand is split into seven day fields. A convenience
 * property turns those days into an array.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;
using APIJSON.GLOBAL;
using APIJSON.COUNTRY;
using APIJSON.AUDIT;

namespace APIJSON.PLANNING
{
	#region Aircraft Planning
	[Serializable]
	public class AircraftPlanning : BaseMessage
	{
        /// <summary>
        /// Holds only the aircraft's planning slots, each tied to a line through lineId.
        /// </summary>
        public LineAircraft aircraft;
        public PlanningLine[] lines;
    }

    [Serializable]
    public class LineAircraft
    {
        public LineAircraftPlanning[] plannings;
    }

    [Serializable]
    public class LineAircraftPlanning
    {
        public int id;
        public string name;
        /// <summary>
        /// All timing values arrive as plain ints; this class does no conversion on them.
        /// </summary>
        public int takeOffTime;
        public int duration;
        public int lineId;
        public int dailyTakeOffTime;
        public int dayKey;
    }

    [Serializable]
    public class PlanningLine
    {
        public int id;
        public string name;
        public GLOBAL.DateTime purchasedate;
        public City city;
        public Country country;
        public string destinationAirportName;
        public int flightDuration;
        public string color;
        /// <summary>
        /// available and reachable are two separate flags and are filled independently.
        /// </summary>
        public bool available;
        public bool reachable;

        public int category;
        public int distance;
        public Classes demand;
        public RemainingDemand remainingDemand;

        /// <summary>
        /// Builds a new seven-element array on every read, ordered day1 to day7, so index 0 is
        /// day1; remainingDemand must be non-null or the read throws.
        /// </summary>
        public Classes[] RemainingDemand { get { return new Classes[] {  remainingDemand.day1,
                                                                        remainingDemand.day2,
                                                                        remainingDemand.day3,
                                                                        remainingDemand.day4,
                                                                        remainingDemand.day5,
                                                                        remainingDemand.day6,
                                                                        remainingDemand.day7 }; } }
    }

    [Serializable]
    public class RemainingDemand
    {
        public Classes day1;
        public Classes day2;
        public Classes day3;
        public Classes day4;
        public Classes day5;
        public Classes day6;
        public Classes day7;
    }

    [Serializable]
    public class City
    {
        public string start;
        public string end;
    }

    #endregion

    #region PlanningMove
    [Serializable]
    public class PlanningMoveResult : APIJSON.GLOBAL.BaseMessage
    {
        /// <summary>
        /// AddPlanning comes through one of the namespaces imported above.
        /// </summary>
        public AddPlanning planning;
    }
    #endregion
}
