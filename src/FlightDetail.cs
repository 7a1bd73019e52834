/*
 * Fills a detail panel for one flight from a FlightHandler. It sets the route label in an order
 * that depends on direction and shows the arrival clock time, computed as take-off plus travel
 * seconds. A label shows the model or the registration, chosen by the shared
 * FlightsInit.displayFlightName flag. Clicking that label calls FlightsInit.SwitchModelName and
 * then this SwitchModelName, which rereads the flag.
 */
using UnityEngine;
using System;

public class FlightDetail: MonoBehaviour
{	

	public UILabel Ligne;
	public GameObject model_name;
	public UILabel prevu;

	private FlightHandler flightHandler;
	
	private string name;
	private string model;
	
	public void MakeImportant(FlightHandler flightHandler)
	{		
		this.flightHandler = flightHandler;

		// Example: take-off 10:30:00 plus timeTravel 5400 seconds gives 12:00:00, shown as
		// "12:00".
		DateTime arrival = this.flightHandler.flight.takeOffTime.AddSeconds(this.flightHandler.flight.timeTravel);
		
		// Direction 1 is the return leg, so the route reads arrival/departure.
		if(flightHandler.direction == 1)
		{
			Ligne.text = this.flightHandler.line.arrival + "/" + this.flightHandler.line.departure;
		}
		else
		{
			Ligne.text = this.flightHandler.line.departure + "/" + this.flightHandler.line.arrival;	
		}
		
		name = this.flightHandler.flight.immat;
		model = this.flightHandler.flight.model;
		
		if(!FlightsInit.displayFlightName)
		{
			model_name.GetComponent<UILabel>().text = model;			
		} else {
			model_name.GetComponent<UILabel>().text = name;
		}	

		EventDelegate eventDelegate = new EventDelegate(FlightsInit.SwitchModelName);
		EventDelegate.Add(this.model_name.GetComponent<UIEventTrigger>().onClick, eventDelegate);
		
		// Added after the FlightsInit handler so the label refresh runs second and reads the flag
		// after that call.
		eventDelegate = new EventDelegate(SwitchModelName);
		EventDelegate.Add(this.model_name.GetComponent<UIEventTrigger>().onClick, eventDelegate);
		
	
		prevu.text = arrival.Hour.ToString("00") + ":" + arrival.Minute.ToString("00");
		
		this.transform.GetComponentInParent<UIScrollView>().ResetPosition();
	}
	
	public void MakeNormal()
	{
		
	}
	
	public void SwitchModelName()
	{	
		if(!FlightsInit.displayFlightName)
		{
			model_name.GetComponent<UILabel>().text = model;			
		} else {
			model_name.GetComponent<UILabel>().text = name;
		}
	}
}
