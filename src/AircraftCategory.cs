/*
 * Holds an aircraft type string, hidden in the Unity Inspector.
 */
using UnityEngine;

public class AircraftCategory : MonoBehaviour {
    [HideInInspector]
    public string type; //aircrafttype
}
