// Tells the player how many IATA employees became idle (after a sale), written from its callers, in the information
// micro popup.
public static class IdleEmployeesPopup
{
	public static void Open(APIJSON.IATA.IATAIdleWorker idleWorker)
	{
		if (idleWorker == null || idleWorker.idleWorkers <= 0)
		{
			return;
		}
		MicroPopup popup = HomePopupManager.InformationPopup();
		popup.Open("MenuRoot/ExcesStaffIATA/Title");
		popup.UpdatePopupContentLabel(I2.Loc.LocalizationManager.GetTermTranslation("MenuRoot/ExcesStaffIATA/TotalIdleWorkers")
			.Replace("#VALUE", AMTools.FormatNumberWithSeparator(idleWorker.idleWorkers)));
	}
}
