/*
 * Fills one row of a flight list from a flight detail record. Set stores the record, then each
 * private step writes one part of the row: the active or inactive look, the route flags and codes,
 * the departure and arrival times, the benefits, the incident level and the button handlers. The
 * record is kept so GetDepartureTime can read it later, so Set must run before that call.
 */
using System;
using System.Globalization;
using Helper;
using UnityEngine;

namespace AircraftFlight
{
	public class AircraftFlightEntry : MonoBehaviour
	{
		public UITexture FromAirportFlagTexture;

		public UILabel RouteLabel;

		public UITexture ToAirportFlagTexture;

		public UILabel DepartureTimeLabel;

		public UILabel ArrivalTimeLabel;

		public UILabel BenefitsLabel;

		public GameObject ActiveFlightObject;

		public GameObject InactiveFlightObject;

		public Button ScheduleButton;

		[SerializeField]
		private UISprite IncidentLevelSprite;

		[SerializeField]
		private UILabel NoIncidents;

		[SerializeField]
		private UIButton IncidentButton;

		[SerializeField]
		private UIButton PlanningButton;

		/// <summary>
		/// Record from the last Set call, read by every private step and by GetDepartureTime; it
		/// stays null until Set runs.
		/// </summary>
		private APIJSON.FLIGHT.FlightDetail.ComplexFlightDetail _flight;

		public void Set(APIJSON.FLIGHT.FlightDetail.ComplexFlightDetail flight, EventDelegate goToPlanning, EventDelegate goToIncindents)
		{
			_flight = flight;
			SetState();
			SetRoute();
			SetTimes();
			SetBenefits();
			SetIncident(goToIncindents);
			SetPlanning(goToPlanning);
		}

		private void SetPlanning(EventDelegate goToPlanning)
		{
			// Clearing first keeps a reused row from also firing handlers added by earlier Set
			// calls.
			PlanningButton.onClick.Clear();
			PlanningButton.onClick.Add(goToPlanning);
		}

		private void SetIncident(EventDelegate goToIncindents)
		{
			// A missing model or an id of 0 counts as no incident; the method then hides the
			// incident button and returns before any click handler is added.
			if (_flight.incidentModel == null || _flight.incidentModel.id == 0)
			{
				NoIncidents.gameObject.SetActive(true);
				IncidentButton.gameObject.SetActive(false);
				MaintenanceColors.SetIncidentLevelOnSprite(IncidentLevelSprite, MaintenanceColors.IncidentState.None);
				return;
			}
			// Levels 0 and 1 both map to Minor; any level other than 0 to 3 leaves the sprite
			// unchanged.
			if (_flight.incidentModel.lvl == 0 || _flight.incidentModel.lvl == 1)
			{
				MaintenanceColors.SetIncidentLevelOnSprite(IncidentLevelSprite, MaintenanceColors.IncidentState.Minor);
			}
			else if (_flight.incidentModel.lvl == 2)
			{
				MaintenanceColors.SetIncidentLevelOnSprite(IncidentLevelSprite, MaintenanceColors.IncidentState.Heavy);
			}
			else if (_flight.incidentModel.lvl == 3)
			{
				MaintenanceColors.SetIncidentLevelOnSprite(IncidentLevelSprite, MaintenanceColors.IncidentState.Fatal);
			}
			IncidentButton.onClick.Clear();
			IncidentButton.onClick.Add(goToIncindents);
		}

		private void SetRoute()
		{
			WebTextureHelper.Instantiate(_flight.line.airportOne.flagPath, FromAirportFlagTexture).Load();
			WebTextureHelper.Instantiate(_flight.line.airportTwo.flagPath, ToAirportFlagTexture).Load();
			RouteLabel.text = _flight.line.airportOne.iata + " / " + _flight.line.airportTwo.iata;
		}

		private void SetTimes()
		{
			// "t" is the short time pattern of the user's preferred culture, so 14:05 shows as
			// "2:05 PM" under en-US.
			DepartureTimeLabel.text = _flight.takeOffTime.GetDateTime().ToString("t", CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference()));
			ArrivalTimeLabel.text = _flight.endTime.GetDateTime().ToString("t", CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference()));
		}

		private void SetBenefits()
		{
			BenefitsLabel.text = AMTools.AddCurrencyAndFormat(_flight.financialDetails.benefits, ":dollars:", false);
		}

		private void SetState()
		{
			// Exactly one of the two objects ends up visible, chosen by whether the flight lies in
			// the future.
			if (_flight.isInFuture)
			{
				InactiveFlightObject.SetActive(true);
				ActiveFlightObject.SetActive(false);
			}
			else
			{
				InactiveFlightObject.SetActive(false);
				ActiveFlightObject.SetActive(true);
			}
		}

		public DateTime GetDepartureTime()
		{
			return _flight.takeOffTime.GetDateTime();
		}
	}
}
