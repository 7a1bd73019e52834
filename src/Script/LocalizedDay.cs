using System;
using I2.Loc;

namespace Script
{
    // A day's name in the player's language, from the week-day terms (WeekDays/Day1 = Monday ... Day7 = Sunday).
    public static class LocalizedDay
    {
        public static string GetLocalizedDayName(DayOfWeek day)
        {
            int dayNumber = ((int)day + 6) % 7 + 1;
            return LocalizationManager.GetTermTranslation("WeekDays/Day" + dayNumber);
        }
    }
}
