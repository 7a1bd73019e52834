/*
 * Hub audit response whose audit field is typed AuditWithString.
 */
using System;
using APIJSON.GLOBAL;


namespace APIJSON.AUDIT
{
	[System.Serializable]
	public class ExternalAuditHubResult : BaseMessage
	{
		public AuditWithString audit;
	}

}
