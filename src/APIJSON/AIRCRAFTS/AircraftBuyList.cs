/*
 * Serializable message classes for the aircraft market, the owned fleet and live flights. Reply
 * classes deriving from BaseMessage wrap the payloads. AircraftBuyList lists catalogue Aircraft
 * with a discount cap. AircraftsListResult and AircraftId return owned AircraftProfile entries
 * that embed their catalogue model, hub, seats and wear, and the buy, rent and sell replies carry
 * events or an IATA record. CurrentFlightInfo nests a Flight whose eight wrapped times must be
 * converted by ProcessDates before its System fields are read.
 */
using APIJSON.GLOBAL;

namespace APIJSON.AIRCRAFTS
{
    [System.Serializable]
    public class AircraftBuyList : BaseMessage
    {
        public Aircraft[] aircrafts;
        public Data data;
    }


	[System.Serializable]
    public class AircraftsListResult : BaseMessage
    {
        public AircraftProfile[] aircrafts;
    }

    [System.Serializable]
    public class ExtendRental : BaseMessage
    {
        public DateTime rentalEndDate;
    }

    [System.Serializable]
    public class AircraftId : BaseMessage
    {
        public AircraftProfile profile;
    }

	/// <summary>
	/// An owned or rented aircraft; model points at the catalogue Aircraft in this namespace, not
	/// APIJSON.AIRLINE.Aircraft.
	/// </summary>
	[System.Serializable]
	public class AircraftProfile {
		public int id;
		public string name;
		public double price;
		public int sellPrice;
		public int guarantee;
		public double rentPerWeek;
		public float utilization;
		public DateTime purchasedAt;
		public double benefits;
		public float rentability;
		public FlightStats flightStats;
		public Seats seats;
		public double payload;
		public double age;
		public bool isRental;
		public Hub hub;
		public Aircraft model;
		public Skins skins;
		public DateTime rentalEndDate;
        public int contractDurationMax;
        public int[] rentalSteps;
		public bool rentalIsPermanent;
		public float wear; public string mark; public float wearSpeed; public APIJSON.MAINTENANCE.MaintenanceCost maintenanceCost;
    }

	[System.Serializable]
	public class Data
    {
        public double discountMax;
    }

	/// <summary>
	/// A catalogue entry for a model; isAlsoAvailableForRent and aircraftRetailerOffer hold the
	/// rental terms offered beside the purchase price.
	/// </summary>
	[System.Serializable]
    public class Aircraft
	{
		public int id;
		public string name;
		public bool unlocked;
		public ResearchIds researchIds;
		public Price price;
		public Manufacturer manufacturer;
		public int category;
		public float modelWearSpeed;
		public int range;
		public int speed;
		public double consumption;
		public double payload;
		public Seats seats;
		/// <summary>
		/// seatsNbr is a flat count kept beside the per-class Seats record.
		/// </summary>
		public int seatsNbr;
		public Images image;
		public bool isClassic;
		public bool hasLicence;
		public bool isAlsoAvailableForRent;
		public AircraftRetailerOffer aircraftRetailerOffer;
    }

    [System.Serializable]
    public class ResearchIds
    {
        public int researchCode;
        public int stepId;
        public int itemId;
        public int lvlId;
        public string treeSlug;
    }

    [System.Serializable]
    public class Price
    {
        public int raw;
        public int final;
        public int amcoins;
    }

    [System.Serializable]
    public class Manufacturer
    {
        public int id;
        public string name;
        public string slug;
    }

    [System.Serializable]
    public class Seats
    {
        public int total;
        public int eco;
        public int bus;
        public int first;
        public int business;
        /// <summary>
        /// Two fields can hold the business count. A nonzero business wins, otherwise bus is
        /// returned: business 0 with bus 12 gives 12, and business 8 with bus 12 gives 8.
        /// </summary>
        public int GetBusiness() { return business != 0 ? business : bus; }
    }

    [System.Serializable]
    public class Images
    {
        public string small;
        public string medium;
        public string big;
        public string hd;
        /// <summary>
        /// systemMemorySize is in megabytes, so 1500 MB or less gets medium and more gets big; for
        /// example 1024 gives medium and 2048 gives big. small and hd are never chosen here.
        /// </summary>
        public string GetDefaultResolution() { return UnityEngine.SystemInfo.systemMemorySize <= 1500 ? medium : big; }
    }

    [System.Serializable]
    public class AircraftRetailerOffer
    {
        public int aircraftRetailerOfferId;
        public Seats seats;
        public int payload;
        public int rentPerWeek;
        public int guaranteePrice;
        public bool isFullCargo;
        public int aircraftListId;
        public int aircraftRetailerId;
        public int contractDurationMax;    
    }

    [System.Serializable]
    public class FlightStats{
        public int count;
        public double hours;
    }

    [System.Serializable]
    public class Hub{
        public int id;
        public string name;
        public string flagPath;
        public int airportId;
    }

    [System.Serializable]
    public class Skins{
        public int id;
        public string picturePath;
    }

    [System.Serializable]
    public class BoughtAircraft : BaseMessage
    {
        public string modelName;
        public APIJSON.EVENT.Event[] events;
    }

    [System.Serializable]
    public class RentedAircraft : BaseMessage
    {
        public APIJSON.EVENT.Event[] events;
    }

    [System.Serializable]
    public class SoldAircraft : BaseMessage
    {
        public APIJSON.IATA.IATAIdleWorker iata;
    }

    [System.Serializable]
    public class ModelList : BaseMessage
    {
        public Model[] models;
    }

    // model data
    [System.Serializable]
    public class Model
    {
        public int id;
        public string name;
        public int altitudeMax;
        public int range;
        public int speed;
        public int category;
    }

    /// <summary>
    /// Adds no fields; the reply carries only what BaseMessage holds.
    /// </summary>
    [System.Serializable]
    public class ReconfiguratedAircraft : BaseMessage
    {
    }

    [System.Serializable]
    public class AircraftFlights : BaseMessage
    {
        public FlightsData aircraftFlightsData;
    }

    [System.Serializable]
    public class FlightsData
    {
        /// <summary>
        /// Per-flight rows use the SimpleFlightDetail_1_16 shape from the FLIGHT namespace, and
        /// sumCa and sumBenefits are integer totals sent with them.
        /// </summary>
        public APIJSON.FLIGHT.SimpleFlightDetail_1_16[] flights;

        public int sumCa;
        public int sumBenefits;
    }

    [System.Serializable]
    public class CurrentFlightInfo : BaseMessage
    {
        public FlightInfo currentFlightInfo;
    }

    [System.Serializable]
    public class FlightInfo
    {
        public int aircraftId;
        public string picturePath;
        public bool isCargo;
        /// <summary>
        /// model is the slim Model type with range, speed, altitude and category, not the catalogue
        /// Aircraft.
        /// </summary>
        public Model model;
        public APIJSON.LINE.CurrentFlightLine line;
        public Flight flight;
    }

    // horaires
    [System.Serializable]
    public class Flight
    {
        /// <summary>
        /// Each of the two legs has four times in the wrapped DateTime type. The matching
        /// System.DateTime fields below stay at their default of 1 January year 1 until
        /// ProcessDates runs.
        /// </summary>
        public DateTime boarding1;
        public DateTime takeOff1;
        public DateTime landing1;
        public DateTime endOfLanding1;

        public DateTime boarding2;
        public DateTime takeOff2;
        public DateTime landing2;
        public DateTime endOfLanding2;

        public System.DateTime SystemBoarding1;
        public System.DateTime SystemTakeOff1;
        public System.DateTime SystemLanding1;
        public System.DateTime SystemEndOfLanding1;

        public System.DateTime SystemBoarding2;
        public System.DateTime SystemTakeOff2;
        public System.DateTime SystemLanding2;
        public System.DateTime SystemEndOfLanding2;

        /// <summary>
        /// Passes each wrapped time's date member through AMTools.GetDateTime into the matching
        /// System field, leg 1 then leg 2, and returns this so the call can be chained. It must run
        /// before any System field is read.
        /// </summary>
        public Flight ProcessDates()
        {
            this.SystemBoarding1 = AMTools.GetDateTime(boarding1.date);
            this.SystemTakeOff1 = AMTools.GetDateTime(takeOff1.date);
            this.SystemLanding1 = AMTools.GetDateTime(landing1.date);
            this.SystemEndOfLanding1 = AMTools.GetDateTime(endOfLanding1.date);

            this.SystemBoarding2 = AMTools.GetDateTime(boarding2.date);
            this.SystemTakeOff2 = AMTools.GetDateTime(takeOff2.date);
            this.SystemLanding2 = AMTools.GetDateTime(landing2.date);
            this.SystemEndOfLanding2 = AMTools.GetDateTime(endOfLanding2.date);

            return this;
        }
    }
}
