using UnityEngine;

public class AppsflyerManager : MonoBehaviour {

	private const string AndroidOS8 = "Android OS 8";
	private const string XiaomiDevice = "Xiaomi";
	private const string BannedAndroidRom = "V10.2";

	void Start()
	{
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("com.example.app");
        if (!SystemInfo.operatingSystem.Contains(AndroidOS8) ||
            (!SystemInfo.operatingSystem.Contains(BannedAndroidRom) && !SystemInfo.deviceModel.Contains(XiaomiDevice)))
        {
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
            AppsFlyer.setDeviceTrackingDisabled(true);
        }
		
	}
}
