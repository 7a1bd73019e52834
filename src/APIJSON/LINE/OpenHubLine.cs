/*
 * Serializable list of lines that can be opened from a hub, each with airport identity, activity,
 * distance, tax, category, a Price and an Audit. Price holds raw, subvention and final amounts as
 * floats. Audit carries per-class passenger counts, a reliability index with a message, a date and
 * an integer price.
 */
using System;
using APIJSON.GLOBAL;
using DateTime = APIJSON.GLOBAL.DateTime;

namespace APIJSON.LINE
{
    [Serializable]
    public class OpenHubLine : BaseMessage
    {
        public OpenHubLineLine[] list;
    }

    [Serializable]
    public class OpenHubLineLine 
    {
        public int id;
        public string iata;
        public string name;
        public string city;
        public int activity;
        public int distance;
        public double tax;
        public int category;
        public Price price;
        public Audit audit;
    }

    [Serializable]
    public class Price
    {
        public float raw;
        public float subvention;
        public float final;
    }

    [Serializable]
    public class Audit
    {
        public Pax pax;
        public Reliability reliability;
        public DateTime date;
        public int price;
    }

    [Serializable]
    public class Pax
    {
        public int eco;
        public int bus;
        public int first;
        public int cargo;
    }

    [Serializable]
    public class Reliability
    {
        public int index;
        public string message;
    }
}
