/*
 * Keeps the week's flights in two forms, the WeekFlights object and the day-keyed weekFlights
 * dictionary, and keeps them in step through the property setter and AddFlight. The public
 * constructor turns the server's planning entries into FlightInfo items through AddFlight.
 * DeepCopy rebuilds a planning the same way, from cloned flights.
 */
using System;
using System.Collections.Generic;

// Members of the newer planning that its screens use: built from the typed planning answer, flights kept by day.
public partial class Planning
{
    private WeekFlights _weekFlights;

    // The week's flights by day (the same lists as weekFlights; a new WeekFlights given replaces them).
    public WeekFlights WeekFlights
    {
        get
        {
            // The first read builds the object from the dictionary. Setting null clears both, so
            // the next read rebuilds an empty one.
            if (_weekFlights == null)
            {
                _weekFlights = new WeekFlights();
                foreach (KeyValuePair<DAYS, List<FlightInfo>> day in weekFlights)
                    _weekFlights.Add(day.Key, day.Value);
            }
            return _weekFlights;
        }
        set
        {
            _weekFlights = value;
            // Clearing first means a day missing from the new value has no entry left.
            weekFlights.Clear();
            if (value == null)
                return;
            foreach (DayFlights day in value.dayFlights)
                weekFlights[day.day] = day.flights;
        }
    }

    public LineInfoAgenda LineInfos => lineInfos;

    private Planning() { }

    public Planning(APIJSON.PLANNING.LineAircraftPlanning[] plannings, List<LineInfoAgenda> lines, LineInfoAgenda selectedLine)
    {
        lineInfos = selectedLine;
        if (plannings == null)
            return;
        foreach (APIJSON.PLANNING.LineAircraftPlanning planning in plannings)
        {
            // An entry whose line is not in lines is skipped, as is every entry when lines is
            // null.
            LineInfoAgenda line = lines?.Find(l => l.id == planning.lineId);
            if (line == null)
                continue;
            // Server day keys start at 1: dayKey 1 gives DAYS value 0.
            DAYS day = (DAYS)(planning.dayKey - 1);
            AddFlight(day, new FlightInfo(line.id, planning.name, planning.takeOffTime, planning.dailyTakeOffTime, planning.duration, line.lineColor, planning.id, day, line.distance));
        }
    }

    public void AddFlight(DAYS day, FlightInfo flight)
    {
        WeekFlights.AddFlight(day, flight);
        // Only a day new to the dictionary gets an entry, and it points at the list WeekFlights
        // now holds for that day.
        if (!weekFlights.ContainsKey(day))
            weekFlights.Add(day, WeekFlights[day]);
    }

    public void RemoveFlight(DAYS day, FlightInfo flight)
    {
        List<FlightInfo> flights = WeekFlights[day];
        if (flights != null)
            flights.Remove(flight);
    }

    public static DayOfWeek DaysToDayOfWeek(DAYS day)
    {
        // DAYS value 0 gives DayOfWeek 1 (Monday), and value 6 wraps to 0 (Sunday).
        return (DayOfWeek)(((int)day + 1) % 7);
    }

    // A copy whose flights can be changed without changing this planning.
    public Planning DeepCopy()
    {
        // Only the flights are cloned; the copy shares the same lineInfos object.
        Planning copy = new Planning { lineInfos = lineInfos };
        foreach (DayFlights day in WeekFlights.dayFlights)
        {
            if (day.flights == null)
                continue;
            foreach (FlightInfo flight in day.flights)
                copy.AddFlight(day.day, (FlightInfo)flight.Clone());
        }
        return copy;
    }
}
