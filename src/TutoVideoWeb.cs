/*
 * Opens a help video page in an in-app browser, passing the current localization language and,
 * when the params table holds an access token, that token too.
 */
using UnityEngine;

public class TutoVideoWeb : MonoBehaviour {

	public void OpenTutoVideo() {
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
		options.displayURLAsPageTitle = false;
		options.backButtonText = "Back";
		options.pageTitle = "Video help";
		options.barBackgroundColor = "#BFCBE9";
		options.textColor = "#000000";
		
		
		// Reads stored rows whose key equals the access-token key.
		System.Collections.Generic.List<SQLiteAPIRow> tokens = DatabaseHandler.database.SelectAllFromTable(DatabaseHandler._PARAMS, "key = '" + API_AM_Info.ACCESS_TOKEN + "'", -1);
		// Only the first row's value is sent; with no row, the page opens without a token.
		if (tokens.Count > 0) {
			InAppBrowser.OpenURL("https://videos.example/help_video/?locale=" + I2.Loc.LocalizationManager.CurrentLanguage + "&token=" + tokens[0].FindData("value"), options);
		} else {
			InAppBrowser.OpenURL("https://videos.example/help_video/?locale=" + I2.Loc.LocalizationManager.CurrentLanguage, options);
		}
	}
}
