/*
 * Displays one numbered platinium entry, either as a code still to share or as the airline already
 * given for it. On a device, ShareCode sends that code through an Android send intent built with a
 * localized subject and message.
 */
using System;
using UnityEngine;
using DG.Tweening;
using I2.Loc;

[Obsolete]
public class RoueTC_PlatiniumAirline : MonoBehaviour
{
    public UILabel IndexLabel;
	public GameObject CodeRoot;
	public GameObject AirlineRoot;
	[Header("Code")]
	public UILabel CodeLabel;
	[Header("Airline")]
	public UILabel AirlineGivenLabel;

	public void SetAirline(bool isAlreadyUsed, string label, int indice)
    {
        // The entry number gets a trailing dot, e.g. indice 3 shows "3.".
        IndexLabel.text = indice + ".";
		// Exactly one of the two roots is shown, and label goes only to the label inside the
		// visible root.
		if (isAlreadyUsed)
		{
			CodeRoot.SetActive(false);
			AirlineRoot.SetActive(true);
			AirlineGivenLabel.text = label;
		}
		else
		{
			CodeRoot.SetActive(true);
			AirlineRoot.SetActive(false);
			CodeLabel.text = label;
		}
    }

	public void ShareCode()
    {
		// The Java bridge calls below run only outside the editor.
		if (Application.isEditor == false)
		{
			// intent pour partager le code
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");

			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
			intentObject.Call<AndroidJavaObject>("setType", "text/*");
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), LocalizationManager.GetTermTranslation("Popup/PopupRoue_TC/Platinium/Share/Subject"));
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), LocalizationManager.GetTermTranslation("Popup/PopupRoue_TC/Platinium/Share/Subject"));
			// #CODE is replaced with whatever CodeLabel currently shows, so SetAirline must first
			// have run with isAlreadyUsed false.
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), LocalizationManager.GetTermTranslation("Popup/PopupRoue_TC/Platinium/Share/ShareMessage").Replace("#CODE", CodeLabel.text));

			// The intent is started from Unity's current activity, reached through the UnityPlayer
			// class.
			AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call("startActivity", new object[1] { intentObject });
		}
    }
}
