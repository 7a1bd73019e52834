/*
 * Serializable message that extends BaseMessage with one Gazette.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.GAZETTE
{
    [Serializable]
    public class GazetteRequest : BaseMessage
    {
        public Gazette gazette;
    }
}
