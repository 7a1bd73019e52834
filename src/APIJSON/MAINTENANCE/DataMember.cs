/*
 * Data classes for maintenance: BobEndGameData carries end-of-game figures built in code through
 * its constructor, BobEndGameResult returns a resume with balances, repair rate and checked
 * aircraft, and the auto-maintenance types hold per-haul wear settings and the events returned
 * after automatic maintenance.
 */
using System;
using UnityEngine;

namespace APIJSON.MAINTENANCE
{
    #region BobEndGameResult

    [Serializable]
    public class BobEndGameData
    {
        public int airlineId;
        public int billets;
        public int objects;
        public int finalMultiplier;
        public int amcoins;
        public int withPiston;
        public int timestamp;

        /// <summary>
        /// Each argument goes to the field of the same name; withPiston is an int here while
        /// BobEndGameResume.withPiston is a bool, and as the only constructor it removes the
        /// implicit parameterless one.
        /// </summary>
        public BobEndGameData(int airlineId, int billets, int objects, int finalMultiplier, int amcoins, int withPiston, int timestamp)
        {
            this.airlineId = airlineId;
            this.billets = billets;
            this.objects = objects;
            this.finalMultiplier = finalMultiplier;
            this.amcoins = amcoins;
            this.withPiston = withPiston;
            this.timestamp = timestamp;
        }
    }

    [Serializable]
    public class BobEndGameResult : GLOBAL.BaseMessage
    {
        public BobEndGameResume resume;
    }

    [Serializable]
    public class BobEndGameResume
    {
        public int costToPlay;
        public float billetsRelated;
        public int timeMark;
        public int billets;
        public int objects;
        public int finalMultiplier;
        public int amcoins;
        public bool withPiston;
        public int travelCardBalance;
        public int amcoinsBalance;
        public float repairRate;
        public AircraftChecked[] aircraftsChecked;
        public TravelCardBonus travelCardBonus;
    }

    [Serializable]
    public class AircraftChecked
    {
        public int id;
        public string name;
        public float wear;
        public string mark;
        public Model model;
        public Skins skins;
        public float initialDurability;
    }

    #endregion BobEndGameResult

    #region MaintenanceAuto
   
    [Serializable]
    public class MaintenanceAutoResult : GLOBAL.BaseMessage
    {
        public MaintenanceAuto maintenanceAuto;
    }

    [Serializable]
    public class MaintenanceAuto
    {
        /// <summary>
        /// Short, medium and long haul each pair a wear float with an active flag; minValueOfWear
        /// stands beside them as one shared field.
        /// </summary>
        public float shortHaulWear;
        public bool shortHaulActiv;
        public float mediumHaulWear;
        public bool mediumHaulActiv;
        public float longHaulWear;
        public bool longHaulActiv;
        public float minValueOfWear;
    }
  
    #endregion MaintenanceAuto

    #region PostMaintenanceAutoDone

    [Serializable]
    public class PostMaintenanceAutoDone : GLOBAL.BaseMessage
    {
        /// <summary>
        /// The events array is the only field added to BaseMessage.
        /// </summary>
        public EVENT.Event[] events;
    }

    #endregion PostMaintenanceAutoDone
}
