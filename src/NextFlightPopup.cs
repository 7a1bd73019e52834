using System;
using I2.Loc;
using UnityEngine.Events;

/// <summary>
/// Tells, after a planning was set, when the aircraft's next planned flight takes off (from the server's game time).
/// </summary>
public class NextFlightPopup : MicroPopup
{
    private const int SecondsInWeek = 7 * 24 * 3600;

    public UnityEvent OnClose = new UnityEvent();

    // The server's in-game time, given by the planning screens when they get the aircraft's planning.
    public DateTime LastServerDateTime { get; set; }

    public void Open(Planning planning)
    {
        FlightInfo next = GetNextFlight(planning, out int secondsToGo);
        if (next == null)
        {
            SetContent(LocalizationManager.GetTermTranslation("Popup/NextFlight/NoFlight"));
        }
        else
        {
            TimeSpan wait = TimeSpan.FromSeconds(secondsToGo);
            SetContent(LocalizationManager.GetTermTranslation("Popup/NextFlight/Content")
                .Replace("#LINE#", next.name)
                .Replace("#TIME#", string.Format("{0}h{1:00}", (int)wait.TotalHours, wait.Minutes)));
        }
        base.Open();
    }

    public override void Close()
    {
        base.Close();
        OnClose.Invoke();
    }

    // The planned flight that takes off first from now on (the week's planning repeats).
    private FlightInfo GetNextFlight(Planning planning, out int secondsToGo)
    {
        secondsToGo = 0;
        if (planning == null || planning.WeekFlights == null)
            return null;
        int now = ((int)LastServerDateTime.DayOfWeek + 6) % 7 * 86400 + (int)LastServerDateTime.TimeOfDay.TotalSeconds;
        FlightInfo next = null;
        int best = int.MaxValue;
        foreach (DayFlights day in planning.WeekFlights.dayFlights)
        {
            if (day.flights == null)
                continue;
            foreach (FlightInfo flight in day.flights)
            {
                int toGo = ((flight.takeOffTime - now) % SecondsInWeek + SecondsInWeek) % SecondsInWeek;
                if (toGo < best)
                {
                    best = toGo;
                    next = flight;
                }
            }
        }
        secondsToGo = next == null ? 0 : best;
        return next;
    }
}
