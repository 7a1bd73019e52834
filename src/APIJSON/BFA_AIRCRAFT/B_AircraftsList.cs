/*
 * BaseMessage subtype carrying an array of SimpleAircraftProfile entries.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.BFA_AIRCRAFT
{
	[Serializable]
	public class AircraftsListResult : BaseMessage
	{
		public SimpleAircraftProfile[] aircraftList;
	}
}
