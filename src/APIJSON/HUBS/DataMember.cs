/*
 * Hub payloads: audit percentiles, hub sell prices, the answer to selling a hub, the full view of
 * a frozen hub and the details of unfreezing one. CaracCategory values add up by name through the
 * + operator. The Add extension applies that operator across two arrays, so two sets of
 * characteristics can be summed category by category. UnfreezeCondition pairs a validity flag with
 * a typed detail, so each condition in ViewUnfreezeDetails can carry a date or a number.
 */
using System;
using System.Linq;
using APIJSON.AIRCRAFTS;
using APIJSON.AUDIT;
using APIJSON.IATA;
using UnityEngine;
using Event = APIJSON.EVENT.Event;

namespace APIJSON.HUBS
{
    #region AuditPercentiles

    [Serializable]
    public class AuditPercentiles
    {
        /// <summary>
        /// Each percentile starts at -1, so one that the data never sets can be told apart from a
        /// real 0.
        /// </summary>
        public float eco = -1;
        public float bus = -1;
        public float first = -1;
        public float cargo = -1;
    }

    #endregion AuditPercentiles
    
    #region HubSellPrices

    [Serializable]
    public class HubSellPrices : GLOBAL.BaseMessage
    {
        public Prices prices;
    }

    [Serializable]
    public class Prices
    {
        public int hubSellPrice;
        public int linesSellPrice;
        /// <summary>
        /// The total is a long while the two parts are int; nothing here checks that it equals
        /// their sum.
        /// </summary>
        public long totalSellPrice;
    }

    #endregion HubSellPrices

    #region HubSell

    [Serializable]
    public class HubSell : GLOBAL.BaseMessage
    {
        public AircraftProfile aircraftWeShouldWaitProfile;
        public IATAIdleWorker iata;
    }

    #endregion HubSell

    #region FrozenHub

    [Serializable]
    public class FrozenHub : GLOBAL.BaseMessage
    {
        public int id;
        public string name;
        public int income;
        public int lineDistance;
        public int countAircrafts;
        public string description;
        public FrozenLine[] lines;
        public Caracs caracs;
        public Iata iata;
    }

    [Serializable]
    public class Caracs
    {
        public CaracCategory[] services;
        public CaracCategory[] iata;
        public CaracCategory[] research;
        public CaracCategory[] achievement;
    }

    public static class CaracCategoryExtend
    {
        /// <summary>
        /// Returns a new array with the length and order of a. Each entry of a is added to the
        /// first entry of b with the same name, or to an empty entry of that name with value 0.
        /// Names found only in b are dropped, and duplicates in b after the first are ignored.
        /// Example: a {services 3, iata 2} with b {iata 5, bonus 1} gives {services 3, iata 7}.
        /// Neither array may be null or hold null entries.
        /// </summary>
        public static CaracCategory[] Add(this CaracCategory[] a, CaracCategory[] b)
        {
            CaracCategory[] result = new CaracCategory[a.Length];
            for (var i = 0; i < a.Length; i++)
            {
                result[i] = a[i] + (b.Where(x => x.name == a[i].name).FirstOrDefault() ?? new CaracCategory { name = a[i].name });
            }

            return result;
        }
    }

    [Serializable]
    public class CaracCategory
    {
        public string name;
        public string label;
        public string image;
        public int value;

        /// <summary>
        /// Throws ArgumentException when the names differ. Otherwise returns a new object with a's
        /// name, label and image and the summed value, leaving both operands unchanged. b's label
        /// and image are not used, and a null operand throws.
        /// </summary>
        public static CaracCategory operator +(CaracCategory a, CaracCategory b)
        {
            if (a.name != b.name)
            {
                throw new ArgumentException();
            }

            return new CaracCategory { name = a.name, label = a.label, image = a.image, value = a.value + b.value };
        }
    }

    [Serializable]
    public class FrozenLine
    {
        public int id;
        public string name;
        public string flagPath;
        public int distance;
        public int ca;
        public int benefits;
        public int performance;
        public Classes remainingDemand;
    }

    [Serializable]
    public class Iata
    {
        public AgencyWorker agencyWorker;
        public Recruits recruits;
        public Staff[] staff;
    }

    [Serializable]
    public class Staff
    {
        public int id;
        public string label;
        public int displayOrder;
        public int workers;

        public Level[] levels;
    }

    [Serializable]
    public class Level
    {
        public int id;
        public string label;
        public int displayOrder;

        public CourseData[] courses;
    }

    [Serializable]
    public class CourseData
    {
        public int id;
        public string label;
        public int displayOrder;
        public int workers;
    }

    [Serializable]
    public class Recruits
    {
        public int id;

        public string label;

        public int workers;
    }

    [Serializable]
    public class AgencyWorker
    {
        public int id;
        public string label;
        public int workers;
    }

    #endregion FrozenHub

    #region UnfreezeDetails

    [Serializable]
    public class UnfreezeDetails : GLOBAL.BaseMessage
    {
        public UnfreezeProfile profile;
        public ViewUnfreezeDetails viewUnfreezeDetails;
    }

    [Serializable]
    public class UnfreezeProfile
    {
        public bool eligible;
        public int eligibility;
        public int cost;
        public LineDistances lineDistances;
        public Workers workers;
        public CaracHaveChanged caracHaveChanged;
    }

    [Serializable]
    public class CaracHaveChanged
    {
        public bool services;
        public bool iata;
        public bool research;
        public bool achievement;
    }

    [Serializable]
    public class ViewUnfreezeDetails
    {
        public UnfreezeCondition<DateTime> hasNoUnfrozenHubRecently;
        public UnfreezeCondition<int> hasNoUnfreezeEvent;
        public UnfreezeCondition<int> KmLessThanLimit;
        public UnfreezeCondition<int> unfreezePrice;
        public UnfreezeCondition<int> all;
    }

    [Serializable]
    public class UnfreezeCondition<T>
    {
        public bool isValid;
        /// <summary>
        /// For each condition the detail type is fixed by its field in ViewUnfreezeDetails, and
        /// isValid is read separately from it.
        /// </summary>
        public T detail;
    }

    [Serializable]
    public class LineDistances
    {
        public int before;
        public int after;
        public int limit;
    }

    [Serializable]
    public class Workers
    {
        public int before;
        public int after;
    }
    #endregion UnfreezeDetails
}
