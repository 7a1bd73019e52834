using UnityEngine;

/// <summary>
/// Gère la notification en bas de l'écran quand la gazette est refresh
/// </summary>
public class GazetteNotificationHandler : InGameNotifHandler {

	public void NotifySuccess()
	{
		base.NotifySuccess();
	}
	
	public void NotifyFailed()
	{
		base.NotifyFailed();
	}
}
