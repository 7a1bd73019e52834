/*
 * Passes success and failure notices straight to the base banner.
 */
using UnityEngine;

public class LeasingNotificationHandler : InGameNotifHandler {

	public void NotifySuccess()
	{
		base.NotifySuccess();
	}
	
	public void NotifyFailed()
	{
		base.NotifyFailed();
	}
}
