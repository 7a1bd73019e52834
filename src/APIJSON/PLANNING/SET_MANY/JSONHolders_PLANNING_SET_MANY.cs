/*
 * Serializable holders for setting many plannings at once: a planning lists aircraft, each
 * aircraft lists routes, and each route lists its take-off times.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;

namespace APIJSON.PLANNING.SET_MANY
{
	#region SubObjects
	[Serializable]
	public class Planning
	{
		public Aircraft[] aircrafts;
	}

	[Serializable]
	public class Aircraft
	{
		public int id;
		public Route[] routes;
	}

	[Serializable]
	public class Route
	{
		public int id;
		/// <summary>
		/// [SerializeField] lets Unity's serializer include this private array under the name tots,
		/// while TakeOffTimes gives read and write access to that same array.
		/// </summary>
		[SerializeField]
		private int[] tots;

		public int[] TakeOffTimes
		{
			get { return tots; }
			set { tots = value; }
		}
	}
	#endregion
}
