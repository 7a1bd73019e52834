using UnityEngine;

/// <summary>
/// Gère la notification en bas de l'écran quand une tâche est soumis à la planification.
/// </summary>
public class PlanningNotificationHandler : InGameNotifHandler {

	public void NotifySuccess()
	{
		base.NotifySuccess();
	}

	public void NotifyFailed()
	{
		base.NotifyFailed();
	}
}
