// The alliance: opens the "Alliance" popup and refreshes the count of unread alliance news shown on its badge.
public static class AlliancesManager
{
	public static void OpenAlliances()
	{
		PopupOpener.OpenAlliance();
		if (GameNotificationHandler.instance != null)
		{
			GameNotificationHandler.instance.RefreshAlliance();
		}
	}
}
