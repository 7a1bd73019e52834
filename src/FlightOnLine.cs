/*
 * Fills one flight-list row from a flight detail node and lets the user open the line agenda for
 * that row's aircraft. InitFlight must run first: it stores the aircraft id, shows the first or
 * second leg's boarding and landing times depending on the step value, rotates or hides the status
 * icon, builds the payload text and hooks the planning button to GoToPlanning, which reads the
 * stored id.
 */
using System.Collections;
using UnityEngine;
using APIJSON;

public class FlightOnLine : MonoBehaviour {

    /// <summary>
    /// Set by InitFlight and read by GoToPlanning; it stays 0 if InitFlight never ran.
    /// </summary>
    int aircraftID;
    string lineID;

    [SerializeField]
    public GameObject Background;
    [SerializeField]
    public GameObject Foreground;
    [SerializeField]
    public UISprite category;
    [SerializeField]
    public UILabel planeName;
    [SerializeField]
    public UISprite planeStatus;
    [SerializeField]
    public GameObject specialStatusIcon;
    [SerializeField]
    public UILabel departure;
    [SerializeField]
    public UILabel arrival;
    [SerializeField]
    public UILabel payload;
    [SerializeField]
    public UILabel result;
    [SerializeField]
    public UIButton planningButton;

    public System.DateTime dateDeparture;
    public System.DateTime dateArrival;
    
    public void InitFlight(APIJSON.FLIGHT.FlightDetail.ComplexFlightDetail node, int indice, string lineID) {   
        // Even indices hide the background, so rows 0, 2, 4 differ from odd rows and the list
        // alternates.
        if (indice % 2 == 0) Background.SetActive(false);
        aircraftID = node.aircraft.id;      
        int status = node.step;
        // For a future flight, the overlay is shown and the collider is turned off along with the
        // disabled button state, so clicks never reach GoToPlanning.
        if (node.isInFuture) {
            Foreground.SetActive(true);
            planningButton.SetState(UIButtonColor.State.Disabled, true);
            planningButton.GetComponent<BoxCollider>().enabled = false;
        }
        Debug.Log(node);
        this.lineID = lineID;
        category.spriteName = "cat" + node.aircraft.model.category;
        planeName.text = node.aircraft.name + " / " + node.aircraft.model.name;
        // Steps 1, 2, 3 and 8 use leg-1 times and steps 4–7 and 9 use leg-2 times; any other step
        // leaves the time labels and date fields untouched.
        if (status == 1 || status == 2 || status == 3 || status == 8)
        {
            dateDeparture = AMTools.GetDateTime(node.stepsDateTime.boarding1.date);
            departure.text = dateDeparture.ToString("HH:mm");
            dateArrival = AMTools.GetDateTime(node.stepsDateTime.endOfLanding1.date);
            arrival.text = dateArrival.ToString("HH:mm");

            // The time of day is stripped so the difference counts calendar days: departure 23:30
            // and arrival 01:10 the next day give 1, shown as "01:10 (J+1)". Afterwards both date
            // fields hold midnight, not the real times.
            dateArrival = dateArrival.Subtract(dateArrival.TimeOfDay);
            dateDeparture = dateDeparture.Subtract(dateDeparture.TimeOfDay);            
            double days = (dateArrival - dateDeparture).TotalDays;
            arrival.text += days > 0 ? " (J+" + ((int)days) + ")" : string.Empty;
        } else if (status == 4 || status == 5 || status == 6 || status == 7 || status == 9)
        {
            dateDeparture = AMTools.GetDateTime(node.stepsDateTime.boarding2.date);
            departure.text = dateDeparture.ToString("HH:mm");
            dateArrival = AMTools.GetDateTime(node.stepsDateTime.endOfLanding2.date);
            arrival.text = dateArrival.ToString("HH:mm");

            dateArrival = dateArrival.Subtract(dateArrival.TimeOfDay);
            dateDeparture = dateDeparture.Subtract(dateDeparture.TimeOfDay);
            double days = (dateArrival - dateDeparture).TotalDays;
            arrival.text += days > 0 ? " (J+" + ((int)days) + ")" : string.Empty;
        }
        
        // Steps 0, 4, 8 and 9 hide the icon. The pairs 1/5, 2/6 and 3/7 get the same tilt of 0,
        // −16 and −40 degrees on Z for either leg.
        if (status == 0 || status == 8 || status == 9 || status == 4)
        {
            planeStatus.gameObject.SetActive(false);
        }
        else if (status == 1 || status == 5)
        {
            planeStatus.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (status == 2 || status == 6)
        {
            planeStatus.transform.localEulerAngles = new Vector3(0, 0, -16);
        }
        else if (status == 3 || status == 7)
        {
            planeStatus.transform.localEulerAngles = new Vector3(0, 0, -40);
        }
        
        if (status == 4)
        {
            specialStatusIcon.SetActive(true);
        }
        
        // The passenger count is economy plus business plus first.
        int pax = node.financialDetails.turnover.carriedCa.carried.eco + node.financialDetails.turnover.carriedCa.carried.bus + node.financialDetails.turnover.carriedCa.carried.first;
        int freight = node.financialDetails.turnover.carriedCa.carried.payload;

        // For example, 120 passengers and 5 freight give "120 PAX + 5T"; if neither is positive,
        // the text is "0 PAX".
        if ((pax > 0 && freight > 0)) {
            payload.text = pax + " PAX + " + freight + "T";
        }
        else if (pax > 0 && freight <= 0) {
            payload.text = pax + " PAX";
        }
        else if (pax <= 0 && freight > 0) {
            payload.text = freight + "T";
        } else {
            payload.text = "0 PAX";
        }

        result.text = AMTools.FormatNumberWithSpace(node.financialDetails.benefits, false, false) + "$";
        EventDelegate.Add(planningButton.onClick, GoToPlanning);
    }

    public void GoToPlanning()
    {
        // The popup gets only the aircraft id, under the key "planeId".
        Hashtable table = new Hashtable();
        table.Add("planeId", aircraftID);
        AMPopupManager.instance.OpenPopupWithParams("Line Agenda", table, false);
    }
}
