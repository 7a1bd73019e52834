/*
 * Serializable record of two int amounts and a float rate.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.EVENT
{
	[Serializable]
	public class Mafia
	{
		public int researchDollars;

		public float rate;

		public int dollarsAmount;
	}
}
