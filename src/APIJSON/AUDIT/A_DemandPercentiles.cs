/*
 * Serializable set of four floats keyed eco, bus, first and cargo.
 */
using System;

namespace APIJSON.AUDIT
{
	[Serializable]
	public class DemandPercentiles
	{
		public float eco;

		public float bus;

		public float first;

		public float cargo;
	}
}
