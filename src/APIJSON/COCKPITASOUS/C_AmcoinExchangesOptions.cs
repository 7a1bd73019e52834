/*
 * One exchange option record: an id, an int cost and a ticket count.
 */
using System;

namespace APIJSON.COCKPITASOUS
{
	[Serializable]
	public class AmCoinExchangesOptions
	{
		public int id;

		public int cost;

		public int tickets;
	}
}
