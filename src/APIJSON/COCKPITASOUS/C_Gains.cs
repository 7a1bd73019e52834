/*
 * Serializable int array of lots with a Label; a separate type from AIRLINE.Gains.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.COCKPITASOUS
{
	[Serializable]
	public class Gains
	{
		public int[] lots;

		public Label label;
	}
}
