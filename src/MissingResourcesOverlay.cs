// The "not enough resources" prompt, written from its callers: it tells how much of a currency is missing and, on
// confirmation, runs the caller's action and opens the shop's page of that currency.
using System.Collections;

public static class MissingResourcesOverlay
{
	public enum ResourceType
	{
		AMCoins,
		Dollars,
		RDollars,
		TravelCards
	}

	public static void OpenMissingResource(ResourceType type, double missingAmount, EventDelegate beforeShop = null)
	{
		ConfirmationPopup popup = HomePopupManager.ConfirmationPopup();
		AMPopupManager.instance.StartCoroutine(OpenOnNextFrame(popup, type, missingAmount, beforeShop));
	}

	// The message opens on the next frame (run by the popup manager: the popup may be closed, so inactive), in the confirmation
	// popup that its caller may still close after this call.
	private static IEnumerator OpenOnNextFrame(ConfirmationPopup popup, ResourceType type, double missingAmount, EventDelegate beforeShop)
	{
		yield return null;
		popup.Open("MissingResources/" + type + "/Title");
		popup.UpdatePopupContentLabel(I2.Loc.LocalizationManager.GetTermTranslation("MissingResources/" + type + "/Description")
			.Replace("#AMOUNT#", missingAmount.AddCurrencyAndFormat(Currency(type))));
		popup.SetAction1(() =>
		{
			popup.Close();
			if (beforeShop != null)
			{
				beforeShop.Execute();
			}
			OpenShop(type);
		});
		popup.SetAction2(popup.Close);
	}

	private static string Currency(ResourceType type)
	{
		switch (type)
		{
			case ResourceType.AMCoins: return ":amc:";
			case ResourceType.RDollars: return ":rdollars:";
			case ResourceType.TravelCards: return ":tc:";
			default: return ":dollars:";
		}
	}

	private static void OpenShop(ResourceType type)
	{
		switch (type)
		{
			case ResourceType.AMCoins:
				PopupOpener.OpenShopAmCoins();
				break;
			case ResourceType.TravelCards:
				PopupOpener.OpenShopTravelCards();
				break;
			default:
				PopupOpener.OpenShopPacks();
				break;
		}
	}
}
