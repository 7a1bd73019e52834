/*
 * Pairs a category id with a service id as one serializable value.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.EVENT
{
	[Serializable]
	public class ServiceTarget
	{
		public int categoryId;

		public int serviceId;
	}
}
