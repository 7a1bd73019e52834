/*
 * ServicesCategory wraps one ServiceCategory, which lists services, each with bonuses; Carac
 * entries appear both on the category and on every bonus.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.SERVICES
{
    [Serializable]
    public class ServicesCategory : BaseMessage
    {
        public ServiceCategory serviceCategory;
    }

    [Serializable]
    public class ServiceCategory
    {
        public int id;
        public bool isCargo;
        public string label;
        public string picto;
        public ServiceList[] serviceList;
        public Carac[] caracList;
    }

    [Serializable]
    public class ServiceList
    {
        public int id;
        public bool isDisable;
        public float timeRemaining;
        public string label;
        /// <summary>
        /// Typed int despite the is prefix, so it holds a number rather than a flag.
        /// </summary>
        public int isBonusId;
        public Bonus[] bonusList;
    }

    [Serializable]
    public class Bonus
    {
        public int id;
        public bool unlocked;
        public string label;
        public string picture;
        public string description;
        public Carac[] caracList;
    }

    [Serializable]
    public class Carac
    {
        public string name;
        public string image;
        public string label;
        /// <summary>
        /// A double, so fractional values are kept.
        /// </summary>
        public double value;
        public string description;
    }
}
