/*
 * Two serializable int counters; liveriesSoldCount starts at -1 instead of zero.
 */
using System;

namespace APIJSON.AIRLINE
{
	[Serializable]
	public class PainterMarket
	{
		public int liveriesSoldCount = -1;

		public int amCoinsEarnedAmount;
	}
}
