/*
 * A single choosable row that shows an aircraft's model name and its own name, lights its
 * background when selected, and forwards clicks to the delegates added through AddAction.
 */
using APIJSON.FLIGHT;
using APIJSON.FLIGHT.FlightDetail;
using UnityEngine;

public class FlightDetailsChoosePlaneItem : MonoBehaviour
{
    [SerializeField] private          UILabel      _label;
    [SerializeField] private UISprite       _selectedBackgroundSprite;
    [SerializeField] private UIEventTrigger _eventTrigger;

    public void Init(ComplexFlightDetail flightDetail)
    {
        _label.text = flightDetail.aircraft.model.name + " / " + flightDetail.aircraft.name;
    }

    public void Select( bool isSelected )
    {
        _selectedBackgroundSprite.gameObject.SetActive(isSelected);
    }

    public void AddAction( EventDelegate action )
    {
        // EventDelegate.Add adds the action to the list, so repeated calls pile up actions until
        // ClearActions empties them.
        EventDelegate.Add(_eventTrigger.onClick, action);
    }

    public void ClearActions()
    {
        _eventTrigger.onClick.Clear();
    }
}
