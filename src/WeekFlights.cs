/*
 * A serializable list of DayFlights stands in for a map from day to flights: the indexers and
 * ContainsKey return the first entry whose day matches, Add inserts a day only when it is missing,
 * AddFlight creates the day or its list on demand, and Override replaces a day's list in place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class WeekFlights {
    public List<DayFlights> dayFlights;

    public WeekFlights()
    {
        this.dayFlights = new List<DayFlights>();
    }

    public List<FlightInfo> this[Planning.DAYS day]
    {
        // Returns null when dayFlights is null, when the day has no entry, or when that entry's
        // list is null.
        get { return dayFlights?.FirstOrDefault(f => f.day == day)?.flights; }
    }

    public List<FlightInfo> this[int day]
    {
        // Compares against the enum's integer value, so 0 matches whichever DAYS member has the
        // value 0.
        get { return (dayFlights.FirstOrDefault(f => (int)f.day == day)?.flights); }
    }

    /// <summary>
    /// Removes every flight with this id from each day; days left with no flights stay in the list.
    /// </summary>
    public void RemoveFlight(int flightID)
    {
        for(int i = 0; i < this.dayFlights.Count; i++)
        {
            this.dayFlights[i].flights.RemoveAll(arg => arg.flightID == flightID);
        }
    }

    /// <summary>
    /// If the day already exists, the call is ignored; otherwise the given list is stored as
    /// passed, without copying it.
    /// </summary>
    public void Add(Planning.DAYS day, List<FlightInfo> flights)
    {
        if (dayFlights.FirstOrDefault(f => f.day == day) == null)
            dayFlights.Add(new DayFlights(day, flights));
    }

    /// <summary>
    /// Three cases: no entry for the day adds one holding only this flight, an entry with a null
    /// list gets a new one-item list, and otherwise the flight is appended.
    /// </summary>
    public void AddFlight(Planning.DAYS day, FlightInfo flight)
    {
        DayFlights dayFlight = dayFlights.FirstOrDefault(f => f.day == day);
        List<FlightInfo> flightsForThisDay = dayFlight?.flights;
        if (dayFlight == null)
        {
            var flights = new List<FlightInfo>() { flight };
            dayFlights.Add(new DayFlights(day, flights));
        }
        else if (flightsForThisDay == null)
            dayFlight.flights = new List<FlightInfo>() { flight };
        else
            flightsForThisDay.Add(flight);
    }

    /// <summary>
    /// Replaces the list of every entry with this day; when there is none, nothing is added.
    /// </summary>
    public void Override(Planning.DAYS day, List<FlightInfo> flights)
    {
        foreach (DayFlights dayFlight in dayFlights)
        {
            if (dayFlight.day == day)
                dayFlight.flights = flights;
        }
    }

    public void Clear()
    {
        dayFlights.Clear();
    }

    /// <summary>
    /// The number of days stored, not the number of flights.
    /// </summary>
    public int Count
    {
        get
        {
            return (dayFlights.Count);
        }
    }

    public bool ContainsKey(Planning.DAYS day)
    {
        return (dayFlights.FirstOrDefault(f => f.day == day) != null);
    }
}

/// <summary>
/// One day's flights; the members pass straight through to the list, which the constructor stores
/// as given and may therefore be null.
/// </summary>
[System.Serializable]
public class DayFlights
{
    public Planning.DAYS day;
    public List<FlightInfo> flights;

    public FlightInfo this[int i]
    {
        get { return (flights[i]); }
    }

    public void Add(FlightInfo flight)
    {
        this.flights.Add(flight);
    }

    public void Remove(FlightInfo flight)
    {
        this.flights.Remove(flight);
    }

    public bool Exists(System.Predicate<FlightInfo> match)
    {
        return this.flights.Exists(match);
    }

    public FlightInfo Find(System.Predicate<FlightInfo> match)
    {
        return this.flights.Find(match);
    }

    public DayFlights(Planning.DAYS day, List<FlightInfo> flights)
    {
        this.day = day;
        this.flights = flights;
    }

    /// <summary>
    /// The number of flights on this day.
    /// </summary>
    public int Count
    {
        get { return (flights.Count); }
    }
}
