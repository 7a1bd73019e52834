/*
 * Fills one row of a flight list from a flight detail, showing the route, take-off and end times,
 * carried load and profit. InitFlight must run first, since it stores the aircraft id and attaches
 * GoToPlanning to the planning button. GoToPlanning then opens the "Line Agenda" popup for that
 * aircraft.
 */
using UnityEngine;
using System.Collections;
using System;
using APIJSON.FLIGHT;
using APIJSON.FLIGHT.FLIGHT_DETAIL_1_17;

public class FlightOnAircraft : MonoBehaviour {

    private int aircraftID;
    private int lineID;
	public GameObject Background;
	public GameObject Foreground;
	public UISprite category;
    public UILabel planeName;
    public UISprite planeStatus;
    public GameObject specialStatusIcon;
    public UILabel departure;
    public UILabel arrival;
    public UILabel payload;
    public UILabel result;
    public UIButton planningButton;
    public DateTime dateDeparture;
    public DateTime dateArrival;

    public void InitFlight(ComplexFlightDetail_1_17 flightDetail, int indice) {
		// Even indices hide the background so rows alternate: indices 0 and 2 show none, while 1
		// and 3 keep it.
		if (indice % 2 == 0) {
			Background.SetActive(false);
		}

        this.aircraftID = flightDetail.aircraft.id;
        this.lineID = flightDetail.line.id;
        int status = flightDetail.step;

        //GRISAGE DES VOLS FUTURS
        if (flightDetail.isInFuture) {
            // A future flight gets the overlay, and its planning button is disabled with its
            // collider turned off so it cannot be clicked.
            Foreground.SetActive(true);
            this.planningButton.SetState(UIButtonColor.State.Disabled, true);
            this.planningButton.GetComponent<BoxCollider>().enabled = false;
        }

        //CREATION MANUELLE D'UN LIBELLE
        this.planeName.text = flightDetail.line.airportOne.iata + " - " + flightDetail.line.airportTwo.iata;

        dateDeparture = AMTools.GetDateTime(flightDetail.takeOffTime.date);
        dateArrival = AMTools.GetDateTime(flightDetail.endTime.date);
        // Hours and minutes are zero-padded, so 9:05 shows as "09:05".
        this.departure.text = dateDeparture.Hour.ToString("00") + ":" + dateDeparture.Minute.ToString("00");
        this.arrival.text = dateArrival.Hour.ToString("00") + ":" + dateArrival.Minute.ToString("00");

        // The passenger total sums the economy, business and first counts.
        int passengersCount = flightDetail.financialDetails.turnover.carriedCa.carried.eco + flightDetail.financialDetails.turnover.carriedCa.carried.bus + flightDetail.financialDetails.turnover.carriedCa.carried.first;
        int cargoTonsCount = flightDetail.financialDetails.turnover.carriedCa.carried.payload;

        // For example, 120 passengers and 3 tons give "120 PAX + 3T", and a flight with neither
        // shows "0 PAX".
        if (passengersCount > 0 && cargoTonsCount > 0) {
            this.payload.text = passengersCount + " PAX + " + cargoTonsCount + "T";
        } else if (passengersCount > 0 && cargoTonsCount <= 0) {
            this.payload.text = passengersCount + " PAX";
        } else if (passengersCount <= 0 && cargoTonsCount > 0) {
            this.payload.text = cargoTonsCount + "T";
        } else {
            this.payload.text = "0 PAX";
        }

        this.result.text = AMTools.FormatNumberWithSpace(flightDetail.financialDetails.benefits) + "$";

        // On ajoute un listener au buton planning
        EventDelegate.Add(this.planningButton.onClick, new EventDelegate.Callback(this.GoToPlanning));
    }

    /// <summary>
    /// Runs on a planning button click and passes the aircraft id stored by InitFlight under
    /// "planeId".
    /// </summary>
    public void GoToPlanning() {
        Hashtable parameters = new Hashtable();
        parameters.Add("planeId", this.aircraftID);
		AMPopupManager.instance.OpenPopupWithParams("Line Agenda", parameters, false);
    }


}
