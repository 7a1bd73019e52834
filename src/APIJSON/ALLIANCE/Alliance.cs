/*
 * Serializable data shapes for alliance responses. Alliance wraps a single Profile, AllianceWall
 * carries an array of News items, and UnreadResult wraps an unread count. The nested classes hold
 * plain public fields with no logic, so their field names must match the keys in the parsed
 * payload. PublishResult adds nothing to BaseMessage.
 */
using APIJSON.GLOBAL;

namespace APIJSON.ALLIANCE
{
    [System.Serializable]
    public class Alliance : BaseMessage
    {
        public Profile profile;
    }

    [System.Serializable]
    public class AllianceWall : BaseMessage
    {
        public News[] news;
    }

    /// <summary>
    /// Two Message fields share one author/airline/role/text shape, and three nested objects group
    /// the hub-sharing, bulk-purchase and research figures.
    /// </summary>
    [System.Serializable]
    public class Profile
    {
        public int id;
        public string name;
        public int rank;
        public Message description; // do not use =>  changed by managementMessage,
        public Message managementMessage;
        public DateTime createdDate;
        public double weeklyTax;
        public int airlinesCount;
        public double money;
        public double weeklyIncome;
        public HubSharing hubSharing;
        public BulkPurchase bulkPurchase;
        public Reasearch research;
    }

    [System.Serializable]
    public class Message
    {
        public string author;
        public string airline;
        public string role;
        public string message;
    }

    [System.Serializable]
    public class HubSharing
    {
        public int hubsCount;
        public double linetax;
        public double linesSharedDistance;
    }

    [System.Serializable]
    public class BulkPurchase
    {
        public int purchasedAircraftsCount;
        public double maxDiscountValue;
        public double maxPurchaseHelpValue;
        public double monthlyReduction;
    }

    /// <summary>
    /// The type name is spelled this way, and the research field of Profile refers to it by that
    /// spelling.
    /// </summary>
    [System.Serializable]
    public class Reasearch
    {
        public double progress;
        public int unlocked;
    }

    [System.Serializable]
    public class News
    {
        public int id;
        public string title;
        public string content;
        public DateTime publishedAt;
        public string type;
    }

    /// <summary>
    /// No fields of its own, so a publish reply carries only what BaseMessage holds.
    /// </summary>
    [System.Serializable]
    public class PublishResult : BaseMessage
    {
    }

    [System.Serializable]
    public class UnreadResult : BaseMessage
    {
        /// <summary>
        /// Despite its name, this field holds one UnreadCount object and not any News items.
        /// </summary>
        public UnreadCount news;
    }

    [System.Serializable]
    public class UnreadCount
    {
        public int count;
    }
}
