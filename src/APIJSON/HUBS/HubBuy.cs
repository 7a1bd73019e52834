/*
 * Serializable message describing one hub purchase: the hub's id, name, flag image path and the id
 * of its airport.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.HUBS
{
    [Serializable]
    public class HubBuy : BaseMessage
    {
        public HubBuyHub hub;
    }

    [Serializable]
    public class HubBuyHub
    { 
        public int id;
        public string name;
        public string flagPath;
        public int airportId;
    }
}
