using System;
using UnityEngine;

// Members of the newer line info that the planning screens use: built from the typed planning answer.
public partial class LineInfoAgenda
{
	// A line's colour as the newer screens read it (r, g, b, a), the same as a Color.
	[Serializable]
	public struct ColorStruct
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public static implicit operator ColorStruct(Color c) => new ColorStruct { r = c.r, g = c.g, b = c.b, a = c.a };
		public static implicit operator Color(ColorStruct c) => new Color(c.r, c.g, c.b, c.a);
	}

	public int distance;
	public int AirportCategory;
	public string CountryFlagPath;

	public LineInfoAgenda() { }

	public LineInfoAgenda(APIJSON.PLANNING.PlanningLine line)
	{
		id = line.id;
		name = line.name;
		cityStart = line.city != null ? line.city.start : null;
		cityEnd = line.city != null ? line.city.end : null;
		duration = line.flightDuration;
		available = line.available;
		reachable = line.reachable;
		lineColor = AMTools.HexToColor(line.color);
		distance = line.distance;
		AirportCategory = line.category;
		if (line.demand != null)
			demand = new Demand(line.demand.eco, line.demand.bus, line.demand.first, line.demand.cargo);
		if (line.remainingDemand != null)
		{
			APIJSON.AUDIT.Classes[] days = line.RemainingDemand;
			for (int i = 0; i < remainingDemand.Length && i < days.Length; i++)
				remainingDemand[i] = days[i] == null ? new Demand(0, 0, 0, 0) : new Demand(days[i].eco, days[i].bus, days[i].first, days[i].cargo);
		}
		if (line.purchasedate != null)
			openingDate = AMTools.GetDateTime(line.purchasedate.date);
		if (line.country != null)
		{
			idCountryDestination = line.country.id;
			nameCountryDestination = line.country.name;
			CountryFlagPath = line.country.flagPath;
		}
		airportName = line.destinationAirportName;
	}
}

public partial class Demand
{
	// The newer screens spell the business class right.
	public int business
	{
		get { return buisness; }
		set { buisness = value; }
	}
}
