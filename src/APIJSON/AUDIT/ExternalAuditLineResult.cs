/*
 * Line audit response whose audit field is typed AuditWithInt.
 */
using System;
using APIJSON.GLOBAL;


namespace APIJSON.AUDIT
{
	[System.Serializable]
	public class ExternalAuditLineResult : BaseMessage
	{
		public AuditWithInt audit;
	}

}
