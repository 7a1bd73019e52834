// The older "not enough AM coins" prompt, written from its callers (a livery purchase or sale the server refused for want
// of AM coins, error 10802): it says so and, on confirmation, opens the shop's AM coins page.
public static class MissingAMCoinPopup
{
	public static void OpenPopup()
	{
		ConfirmationPopup popup = HomePopupManager.ConfirmationPopup();
		popup.Open("MissingResources/AMCoins/Title");
		popup.SetAction1(() =>
		{
			popup.Close();
			PopupOpener.OpenShopAmCoins();
		});
		popup.SetAction2(popup.Close);
	}
}
