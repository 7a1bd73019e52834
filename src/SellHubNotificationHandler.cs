using UnityEngine;

/// <summary>
/// Gère la notification en bas de l'écran quand un hub est revendu avec succès.
/// </summary>
public class SellHubNotificationHandler : InGameNotifHandler {

	public void NotifySuccess()
	{
		base.NotifySuccess();
	}
	
	public void NotifyFailed()
	{
		base.NotifyFailed();
	}
}
