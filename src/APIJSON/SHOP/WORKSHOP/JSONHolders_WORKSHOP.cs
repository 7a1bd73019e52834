/*
 * Serializable holder for an aircraft's technical details in the workshop shop, such as range,
 * consumption, speed, seats, wear speed and haul.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;

namespace APIJSON.SHOP.WORKSHOP
{
	#region SubObjects

	[Serializable]
	public class AircraftDetails
	{
		public string tooltip;
		public string name;
		public int range;
		public int category;
		public double consumption;
		public int speed;
		public int seatsNbr;
		public double wearSpeed;
		public string haul;
	}

	#endregion
}
