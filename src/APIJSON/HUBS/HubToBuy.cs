/*
 * Two hub responses: HubToBuy lists HubToBuyHub entries and HubsRequest lists Hubs entries, each a
 * flat record of one hub's figures.
 */
using System;
using APIJSON.GLOBAL;
using DateTime = APIJSON.GLOBAL.DateTime;

namespace APIJSON.HUBS
{
    [Serializable]
    public class HubToBuy : BaseMessage
    {
        public HubToBuyHub[] hubs;
    }

    [Serializable]
    public class HubsRequest : BaseMessage
    { 
        public Hubs[] hubs;
    }
    
    [Serializable]
    public class Hubs
    { 
        public int id;
        public string name;
        public string flagPath;
        /// <summary>
        /// ca, benefits and tax are double here, while HubToBuyHub uses float for money and int for
        /// tax, so values copied between the two need conversion.
        /// </summary>
        public double ca;
        public double benefits;
        public int airportId;
        public int performance;
        public int category;
        public double tax;
        public int aircraftCount;
    }
    
    [Serializable]
    public class HubToBuyHub 
    { 
        public int id;
        public string iata;
        public string name;
        public string city;
        public int activity;
        public float paxByLine;
        public int countryCode2;
        public string flagPath;
        public int category;
        public float price;
        public float subvention;
        /// <summary>
        /// Stored as received; this type does not compute it from price and subvention.
        /// </summary>
        public float priceToPay;
        public int externalAuditCost;
        /// <summary>
        /// This is the aliased wrapper, not System.DateTime, so its date string needs converting
        /// before use.
        /// </summary>
        public DateTime lastAuditPurchaseDate;
        public int tax;
        public int auditEcoPassenger;
        public int auditBusPassenger;
        public int auditFirstPassenger;
        public int auditCargo;
        public AuditPercentiles auditPercentiles;
    }
}
