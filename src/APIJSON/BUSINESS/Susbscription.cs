/*
 * Serializable subscription reply: Susbscription wraps one Offers record holding a name, an amount
 * and a discounted amount.
 */
using APIJSON.GLOBAL;

namespace APIJSON.BUSINESS
{
    [System.Serializable]
    public class Susbscription : BaseMessage
    {
        public Offers offers;
    }

    [System.Serializable]
    public class Offers
    {
        public int id;
        public string name;
        public double amount;
        public double amountDiscount;
    }
}
