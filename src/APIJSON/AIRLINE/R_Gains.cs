/*
 * Gains pairs a badge id with a nested Rewards object of four int amounts.
 */
using System;

namespace APIJSON.AIRLINE
{
	[Serializable]
	public class Rewards
	{
		public int dollars;

		public int TC;

		public int AmCoins;

		public int amplusDays;
	}

	[Serializable]
	public class Gains
	{
		public int badgeId;

		public Rewards rewards;
	}
}
