/*
 * Serializable ranking record: rank, stars, message, nested Gains, two long values, and a season
 * number with APIJSON.GLOBAL start and end dates.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.AIRLINE
{
	[Serializable]
	public class RankingsTycoon
	{
		public int rank;

		public Gains gains;

		public string message;

		public long valorization;

		public long structuralprofit;

		public int stars;

		public int season;

		public APIJSON.GLOBAL.DateTime startDate;

		public APIJSON.GLOBAL.DateTime endDate;
	}
}
