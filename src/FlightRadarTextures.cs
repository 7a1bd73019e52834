/*
 * ScriptableObject assets map aircraft flight states and a cargo flag to day and night textures in
 * SD and HD.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptables/FlightRadarTexture")]
public class FlightRadarTexture : ScriptableObject
{
    [System.Serializable]
    public class Texture2DSDHD
    {
        public Texture2D SD;
        public Texture2D HD;
    }

    public Texture2DSDHD DayTexture;
    public Texture2DSDHD NightTexture;

    public bool IsCargo;
    public bool ShowPlaneTexture;

    public List<AircraftOnTheMap.FlightState> FlightStates;
}

[CreateAssetMenu(menuName = "Scriptables/FlightRadarTextures")]
public class FlightRadarTextures : ScriptableObject
{
    public List<FlightRadarTexture> List;

    public FlightRadarTexture GetTexture(AircraftOnTheMap.FlightState flightState, bool isCargo)
    {
        FlightRadarTexture tmp = null;

        // With entries A (state, passenger) and B (state, cargo), asking for cargo returns B. If
        // no entry matches the cargo flag, the last entry holding the state is returned, and null
        // if none holds it.
        foreach (FlightRadarTexture t in List)
        {
            if (t.FlightStates.Contains(flightState))
            {
                tmp = t;
                if (tmp.IsCargo == isCargo) break;
            }
        }

        return tmp;
    }
}
