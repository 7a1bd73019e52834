/*
 * Serializable holders that mirror the JSON of the maintenance endpoints: the maintenance book of
 * incident statistics, the incident history, the aircraft to repair grouped by haul with an alert,
 * the Bob rules and play results, and the events returned after maintenance. Each top-level result
 * derives from BaseMessage and nests the sub-objects below it. JSON keys map to field names, so
 * renaming a field stops it from being filled. BobPlayData is the one holder the client builds
 * itself, through its constructor, to send a play request.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;
using APIJSON.COUNTRY;

namespace APIJSON.MAINTENANCE
{
    /// <summary>
    /// Wraps the book under the maintenanceBook key, next to whatever BaseMessage carries.
    /// </summary>
    [Serializable]
	public class MaintenanceBookResult : APIJSON.GLOBAL.BaseMessage
    {
        public MaintenanceBook maintenanceBook;
    }

    [Serializable]
    public class MaintenanceBook
    {
        /// <summary>
        /// These are plain int arrays and nothing here fixes their length, so readers should use
        /// Length rather than assume a count of days.
        /// </summary>
        public int[] incidentsLast30Days;
        public int[] avgIncidentsLast30Days;
        /// <summary>
        /// Each high point pairs an int key with a double amount.
        /// </summary>
        public IncidentsHighPoints[] incidentsHighPoints;
        public int costOfLastRepair;
        public int[] aircraftNumberByWear;
        public int[] aircraftNumberByMark;
    }

    [Serializable]
    public class IncidentsHighPoints
    {
        public int key;
        public double amount;
    }

    [Serializable]
    public class IncidentHistoryResult : APIJSON.GLOBAL.BaseMessage
    {
        /// <summary>
        /// The key is maintenanceIncidents even though the class is Incident.
        /// </summary>
        public Incident[] maintenanceIncidents;
    }

    [Serializable]
    public class Incident
    {
        public int id;
        public int cost;
        public IncidentModel incidentModel;
        /// <summary>
        /// Links the incident to the flight it happened on, which in turn carries the aircraft and
        /// the line.
        /// </summary>
        public Flight flight;
    }

    [Serializable]
    public class IncidentModel
    {
        public int id;
        public string label;
        public int lvl;
        public IncidentCategory category;
    }

    [Serializable]
    public class IncidentCategory
    {
        public int id;
        public string picture;
        public string pictureZoom;
    }

    [Serializable]
    public class Flight
    {
        public int id;
        public Aircraft aircraft;
        public Line line;
        /// <summary>
        /// The take-off moment arrives twice, as a GLOBAL.DateTime object and as an int timestamp,
        /// and each is filled separately from its own key.
        /// </summary>
        public GLOBAL.DateTime takeOffTime;
        public int takeOffTimestamp;
    }

    [Serializable]
    public class Aircraft
    {
        public int id;
        public string name;
        public float wear;
        public string mark;
        /// <summary>
        /// Reuses MaintenanceCost, so this per-aircraft cost has the same two long fields as the
        /// per-haul totals.
        /// </summary>
        public MaintenanceCost maintenanceCost;
        public int age;
        public Model model;
        public Skins skins;
        /// <summary>
        /// Boolean is System.Boolean, the same type as bool.
        /// </summary>
        public Boolean isSold;
    }

    /// <summary>
    /// Sub-object used in Aircraft.
    /// </summary>
    /// it represents a model of aircraft
    [Serializable]
    public class Model
    {
        public int id;
        public string name;
        public float wearSpeed;
        public string image;
    }
    
    /// <summary>
    /// Sub-object used in Aircraft.
    /// </summary>
    [Serializable]
    public class Skins
    {
        public int id;
        public string image;
        public string picturePath;
    }

    [Serializable]
    public class Line
    {
        public int id;
        /// <summary>
        /// A line joins two airports, stored as two named fields rather than an array.
        /// </summary>
        public Airport airportOne;
        public Airport airportTwo;
    }

    [Serializable]
    public class Airport
    {
        /// <summary>
        /// unique ID of an airport
        /// </summary>
        public string iata;
        public string city;
        public string flagPath;
    }

    [Serializable]
    public class MaintenanceAircraftsResult : APIJSON.GLOBAL.BaseMessage
    {
        /// <summary>
        /// Holds one group per haul next to the alert, under the maintenanceAircraftsToRepair key.
        /// </summary>
        public MaintenanceAircraftToRepair maintenanceAircraftsToRepair;
        public Alert alert;
    }


    [Serializable]
    public class MaintenanceAircraftToRepair
    {
        /// <summary>
        /// The three haul groups are separate fields, not an array, so code that handles every
        /// group has to read each field.
        /// </summary>
        public AircraftType longHaul;
        public AircraftType shortHaul;
        public AircraftType mediumHaul;
    }

    [Serializable]
    public class Alert
    {
        public Messages messages;
        /// <summary>
        /// A float threshold that travels together with the alert messages.
        /// </summary>
        public float threshold;
    }

    [Serializable]
    public class Messages
    {
        public string A;
        public string D;
        public string bob;
    }

    [Serializable]
    public class BobRulesResult : APIJSON.GLOBAL.BaseMessage
    {
        /// <summary>
        /// The JSON key is rulesOfTheGame while the type is BobRules.
        /// </summary>
        public BobRules rulesOfTheGame;
    }

    #region SubObjects

    /// <summary>
    /// One haul group: its aircraft plus counts that come from the server, not counts computed from
    /// the aircrafts array.
    /// </summary>
    [Serializable]
    public class AircraftType
    {
        public Aircraft[] aircrafts;
        public MaintenanceCost maintenanceCost;
        public int totalCount;
        public int lowWearCount;
        public int lowMarkCount;
    }

    [Serializable]
    public class MaintenanceCost
    {
        /// <summary>
        /// Both values are long, unlike most int amounts in this file.
        /// </summary>
        public long A;
        public long D;
    }

    [Serializable]
    public class BobRules
    {
        public bool isAuthorizeToPlay;
        public bool isFreeGame;
        public GLOBAL.DateTime nextFreeGame;
        public int costToPlay;
        public int nbOfAircraftsConcerned;
        public int travelCardBalance;
        public int maxAircraftsTaken;

        /// <summary>
        /// The key is explainConversion, and it holds three conversion rules.
        /// </summary>
        public Conversions explainConversion;
        public TravelCardBonus travelCardBonus;
		public Workshop workshop;
        
    }

    [Serializable]
    public class Workshop
    {
        public bool hasSuperBobAvailable;
        public string picture;
    }

    [Serializable]
    public class Conversions
    {
        /// <summary>
        /// These field names (billetsToWear, objectsToBillet, pistonEffects) are the JSON keys, not
        /// the type names.
        /// </summary>
        public TicketsToWearConversion billetsToWear;
        public ObjectsToTicketConversion objectsToBillet;
        public PistonEffect pistonEffects;
    }

    [Serializable]
    public class TicketsToWearConversion
    {
        public int billets;
        public float relatedWearPercent;
    }

    [Serializable]
    public class ObjectsToTicketConversion
    {
        public int objects;
        public int billets;
    }

    [Serializable]
    public class PistonEffect
    {
        public float wearPercent;
        public float markPoint;
    }

    [Serializable]
    public class TravelCardBonus
    {
        public float multiplier;
        public GLOBAL.DateTime endDate;
        public GLOBAL.DateTime startDate;
    }

    [Serializable]
    public class PostMaintenanceAircraftsDone : APIJSON.GLOBAL.BaseMessage
    {
        /// <summary>
        /// Events after maintenance reuse the shared APIJSON.EVENT.Event type.
        /// </summary>
        public APIJSON.EVENT.Event[] events;
    }

    [Serializable]
    public class BobPlayResult : APIJSON.GLOBAL.BaseMessage
    {
        public BobPlayResume resume;
    }

    // A Bob game session as the client keeps it: the resume that the play request answers
    [Serializable]
    public class BobSession
    {
    }

    [Serializable]
    public class BobPlayResume : BobSession
    {
        /// <summary>
        /// Gives the free-game flag and price again for the game just started, plus the game
        /// configuration.
        /// </summary>
        public bool isFreeGame;
        public int costToPlay;
		public GameConfig gameConfig;
    }
    
    [Serializable]
    public class GameConfig
    {
		public int piston;
		/// <summary>
		/// Each entry only carries a positionOn string.
		/// </summary>
		public AmCoinConfig[] amcoins;
    }
    
    [Serializable]
    public class AmCoinConfig
    {
        public string positionOn;
    }

    /// <summary>
    /// Request body built on the client, with all three values fixed by the constructor.
    /// </summary>
    [Serializable]
    public class BobPlayData
    {
        public int airlineId;
        public string hasSeenAds;
        public int timestamp;

        public BobPlayData(int airlineId, bool hasSeenAds, int timestamp)
        {
            this.airlineId = airlineId;
            // The bool becomes the string "true" or "false", so the serialized body carries text,
            // not a JSON boolean; for example new BobPlayData(5, true, 120) stores hasSeenAds as
            // "true".
            this.hasSeenAds = hasSeenAds ? "true" : "false";
            this.timestamp = timestamp;
        }
    }
    #endregion
}
