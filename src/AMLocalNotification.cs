// The game's local notifications (deliveries ready, luggage bonus ...), written from their callers: scheduled,
// cancelled by id, the badge count reset. No device shows them here; the schedule is kept.
using System;
using System.Collections.Generic;

public static class AMLocalNotification
{
	public class Notification
	{
		public int id;
		public string title;
		public string body;
		public DateTime fireDate;
	}

	private static readonly Dictionary<int, Notification> _scheduled = new Dictionary<int, Notification>();

	public static int BadgeCount { get; private set; }

	public static IEnumerable<Notification> Scheduled => _scheduled.Values;

	public static void ScheduleLocalNotification(string body, TimeSpan delay, int id, string title)
	{
		ScheduleLocalNotification(body, DateTime.Now.Add(delay), id, title);
	}

	// A notification with the same id replaces the earlier one.
	public static void ScheduleLocalNotification(string body, DateTime fireDate, int id, string title)
	{
		_scheduled[id] = new Notification { id = id, title = title, body = body, fireDate = fireDate };
		BadgeCount++;
	}

	public static void CancelNotification(int id)
	{
		if (_scheduled.Remove(id) && BadgeCount > 0)
		{
			BadgeCount--;
		}
	}

	public static void ResetNotifCount()
	{
		BadgeCount = 0;
	}
}
