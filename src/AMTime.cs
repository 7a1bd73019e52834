// The game's clock helpers, written from their callers.
using System;
using UnityEngine;

public class AMTime
{
	private static AMTime _instance;

	public static AMTime Instance => _instance ?? (_instance = new AMTime());

	// Seconds since the game started, unaffected by the time scale.
	public float realtimeSinceStartup => Time.realtimeSinceStartup;

	public DateTime AddSeconds(DateTime date, float seconds)
	{
		return date.AddSeconds(seconds);
	}
}
