/*
 * Serializable message type adding no fields to what BaseMessage carries.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.ACCOUNT.DELETE_TOKENS
{
	[Serializable]
	public class DeleteTokens : BaseMessage
	{
	}
}
