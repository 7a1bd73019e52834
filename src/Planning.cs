/*
 * Turns a list of JSON flight records into a week schedule with one list of flights per day, keyed
 * by DAYS. Records are grouped by consecutive dayKey values, and records whose lineId matches no
 * known line are dropped. Lookup and removal match flights by exact dailyTakeOffTime within one
 * day.
 */
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;
using SimpleJSON;

/// <summary>
/// Planning de la semaine
/// </summary>
public partial class Planning
{	
    /// <summary>
    /// Day values run from 0 (Lundi) to 6 (Dimanche), and the English names share those values. The
    /// JSON dayKey is one-based, so dayKey 1 maps to Lundi.
    /// </summary>
    public enum DAYS
    {
        [Description("WeekDays/Day1")]
        Lundi,
        [Description("WeekDays/Day2")]
        Mardi,
        [Description("WeekDays/Day3")]
        Mercredi,
        [Description("WeekDays/Day4")]
        Jeudi,
        [Description("WeekDays/Day5")]
        Vendredi,
        [Description("WeekDays/Day6")]
        Samedi,
        [Description("WeekDays/Day7")]
        Dimanche,
        None = -1,
        Monday = Lundi, Tuesday = Mardi, Wednesday = Mercredi, Thursday = Jeudi, Friday = Vendredi, Saturday = Samedi, Sunday = Dimanche
    }
    public Dictionary<DAYS, List<FlightInfo>> weekFlights = new Dictionary<DAYS, List<FlightInfo>>();
    private event API_AM_PLANNING.OnAircraftPlanningSavedHandler saveEvent;
    private Dictionary<int, API_AM_PLANNING.OnAircraftPlanningSavedHandler> listEventsSave = new Dictionary<int, API_AM_PLANNING.OnAircraftPlanningSavedHandler>();

    public LineInfoAgenda lineInfos { get; private set; }

    public Planning(JSONNode nodePlanning, LineInfoAgenda lineInfos)
    {
        List<FlightInfo> flights = new List<FlightInfo> ();
        DAYS day = DAYS.Lundi;
        this.lineInfos = lineInfos;
        // Parse des vols de la journée
        for (int i = 0; i < nodePlanning.Count; i++)
        {
            // A new dayKey closes the current group. For dayKeys 1,1,3: Lundi gets two flights,
            // then day becomes Mercredi.
            if (nodePlanning [i] ["dayKey"].AsInt - 1 != (int)day)
            {
                this.weekFlights.Add (day, flights);
                flights = new List<FlightInfo> ();
                day = (DAYS)(nodePlanning [i] ["dayKey"].AsInt - 1);
            }
            LineInfoAgenda line = LineAgendaProgUpdater.lines.Find(x => x.id == nodePlanning [i] ["lineId"].AsInt);
            if (line != null)
            {
                flights.Add (new FlightInfo (line.id, nodePlanning [i] ["name"].Value, nodePlanning [i] ["takeOffTime"].AsInt, nodePlanning [i] ["dailyTakeOffTime"].AsInt, nodePlanning [i] ["duration"].AsInt, line.lineColor, nodePlanning [i] ["id"].AsInt, (DAYS)(nodePlanning [i] ["dayKey"].AsInt - 1)));
            }
        }
        // If the last group is empty, it is not added here; the loop below adds it as an empty
        // list.
        if (flights.Count > 0)
        {
            this.weekFlights.Add (day, flights);
        }
        // Every day from Lundi to Dimanche ends with a list, so later lookups by day find a key,
        // even when the input is empty.
        for (DAYS d = DAYS.Lundi; d <= DAYS.Dimanche; d++)
        {
            if (!this.weekFlights.ContainsKey (d))
            {
                this.weekFlights.Add (d, new List<FlightInfo> ());
            }
        }
    }

    public bool doFlightExist(DAYS day, float dailyTakeOffTime)
    {
        // The match is an exact float equality on dailyTakeOffTime.
        return weekFlights [day].Exists (f => f.dailyTakeOffTime == dailyTakeOffTime);
    }

    public FlightInfo GetFlight (DAYS day, float dailyTakeOffTime)
    {
        for (int i = 0; i < this.weekFlights[day].Count; i++) {
            Debug.Log ("Vol décollant à " + this.weekFlights [day] [i].dailyTakeOffTime);
        }
        return this.weekFlights [day].Find (f => f.dailyTakeOffTime == dailyTakeOffTime);
    }

    /// <summary>
    /// Removes the first flight that GetFlight matches by the same day and takeoff time.
    /// </summary>
    public void RemoveFlight (DAYS day, float dailyTakeOffTime)
    {
        FlightInfo f = GetFlight (day, dailyTakeOffTime);
        this.weekFlights [day].Remove (f);
    }

    public void RemoveAllFlights ()
    {
        foreach (KeyValuePair<DAYS, List<FlightInfo>> kv in weekFlights) {
            // Each day's list is emptied, but all seven day keys remain.
            kv.Value.Clear ();
            
        }
    }

    public void LogInfos()
    {
        // The loop counter is cast to DAYS, so this relies on keys 0 to 6 being present.
        for (int i = 0; i < this.weekFlights.Count; i++)
        {
            List<FlightInfo> dayFlights = this.weekFlights[(DAYS)i];
            Debug.Log("TakeOffTime for " + (DAYS)i);
            for (int j = 0; j < dayFlights.Count; j++)
            {
                Debug.Log (dayFlights [j].dailyTakeOffTime);
            }
        }
    }
}
