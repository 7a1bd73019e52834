/*
 * Shop response holding a list of Offer entries and two single offers.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.SHOP.AMCTC
{
    [Serializable]
    public class AMCTC : BaseMessage
    {
        public Offer[] list;
        public Offer specialOffer;
        public Offer newSpecialOffer;
    }
}
