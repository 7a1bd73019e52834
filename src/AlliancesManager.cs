// The alliance: refreshes the count of unread alliance news shown on its badge and opens the "Alliance" popup when the popup table has one.
public static class AlliancesManager
{
	public static void OpenAlliances()
	{
		if (GameNotificationHandler.instance != null)
		{
			GameNotificationHandler.instance.RefreshAlliance();
		}
		if (AMPopupManager.instance[PopupOpener.PopupConstantNames.Alliance] != null)
		{
			PopupOpener.OpenAlliance();
		}
	}
}
