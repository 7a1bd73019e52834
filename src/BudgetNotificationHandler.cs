using UnityEngine;

/// <summary>
/// Gère la notification en bas de l'écran quand le budget est mis à jour.
/// </summary>
public class BudgetNotificationHandler : InGameNotifHandler {

	public void NotifySuccess()
	{
		base.NotifySuccess();
	}

	public void NotifyFailed()
	{
		base.NotifyFailed();
	}
}
