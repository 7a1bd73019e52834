/*
 * Serializable reporting state made of four boolean flags, a reports-left count and an array of
 * Options, where each option is a name, a label and an int threshold.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.AIRLINE
{
	[Serializable]
	public class Reporting
	{
		public bool isBannedReporting;

		public bool selfInspect;

		public bool alreadyReported;

		public bool isBannedName;

		public int reportsLeft;

		public Options[] options;
	}

	[Serializable]
	public class Options
	{
		public string name;

		public string label;

		public int threshold;
	}
}
