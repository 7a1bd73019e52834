/*
 * Maintenance extends ValidatedEventInList with an event id and a check type; IATATraining pairs a
 * long trained-worker total with a course of id, domain and level.
 */
using System;
using APIJSON.EVENT;

namespace APIJSON.EVENT
{
	[Serializable]
	public class Maintenance : ValidatedEventInList
	{
		public int aircraftMaintenanceEventId;

		public string checkType;
	}

	[Serializable]
	public class IATATraining
	{
		public long totalWorkersTrained;

		public IATACourseTo courseTo;
	}

	[Serializable]
	public class IATACourseTo
	{
		public int id;

		public string domain;

		public string level;
	}
}
