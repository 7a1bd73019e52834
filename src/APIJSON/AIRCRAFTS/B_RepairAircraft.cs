/*
 * BaseMessage subtype whose only added field is an array of Event records.
 */
using System;
using APIJSON.EVENT;
using APIJSON.GLOBAL;

namespace APIJSON.AIRCRAFTS
{
	[Serializable]
	public class RepairedAircraft : BaseMessage
	{
		public Event[] events;
	}
}
