// Where the game was opened from: the "goto" parameter of a push notification or deep link, consumed once.
public static class OriginManager
{
	private static string _originParameter = "";

	public static string OriginParameter
	{
		get { return _originParameter; }
		set { _originParameter = value ?? ""; }
	}

	// Opens the popup that the notification named (the "goto" value is a popup name), once
	public static void OpenReceivedCategory()
	{
		if (string.IsNullOrEmpty(_originParameter))
		{
			return;
		}
		string category = _originParameter;
		_originParameter = "";
		if (AMPopupManager.instance != null)
		{
			AMPopupManager.instance.OpenPopup(category);
		}
	}
}
