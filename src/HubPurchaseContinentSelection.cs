/*
 * Continent step of the hub purchase: passes the chosen continent under the key "continent" to the
 * country selection popup.
 */
using System.Collections;

public class HubPurchaseContinentSelection : AMPopupStandard
{
	public void GoToCountrySelection(string continent)
	{
		Hashtable hash = new Hashtable();
		hash.Add("continent", continent);
		PopupOpener.HashOpenHubPurchaseCountrySelection(hash, false, false, true, false);
	}
}
