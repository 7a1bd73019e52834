/*
 * Plain serializable record holding an id, display order, success value and reward fields.
 */
using System;

namespace APIJSON.AGENDA
{
	[Serializable]
	public class Step
	{
		public int id;

		public int displayOrder;

		public long successValue;

		public string rewardType;

		public int rewardAmount;
	}
}
