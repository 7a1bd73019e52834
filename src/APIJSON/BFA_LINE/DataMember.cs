/*
 * Data shapes for the route list that the server returns. RouteListResult carries the common
 * status and an array of Route. Each Route joins two Airport records with its distance, revenue
 * figures, remaining demand and incident counts. Airport and Country also have constructors that
 * copy from the hub and line models of other namespaces, so data already held in those forms can
 * be shown as route airports.
 */
using System;
using APIJSON.BFA_HUBS;
// using APIJSON.BFA_SELL;
// using APIJSON.GAME_CENTER;
using APIJSON.IATA;
using APIJSON.LINE;
// using Ports.PortsUtil;
// using TravelCard;
// using TravelCardResult = APIJSON.GAME_CENTER.TravelCardResult;

namespace APIJSON.BFA_LINE
{
    #region RouteListResult

    [Serializable]
    public class RouteListResult : GLOBAL.BaseMessage
    {
        public Route[] routeList;
    }
    
    [Serializable]
    public class Route
    {
        public int id;
        public int distance;
        public Airport airportOne;
        public Airport airportTwo;
        public long ca;
        public long benefits;
        public int performance;
        public Demand remainingDemand;
        public Incidents incidents;
    }

    [Serializable]
    public class Airport
    {
        public int id;
        public string name;
        public string iata;
        public float latitude;
        public float longitude;
        public long price;
        public string city;
        public int tax;
        public Country country;
        public int category;

        public Airport()
        {
        }

        /// <summary>
        /// Copies every field of the hub airport and wraps its country in a new Country, so the
        /// result holds no reference to the source's country object. The airport and its country
        /// must be non-null.
        /// </summary>
        public Airport(BFA_HUBS.Airport airport)
        {
            id = airport.id;
            name = airport.name;
            iata = airport.iata;
            latitude = airport.latitude;
            longitude = airport.longitude;
            price = airport.price;
            city = airport.city;
            tax = airport.tax;
            country = new Country(airport.country);
            category = airport.category;
        }

        /// <summary>
        /// Builds the airport from an open-hub line plus a country passed in separately. Latitude
        /// and longitude are not set and stay 0. The casts narrow the line's final price and its
        /// tax into this class's long and int fields. The line, its price and the country must be
        /// non-null.
        /// </summary>
        public Airport(LINE.OpenHubLineLine line, COUNTRY.Country country)
        {
            id = line.id;
            name = line.name;
            iata = line.iata;
            price = (long)line.price.final;
            city = line.city;
            tax = (int)line.tax;
            category = line.category;
            this.country = new Country(country);
        }
    }

    [Serializable]
    public class Country
    {
        public int id;
        public string code2;
        public string flagPath;

        public Country()
        {
        }

        public Country(BFA_HUBS.Country country)
        {
            id = country.id;
            code2 = country.code2;
            flagPath = country.flagPath;
        }

        /// <summary>
        /// Only id and flagPath are copied, so code2 stays null when the country comes from this
        /// source.
        /// </summary>
        public Country(COUNTRY.Country country)
        {
            id = country.id;
            flagPath = country.flagPath;
        }
    }

    [Serializable]
    public class Demand
    {
        public int eco;
        public int bus;
        public int first;
        public int cargo;
    }
    
    [Serializable]
    public class Incidents
    {
        public int incidentNb;
        public int incidentNoFlightNb;
    }

    #endregion RouteListResult
}
