/*
 * Pressing this footer button opens the IATA training page with Application.OpenURL.
 */
using UnityEngine;

public class FooterGoToIATAWebsiteButton : FooterSimpleButton
{
	protected override void ButtonPressed()
	{
		Application.OpenURL("https://www.iata.org/training");
	}
}
