/*
 * Plain serializable data holders: an airport with its numeric id, IATA code and world coordinate,
 * and a flight with take-off time, travel time, aircraft model, registration string and aircraft
 * id.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class Airport {
	public int	id;
	public string IATA;
	public WorldCoordinate	coord;

	public Airport (int id, WorldCoordinate coord) {
		this.id = id;
		this.coord = coord;
	}

	/// <summary>
	/// IATA is not set by the constructor, so this returns null until the field is assigned.
	/// </summary>
	public override string ToString () {
		return IATA;
	}
}

[System.Serializable]
public class Flight {
	public System.DateTime takeOffTime;
	public float timeTravel;
	public string model;
	public string immat;
	public string aircraftId;

	public Flight (System.DateTime takeOffTime, float timeTravel, string model, string immat, string aircraftId) {
		this.takeOffTime = takeOffTime;
		this.timeTravel = timeTravel;
		this.model = model;
		this.immat = immat;
		this.aircraftId = aircraftId;
	}
}
