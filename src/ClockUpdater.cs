/*
 * Keeps an in-game date and shows it on a label. SetDate seeds the value and draws it, then
 * Update, at most once per second of game time, passes the elapsed seconds to AMTime to advance
 * the date and redraws it. When the localization language is French, the text uses a French
 * culture and a day-first pattern; otherwise it is month-first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class ClockUpdater : MonoBehaviour {

  private DateTime date;
  public DateTime Date => date;

  private static ClockUpdater instance;
  /// <summary>
  /// Falls back to the first ClockUpdater that Resources.FindObjectsOfTypeAll returns, which can
  /// include inactive objects, if Awake has not run yet.
  /// </summary>
  public static ClockUpdater Instance { get { return instance ?? (instance = Resources.FindObjectsOfTypeAll<ClockUpdater>()[0]); } }

  public UILabel hoursLabel;

  IEnumerator updateDatetimeRoutine;

  float lastUpdate;

  void Awake()
  {
    lastUpdate = Time.time;
    instance = this;
  }

  public void SetDate(DateTime date)
  {
    this.date = date;
    if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
      hoursLabel.text = date.ToString("HH:mm ddd dd/MM/yyyy", new CultureInfo("fr-FR"));
    else
      hoursLabel.text = date.ToString("HH:mm ddd. MM/dd/yyyy");
  }

  void Update()
  {
    // DateTime.MinValue means SetDate has not been called yet, so the clock stays still until it
    // is seeded.
    if (date != DateTime.MinValue && Time.time - lastUpdate >= 1)
    {
      date = AMTime.Instance.AddSeconds(date, Time.time - lastUpdate);
      if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
        hoursLabel.text = date.ToString("HH:mm ddd dd/MM/yyyy", new CultureInfo("fr-FR"));
      else
        hoursLabel.text = date.ToString("HH:mm ddd. MM/dd/yyyy");
      lastUpdate = Time.time;
    }
  }
}

public class GameTime { 
  DateTime date;
  int multiplier;

  public GameTime(DateTime date, int multiplier)
  {
    this.date = date;
    this.multiplier = multiplier;
  }
}
