/*
 * Serializable message that adds no fields to BaseMessage, so only the inherited content is
 * carried.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.SHOW_FLIGHTS
{
    [Serializable]
    public class ShowFlightResult : BaseMessage
    {
        
    }
}
