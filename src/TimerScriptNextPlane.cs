/*
 * Counts down to a planned flight and shows the time left in a popup label. The static
 * lastServerDateTime holds the server clock. Setting it starts a background tick in Update that
 * adds one second for each second that passes. RunCountdown turns that time into seconds within
 * the week, picks a flight from the planning, scales the gap by the user's multiplier and starts
 * the visible countdown, which stops the background tick. Close stops the countdown and hands
 * control to the tutorial or to the popup flow. Start must have set instance before anything uses
 * the setter.
 */
using UnityEngine;
using System;
using APIJSON.USER;
// using APIJSON.AM; (no such namespace in this version)

public class TimerScriptNextPlane : MonoBehaviour {
  public UILabel label;
  public TweenScale scalePopup;

  bool run;
  bool backgroundRun;
  TimeSpan date;
  float lastTime;
  float lastTimeBackground;

  private static TimerScriptNextPlane instance;
  private static DateTime m_lastServerDateTime;

  void Start()
  {
    instance = this;
  }

  public static DateTime lastServerDateTime
  {
    get
    {
      return m_lastServerDateTime;
    }
    set
    {
      m_lastServerDateTime = value;
      instance.backgroundRun = true;
      instance.lastTimeBackground = Time.time;
    }
  }

  public void RunCountdown()
  {
    Planning planning = AircraftPlanningUpdater.GetPlanning();
    FlightInfo flightInfoBuffer;
    FlightInfo flightInfoResult = null;

    // Maps Sunday from 0 to 7, so the count starts at Monday 00:00. For example, Tuesday 10:30:00
    // gives 86400 + 37800 = 124200.
    int today = (int)lastServerDateTime.DayOfWeek;
    if (today == 0)
      today = 7;

    int secondsSinceSunday = 86400 * (today - 1);
    secondsSinceSunday += lastServerDateTime.Hour * 3600 + lastServerDateTime.Minute * 60 + lastServerDateTime.Second;

    // Keeps the first flight, in dictionary enumeration order, whose takeOff time is later than
    // now. If none is found, the first flight listed is used.
    foreach (var pair in planning.weekFlights)
    {
      for (int i = 0; i < pair.Value.Count; i++)
      {
        flightInfoBuffer = pair.Value[i];
        if (flightInfoResult == null)
        {
          if (flightInfoBuffer.takeOffTime > secondsSinceSunday)
          {
            flightInfoResult = flightInfoBuffer;
          }
        }
      }
    }

    if (flightInfoResult == null)
    {
      foreach (var pair in planning.weekFlights)
      {
        for (int i = 0; i < pair.Value.Count; i++)
        {
          flightInfoBuffer = pair.Value[i];
          if (flightInfoResult == null)
          {
            flightInfoResult = flightInfoBuffer;
          }
        }
      }
    }

    if (flightInfoResult == null)
      return;

    // Setting this one second back makes the next Update draw the label at once.
    lastTime = Time.time - 1;
    date = TimeSpan.FromSeconds((flightInfoResult.takeOffTime - secondsSinceSunday) / APIJSON.USER.AuthenticatedUser.Instance.multiplier);
    if (date.TotalSeconds < 0)
    {
      // A fallback flight that is already past this week gets 604800 seconds, one week, added, so
      // it counts down to next week's takeoff.
      date = TimeSpan.FromSeconds((604800 - secondsSinceSunday + flightInfoResult.takeOffTime) / APIJSON.USER.AuthenticatedUser.Instance.multiplier);
    }

    backgroundRun = false;
    run = true;
    scalePopup.PlayForward();
  }

  void Update()
  {
    if (run && Time.time - lastTime >= 1)
    {
      if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
        label.text = (date.TotalDays >= 1 ? (int)date.TotalDays + "j" : string.Empty) + date.Hours.ToString("00") + "h" + date.Minutes.ToString("00") + "m" + date.Seconds.ToString("00") + "s";
      else
        label.text = (date.TotalDays >= 1 ? (int)date.TotalDays + "d" : string.Empty) + date.Hours.ToString("00") + "h" + date.Minutes.ToString("00") + "m" + date.Seconds.ToString("00") + "s";
      // Draws the label before subtracting a second, so the first frame shows the full remaining
      // time.
      date = date.Add(TimeSpan.FromSeconds(-1));
      lastTime = Time.time;
      API_AM_Info.readyToOpenPopup = false;
    }
    if (backgroundRun && Time.time - lastTimeBackground >= 1)
    {
      // Assigning through the property also resets lastTimeBackground, so the next step comes one
      // second later.
      TimerScriptNextPlane.lastServerDateTime = TimerScriptNextPlane.lastServerDateTime.AddSeconds(1);
      lastTimeBackground = Time.time;
    }
  }

  public void Close()
  {
    run = false;
    if (API_AM_Info._isInTuto)
    {
      TutoManager.OpenNextTuto();
    }
    else
    {
      API_AM_Info.readyToOpenPopup = true;
    }
    scalePopup.PlayReverse();
  }
}
