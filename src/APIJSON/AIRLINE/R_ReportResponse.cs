/*
 * BaseMessage subtype adding only the count of reports left.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.AIRLINE
{
	[Serializable]
	public class ReportResponse : BaseMessage
	{
		public int reportsLeft;
	}
}
