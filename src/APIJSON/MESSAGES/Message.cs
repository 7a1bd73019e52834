/*
 * Serializable mailbox messages. MessageIncome carries received messages and MessageOutcome
 * carries sent ones. Received messages track read state, whether a reply is allowed, and the
 * sender by both name and id. Sent messages record the recipient by name only.
 */
using System;
using APIJSON.GLOBAL;
using DateTime = APIJSON.GLOBAL.DateTime;

namespace APIJSON.MESSAGES
{
    [Serializable]
    public class MessageIncome : BaseMessage
    {
        public IncomeMessage[] messages;
    }

    [Serializable]
    public class MessageOutcome : BaseMessage
    {
        public OutcomeMessage[] messages;
    }

    [Serializable]
    public class IncomeMessage
    {
        public int id;
        public DateTime receptionDate;
        public string title;
        public string content;
        public string expeditor;
        public bool isRead;
        public bool canReply;
        public int expeditorId;
    }

    [Serializable]
    public class OutcomeMessage
    {
        public int id;
        public DateTime sentDate;
        public string title;
        public string content;
        public string recipient;
    }
}
