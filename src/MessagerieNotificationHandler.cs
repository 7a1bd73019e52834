/*
 * On failure, also puts the given error text into the fail label.
 */
using UnityEngine;

public class MessagerieNotificationHandler : InGameNotifHandler {
	public void NotifySuccess()
	{
		base.NotifySuccess();
	}

	public void NotifyFailed(string errorMessage)
	{
		base.NotifyFailed();
		FailObject.GetComponent<UILabel>().text = errorMessage;
	}
}
