/*
 * Opens another app from this Unity app through Android native calls and passes the logged-in
 * user's data to it in a deep link. OpenPainter asks a static Java helper whether the target is
 * installed. If it is not, OpenPainter shows a store page. Otherwise it serializes
 * AuthenticatedUser to JSON, Base64-encodes it, appends it to the deep link and passes the result
 * through OpenExternalApp to OpenExternalPackageNative. One static Instance is shared, and the
 * first Awake sets it.
 */
using System;
using APIJSON.USER;
using UnityEngine;

public class ExternalAppDeepLinkingManager : MonoBehaviour
{
    public const string PainterBundleId = "com.Zendara.AirlinesPainter";
    public const string PainterDeepLink = "amPainter://loginInfos";

    public static ExternalAppDeepLinkingManager Instance;

    /// <summary>
    /// The first component to wake keeps Instance; any later copy leaves it unchanged and stays
    /// alive.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            return;
        }

        Instance = this;
    }

    public void OpenExternalPackageNative(string bundleId, string deepLink, string storeUrl)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject intent = null;
        
        // The deep link opens only if the launch-intent lookup does not throw; an exception there
        // or from OpenURL opens the store URL instead.
        try
        {
            intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleId);
            Application.OpenURL(deepLink);
        }
        catch (Exception)
        {
            Application.OpenURL(storeUrl);
        }
        finally
        {
            unityPlayer.Dispose();
            currentActivity.Dispose();
            packageManager.Dispose();
            intent?.Dispose();
        }
    }
    
    public static bool IsPackageInstalled(string bundleId)
    {
        using var php = new AndroidJavaClass("com.zendara.airlinesmanageroverride.UnityActivityOverride");
        return php.CallStatic<bool>("isAppInstalled", bundleId);
    }

    public void OpenExternalApp(string bundleId, string deepLink, string storeUrl)
    {
        OpenExternalPackageNative(bundleId, deepLink, storeUrl);
    }

    public void OpenApp(string deepLinkToOpen)
    {
        Application.OpenURL(deepLinkToOpen);
    }

    public void OpenPainter()
    {
        // On iPhone the deep link string is passed as the identifier; on other platforms the
        // bundle id is passed.
        bool appIsInstalled = IsPackageInstalled( Application.platform == RuntimePlatform.IPhonePlayer
            ? PainterDeepLink
            : PainterBundleId);
        
        if (!appIsInstalled)
        {
            var storeIntent = new AndroidJavaClass("com.zendara.storeview.StaticStoreView");
            storeIntent.CallStatic("OpenView", "market://details?id=" + PainterBundleId);
            return;
        }
        
        string authenticatedUserString = JsonUtility.ToJson(AuthenticatedUser.Instance);
        authenticatedUserString = AMTools.Base64Encode(authenticatedUserString);
        Instance.OpenExternalApp(PainterBundleId, PainterDeepLink + "=" + authenticatedUserString, "about:blank");
    }
}
