/*
 * Shows an aircraft's name, shortened by ModelUtils with a 12-character limit, with its model name
 * on a second line.
 */
using UnityEngine;

public class DailyFlightAircraft : MonoBehaviour
{
    private const int AircraftNameMaxChar = 12;

    [SerializeField] private UILabel _aircraftName;

    public void Init(APIJSON.PLANNING.Aircrafts aircraft)
    {
        _aircraftName.text = ModelUtils.ShortenAircraftNameIfNeeded(aircraft.name, AircraftNameMaxChar)
                             + '\n' + aircraft.model.name;
    }
}
