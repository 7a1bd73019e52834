/*
 * Internal audit response, also wrapping an AuditWithInt audit.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.AUDIT
{
	[System.Serializable]
	public class InternalAuditResult : BaseMessage
	{
		public AuditWithInt audit;
	}

}
