/*
 * Serializable holder of two public int fields, A and D.
 */
using System;

namespace APIJSON.AIRCRAFTS
{
	[Serializable]
	public class MaintenanceCost
	{
		public int A;

		public int D;
	}
}
