// Members of the newer InGameNotifHandler that its callers use: notifications of a kind, and of a given text.
using UnityEngine;

public partial class InGameNotifHandler
{
	// The kinds of in-game notification; each shows the term "InGameNotification/<KIND>/Success" or ".../Failed".
	public enum Type
	{
		APPLYSKIN,
		APPLYSKINNOTENOUGHAMCOINS,
		BUDGET,
		GAZETTE,
		PLANNING_ADD_FLIGHT,
		PLANNING_AUTOPLANNING,
		PLANNING_DELETE_FLIGHT,
		PLANNING_DELETE_PLANNING,
		PLANNING_MOVE_FLIGHT,
		SELLHUB,
		SELLROUTE
	}

	public void NotifySuccess(Type type)
	{
		Notify(I2.Loc.LocalizationManager.GetTermTranslation("InGameNotification/" + type + "/Success"), true);
	}

	public void NotifyFailed(Type type)
	{
		Notify(I2.Loc.LocalizationManager.GetTermTranslation("InGameNotification/" + type + "/Failed"), false);
	}

	// Shows the text on the success or the failure banner.
	public void Notify(string text, bool success)
	{
		GameObject banner = success ? SuccessObject : FailObject;
		UILabel label = banner.GetComponent<UILabel>();
		if (label == null)
		{
			label = banner.GetComponentInChildren<UILabel>();
		}
		if (label != null)
		{
			label.text = text;
		}
		if (success)
		{
			NotifySuccess();
		}
		else
		{
			NotifyFailed();
		}
	}
}
