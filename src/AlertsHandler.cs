using APIJSON.ALERTS;
using UnityEngine;

// After a login, asks the server for the player's alert; an alert answered with status 403 bars the player
// (the login's ad offer then stays hidden).
public class AlertsHandler : MonoBehaviour
{
	public static bool is403;

	public void VerifyAlerts()
	{
		AM.API.Alerts.OnAlertsRequestFinished -= OnAlertsRequestFinished;
		AM.API.Alerts.OnAlertsRequestFinished += OnAlertsRequestFinished;
		AM.API.Alerts.RequestAlerts();
	}

	private void OnAlertsRequestFinished(AlertResult alertResult)
	{
		AM.API.Alerts.OnAlertsRequestFinished -= OnAlertsRequestFinished;
		is403 = alertResult.status == 403;
	}
}
