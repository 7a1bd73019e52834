/*
 * EventList wraps an array of Event records. Each record has a start and finish time, an amount, a
 * type string and a label.
 */
using APIJSON.GLOBAL;

namespace APIJSON.EVENT
{
    [System.Serializable]
    public class EventList : BaseMessage
    {
        public Event[] list;
    }

    [System.Serializable]
    public class Event
    {
        public int id;
        public string amcoinstransactionlist_id;
        public string type; // AmCoins / Cash / ...
        public int amount;
        public DateTime createdAt;
        public DateTime finishAt;
        public string label;
        /// <summary>
        /// A new instance starts at -1 rather than 0.
        /// </summary>
        public int objectid = -1;
    }
}
