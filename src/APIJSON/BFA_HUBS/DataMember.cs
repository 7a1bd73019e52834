/*
 * Data classes for a hubs list: HubsListResult wraps an array of Hub records, each with purchase
 * data, figures, a PercentDemand and an Airport with its Country. A Hub can also be built from a
 * purchase, taking airport fields from both the to-buy and bought records and turning audit
 * percentiles into a PercentDemand. GetHubWithId looks up one hub in the array by id.
 */
using System;
using System.Linq;
using APIJSON.HUBS;

namespace APIJSON.BFA_HUBS
{
    #region HubsListResult

    [Serializable]
    public class HubsListResult : GLOBAL.BaseMessage
    {
        public Hub[] hubList;

        /// <summary>
        /// FirstOrDefault returns the first hub whose id matches, so with duplicate ids the earlier
        /// array entry wins, and with no match the WeakReference targets null; a null hubList makes
        /// FirstOrDefault throw ArgumentNullException.
        /// </summary>
        public WeakReference GetHubWithId(int id)
        {
            return new WeakReference(hubList.FirstOrDefault(hub => hub.id == id));
        }
    }

    [Serializable]
    public class Hub
    {
        public int id;
        public APIJSON.GLOBAL.DateTime purchaseDate;
        public int purchasePrice;
        public bool isSharing;
        public int performance;
        public long benefits;
        public long ca;
        public int distance;
        public PercentDemand demand;
        public Airport airport;
        public int status;

        /// <summary>
        /// Declaring the three-argument constructor removes the implicit parameterless one, so this
        /// empty constructor keeps new Hub() available.
        /// </summary>
        public Hub()
        {
        }

        /// <summary>
        /// Fields not set here keep their defaults: isSharing false, performance, benefits, ca,
        /// distance and status zero, and the airport's latitude, longitude, price and country id
        /// zero.
        /// </summary>
        public Hub(HUBS.HubToBuyHub hubToBuyHub, HUBS.HubBuyHub hub, APIJSON.GLOBAL.DateTime purchaseDate)
        {
            id = hub.id;
            airport = new Airport()
            {
                id = hub.airportId,
                name = hub.name,
                iata = hubToBuyHub.iata,
                city = hubToBuyHub.city,
                country = new Country()
                {
                    code2 = hubToBuyHub.countryCode2.ToString(),
                    flagPath = hub.flagPath
                },
                category = hubToBuyHub.category,
                tax = hubToBuyHub.tax
            };
            this.purchaseDate = purchaseDate;

            purchasePrice = (int)hubToBuyHub.priceToPay;
            demand = new PercentDemand(hubToBuyHub.auditPercentiles);
        }
    }

    [Serializable]
    public class PercentDemand
    {
        public float eco;
        public float bus;
        public float first;
        public float cargo;

        /// <summary>
        /// As the only constructor it needs an argument, and a null auditPercentiles throws
        /// NullReferenceException on the first field read.
        /// </summary>
        public PercentDemand(AuditPercentiles auditPercentiles)
        {
            eco = auditPercentiles.eco;
            bus = auditPercentiles.bus;
            first = auditPercentiles.first;
            cargo = auditPercentiles.cargo;
        }
    }

    [Serializable]
    public class Airport
    {
        public int id;
        public string name;
        public string iata;
        public int latitude;
        public int longitude;
        public int price;
        public string city;
        public int tax;
        public int category;
        public Country country;
    }

    [Serializable]
    public class Country
    {
        public int id;
        public string code2;
        public string flagPath;
    }

    #endregion HubsListResult
}
