/*
 * When Rate is called, it passes "RateButtonClicked" to AM, then opens the app's Google Play store
 * page.
 */
using UnityEngine;

public class RateApp : MonoBehaviour {

	public void Rate()
	{
		AM.SendEvent("RateButtonClicked");
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.Zendara.AirlinesManager2");
		Debug.Log("Ratting application");
	}
}
