using System;
using UnityEngine;

/// <summary>
/// One flight of an aircraft's weekly planning: its line, when it takes off (in seconds from Monday 00:00 and from
/// the start of its day), how long it lasts, its day and the colour of its line.
/// </summary>
[Serializable]
public class FlightInfo : ICloneable
{
    public int lineID;
    public string name;
    public int takeOffTime;
    public int dailyTakeOffTime;
    public int takeOffHour;
    public int duration;
    public int distance;
    public Color color;
    public int flightID;
    public Planning.DAYS flightDay;
    public bool validPlace = true;

    public FlightInfo() { }

    public FlightInfo(int lineID, string name, int takeOffTime, int dailyTakeOffTime, int duration, Color color, int flightID, Planning.DAYS flightDay, int distance = 0)
    {
        this.lineID = lineID;
        this.name = name;
        this.takeOffTime = takeOffTime;
        this.dailyTakeOffTime = dailyTakeOffTime;
        this.takeOffHour = dailyTakeOffTime / 3600;
        this.duration = duration;
        this.color = color;
        this.flightID = flightID;
        this.flightDay = flightDay;
        this.distance = distance;
    }

    public object Clone()
    {
        return MemberwiseClone();
    }

    // The same planned flight (a copy being moved, or the flight itself).
    public bool IsACopyOf(FlightInfo other)
    {
        return other != null && other.flightID == flightID;
    }
}
