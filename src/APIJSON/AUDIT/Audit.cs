/*
 * Serializable audit records. Audit holds a date, tax, activity, and price and demand per class.
 * Its two subclasses differ in reliability: one has a string with demand percentiles, the other an
 * int.
 */
using APIJSON.GLOBAL;

namespace APIJSON.AUDIT
{
    [System.Serializable]
    public class AuditWithString : Audit
    {
        public string reliability;
        public APIJSON.HUBS.AuditPercentiles demandPercentiles;
    }

    [System.Serializable]
    public class AuditWithInt : Audit
    {
        public int reliability;
    }

    public class Audit
    {
        public DateTime date;
        public double tax;
        public int activity;
        public Classes price;
        public Classes demand;
    }

    [System.Serializable]
    public class Classes
    {
        public int eco;
        public int bus;
        public int first;
        public int cargo;

        /// <summary>
        /// Maps 0 to eco, 1 to bus, 2 to first and 3 to cargo. Any other index, such as 4 or -1,
        /// falls back to eco instead of throwing.
        /// </summary>
        public int this[int index]
        {
            get
            {
                switch (index){
                    case 0:
                        return eco;
                    case 1:
                        return bus;
                    case 2:
                        return first;
                    case 3:
                        return cargo;
                }
                return eco;
            }
        }
    }
}
