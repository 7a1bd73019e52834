/*
 * Serializable data holder pairing an int count with a long total.
 */
using System;

namespace APIJSON.ACCOUNT.SPONSORSHIP
{
	[Serializable]
	public class News
	{
		public int countNewSponsees;

		public long totalNewGains;
	}
}
