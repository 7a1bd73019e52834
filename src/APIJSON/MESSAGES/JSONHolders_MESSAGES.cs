/*
 * Serializable holders for message endpoints: two result shapes that each wrap an int unread count
 * under a messages key, and a recipient list. Every result derives from BaseMessage.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;

namespace APIJSON.MESSAGES
{
	[Serializable]
	public class MessageUnread : APIJSON.GLOBAL.BaseMessage
	{
		public MessageUnreadcount messages;

	}

	[Serializable]
	public class MessageUnreadcount 
	{
		public int unread;
	}

	[Serializable]
    public class UnreadMessageResult : APIJSON.GLOBAL.BaseMessage
    {
        public UnreadMessageCount messages;
    }

    [Serializable]
    public class UnreadMessageCount
    {
        public int unread;
    }

	[Serializable]
	public class RecipientList : APIJSON.GLOBAL.BaseMessage
	{
		public Recipient[] recipients;

	}

	/// <summary>
	/// One selectable recipient, with both a label and a value string plus the player pseudo and
	/// airline name.
	/// </summary>
	[Serializable]
	public class Recipient 
	{
		public int id;
		public string label;
		public string value;
		public string pseudo;
		public string airlineName;
	}
}
