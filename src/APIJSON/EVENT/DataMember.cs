/*
 * Payloads about validating events. ValidatedEvent returns the validated type and list along with
 * service, mafia, maintenance and training entries and a cargo flag, while ValidateAllEvent
 * reports only the cargo flag; both carry the common status of BaseMessage. ChildrenEvent
 * describes one sub-entry with its amount and label.
 */
using System;
using APIJSON.ACCOUNT.SPONSORSHIP;
// using APIJSON.ACCOUNT.WORKSHOP;
using APIJSON.AGENDA;
using APIJSON.ALERTS;
using APIJSON.ALLIANCE;
using APIJSON.FLIGHT;
using APIJSON.GLOBAL;
using APIJSON.GIFTS;
using APIJSON.MESSAGES;
using APIJSON.USER;
// using File = Global.File;

namespace APIJSON.EVENT
{
    [Serializable]
    public class ChildrenEvent
    {
        public int id;
        public string type;
        public bool isRental;
        public string amcoinstransactionlist_id;
        public int amount;
        public string label;
        /// <summary>
        /// objectid starts at -1, so an entry whose data never sets it can be told apart from one
        /// with id 0.
        /// </summary>
        public int objectid = -1;
    }

    #region ValidatedEvent
    
    [Serializable]
    public class ValidatedEvent : GLOBAL.BaseMessage
    {
        public string type;
        public ValidatedEventInList[] list;
        public ServiceTarget serviceTarget;
        public Mafia[] mafia;
        public Maintenance[] maintenance;
        public IATATraining[] iataTraining;
        public bool hasCargo;
    }

    [Serializable]
    public class ValidateAllEvent : GLOBAL.BaseMessage
    {
        public bool hasCargo;
    }

    #endregion
}
