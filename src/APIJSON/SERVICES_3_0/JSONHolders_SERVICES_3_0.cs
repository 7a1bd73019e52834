/*
 * Serializable holders for the full services tree, plus helpers that search it. Categories hold
 * services and services hold bonuses. A bonus lists characteristics only by name and value
 * (CaracLight). The full descriptions (Carac) sit once at the top of the result, and the helpers
 * join the two into CaracFull by name. A further overload converts the dashboard's
 * APIJSON.SERVICES.Carac, which already carries a value.
 */
using System;
using UnityEngine;
using APIJSON.GLOBAL;

namespace APIJSON.SERVICES_3_0
{
	[Serializable]
	public class ServicesFullTreeResult : BaseMessage
	{
        public ServiceCategory[] serviceCategory;
        /// <summary>
        /// Shared characteristic descriptions; bonuses point at them by name through CaracLight.
        /// </summary>
        public Carac[] caracList;
    }

    [Serializable]
    public class ServiceCategory
    {
        public int id;
        public bool isCargo;
        public string label;
        public string picto;
        public Service[] serviceList;
    }

    [Serializable]
    public class Service
    {
        public int id;
        public bool isDisable;
        public float timeRemaining;
        public string label;
        /// <summary>
        /// An int field, not a bool, despite the name.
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
        /// <summary>
        /// Names and values only; pass them with the top-level caracList to GetCaracFull to get the
        /// labels, images and descriptions.
        /// </summary>
        public CaracLight[] caracList;
        public int researchCode;
    }

    [Serializable]
    public class CaracLight
    {
        public string name;
        public double value;
    }

    [Serializable]
    public class Carac
    {
        public string name;
        public string label;
        public string image;
        public string description;
    }

    [Serializable]
    public class CaracFull : Carac
    {
        public double value;

        /// <summary>
        /// C# drops the implicit parameterless constructor once others are declared, so it is
        /// declared here to stay available.
        /// </summary>
        public CaracFull() { }

        /// <summary>
        /// Takes name, label, description and image from the description and the value from the
        /// caller.
        /// </summary>
        public CaracFull(Carac carac, double value)
        {
            this.name = carac.name;
            this.label = carac.label;
            this.description = carac.description;
            this.image = carac.image;
            this.value = value;
        }

        /// <summary>
        /// Converts the dashboard type, which already has a value, so all five fields come from the
        /// one argument.
        /// </summary>
        public CaracFull(APIJSON.SERVICES.Carac carac)
        {
            this.name = carac.name;
            this.label = carac.label;
            this.description = carac.description;
            this.image = carac.image;
            this.value = carac.value;
        }
    }

    public static class Utils
    {
        /// <summary>
        /// Walks categories, then services, then bonuses in array order and returns the first bonus
        /// whose researchCode matches, or null when none does; every array on the way must be
        /// non-null.
        /// </summary>
        public static Bonus GetBonus(this ServicesFullTreeResult servicesFullTree, int researchCode)
        {
            foreach (ServiceCategory category in servicesFullTree.serviceCategory)
            {
                foreach (Service service in category.serviceList)
                {
                    foreach (Bonus bonus in service.bonusList)
                    {
                        if (bonus.researchCode == researchCode)
                            return bonus;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns a CaracFull for the first description whose name equals this light's name,
        /// carrying the light's value; returns null when no name matches.
        /// </summary>
        public static CaracFull GetCaracFull(this CaracLight caracLight, Carac[] caracList)
        {
            foreach (Carac carac in caracList)
            {
                if (carac.name.Equals(caracLight.name))
                    return new CaracFull(carac, caracLight.value);
            }
            return null;
        }

        /// <summary>
        /// Maps each light one to one, so the result has the same length and holds null where no
        /// name matched; for example lights named speed and comfort against a list that only
        /// describes speed give a CaracFull for speed and then null. A null light array gives null.
        /// </summary>
        public static CaracFull[] GetCaracFull(CaracLight[] caracLightList, Carac[] caracList)
        {
            if (caracLightList == null)
                return null;

            int size = caracLightList.Length;
            CaracFull[] caracFullList = new CaracFull[size];
            for (int id = 0; id < size; id++)
            {
                caracFullList[id] = GetCaracFull(caracLightList[id], caracList);
            }
            return caracFullList;
        }

        /// <summary>
        /// Converts each dashboard characteristic in order; a null array gives null and an empty
        /// one gives an empty array.
        /// </summary>
        public static CaracFull[] GetCaracFull(SERVICES.Carac[] caracList)
        {
            if (caracList == null)
                return null;

            int size = caracList.Length;
            CaracFull[] caracFullList = new CaracFull[size];
            for (int id = 0; id < size; id++)
            {
                caracFullList[id] = new CaracFull(caracList[id]);
            }
            return caracFullList;
        }
    }
}
