using UnityEngine;

// Analytics steps sent once per device, remembered in PlayerPrefs.
public static class TrackingConstants
{
	private const string Step1TrackingKey = "Step1SplashscreenTracked";

	public static bool HasStep1TrackingKey { get { return PlayerPrefs.HasKey(Step1TrackingKey); } }

	public static void SetStep1TrackingKey()
	{
		PlayerPrefs.SetInt(Step1TrackingKey, 1);
		PlayerPrefs.Save();
	}
}
