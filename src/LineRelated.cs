/*
 * Models a route's demand as four integer counts (economy, business, first, cargo) and builds a
 * line record from a JSON node. Demand can be read by class number and combined element-wise:
 * scaled by an integer from either side, added or subtracted, each time returning a new instance.
 * LineInfoAgenda's constructor reads the line's identity, cities, duration, flags, color, current
 * demand, seven days of remaining demand, opening date, destination country and airport from one
 * node.
 */
using UnityEngine;
using System;
using SimpleJSON;

using I2.Loc;

[Serializable]
public partial class Demand 
{
	public int eco;
	public int buisness;
	public int first;
	public int cargo;
	
	public Demand(int eco, int buisness, int first, int cargo)
	{
		this.eco = eco;
		this.buisness = buisness;
		this.first = first;
		this.cargo = cargo;
	}
	
	/// <summary>
	/// Class numbers map 0 to eco, 1 to buisness and 2 to first; any other value, including
	/// negatives, returns cargo instead of throwing, so this[7] gives the cargo count.
	/// </summary>
	public int this[int type] 
	{
		get 
		{
			if(type == 0)
			{
				return eco;
			}
			else if(type == 1)
			{
				return buisness;
			}
			else if(type == 2)
			{
				return first;
			}
            else
            {
                return cargo;
            }
		}
	}
	
	/// <summary>
	/// Scaling from either side multiplies all four counts and leaves the operand unchanged: 3 *
	/// (10, 2, 1, 5) gives (30, 6, 3, 15).
	/// </summary>
	public static Demand operator * (int factor, Demand demand)
	{
		return new Demand(demand.eco * factor, demand.buisness * factor, demand.first * factor, demand.cargo * factor);
	}
    public static Demand operator *(Demand demand ,int factor)
	{
		return new Demand(demand.eco * factor, demand.buisness * factor, demand.first * factor, demand.cargo * factor);
	}
	
	/// <summary>
	/// Subtraction is per class with no clamping, so results can go negative: (10, 2, 1, 5) - (4,
	/// 3, 0, 5) gives (6, -1, 1, 0).
	/// </summary>
	public static Demand operator - (Demand demand1 ,Demand demand2)
	{
		return new Demand(demand1.eco-demand2.eco, demand1.buisness-demand2.buisness, demand1.first-demand2.first, demand1.cargo-demand2.cargo);
	}

	public static Demand operator + (Demand demand1 ,Demand demand2)
	{
		return new Demand(demand1.eco+demand2.eco, demand1.buisness+demand2.buisness, demand1.first+demand2.first, demand1.cargo+demand2.cargo);
	}
}

[Serializable]
public partial class LineInfoAgenda {
	public bool available;
	public bool reachable;
	
	public Demand demand; //Demand on the line
	
	public int id;
	
	public string name;
	public int duration; // in seconds
    public Color lineColor;
    public string cityStart;
	public string cityEnd;
	public DateTime openingDate;
	
	public int idCountryDestination;
	public string nameCountryDestination;
	
	public string airportName;
	
	/// <summary>
	/// The field initializer allocates all seven slots before the constructor body runs, so the
	/// constructor's loop can fill each slot by index.
	/// </summary>
	public Demand[] remainingDemand = new Demand[7]; //Demand on the line from now until the line is fully harvested : for 7 days.
	
	/// <summary>
	/// Fills the content of a Line with a json 
	/// from the call Connexions.Fleet.Fleet_ShowFleetAircraft.call()
	/// </summary>
	public LineInfoAgenda(JSONNode lineNode) 
	{
		
		this.id			= lineNode["id"].AsInt;
		this.cityStart	= lineNode["city"]["start"].Value;
		this.cityEnd	= lineNode["city"]["end"].Value;
		this.name		= lineNode["name"].Value;
		this.duration	= lineNode["flightDuration"].AsInt;
		this.available 	= lineNode["available"].AsBool;
		this.reachable 	= lineNode["reachable"].AsBool;
		
		this.lineColor		= AMTools.HexToColor(lineNode["color"].Value);
		
		// The JSON key "bus" feeds the buisness field; the other three keys match their field
		// names.
		this.demand			= new Demand(lineNode["demand"]["eco"].AsInt, lineNode["demand"]["bus"].AsInt, lineNode["demand"]["first"].AsInt, lineNode["demand"]["cargo"].AsInt); //e¢onomic, business, first, cargo
		// Reads entries 0 to 6 of the "remainingDemand" array, one per slot, using the same four
		// keys as the current demand.
		for(int i = 0 ; i < remainingDemand.Length ; ++i)
		{
			remainingDemand[i] = new Demand(lineNode["remainingDemand"][i]["eco"].AsInt, lineNode["remainingDemand"][i]["bus"].AsInt, lineNode["remainingDemand"][i]["first"].AsInt, lineNode["remainingDemand"][i]["cargo"].AsInt); //e¢onomic, business, first, cargo
		}
		
		// The opening date comes from the nested "purchasedate"/"date" string and is converted by
		// AMTools.GetDateTime.
		this.openingDate = AMTools.GetDateTime((string)lineNode["purchasedate"]["date"]);
		
		this.idCountryDestination = lineNode["country"]["id"].AsInt;
		this.nameCountryDestination = (string)lineNode["country"]["name"];
		
		this.airportName = (string)lineNode["destinationAirportName"];
		
	}
}
