using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class BugReporting
{
	private const string EmailToReportTo = "bugs@support-portal.example";

	public static void SubmitBugWithoutScreenShot(string appVersion)
	{
		OpenMail(null, appVersion);
	}

	/// <summary>
	/// Uploads a screenshot taken at the moment to the server.
	/// Manages the text to be put into the mail and open the mailing app.
	/// </summary>
	/// <param name="context">Context to use to run the coroutine in.</param>
	/// <param name="objectsToDisable">Specific UIPanels of the application to disable for the screenshot.</param>
	/// <param name="appVersion">Version of the application that is used to submit the bug.</param>
	public static void SubmitBugWithScreenShot(MonoBehaviour context, List<UIPanel> objectsToDisable, string appVersion)
	{	
		if (context == null)
		{
			return;
		}
		context.StartCoroutine(TakeScreenShot(context, objectsToDisable, appVersion));
	}

	private static IEnumerator TakeScreenShot(
		Component context, 
		List<UIPanel> objectsToDisable,
		string appVersion)
	{
		//disable all bugreporter ui parts
		EnableGameObjectsToTakeScreenshot(objectsToDisable, false);
		var maxRes = PerformanceManager.OriginalResolution == null ? 
			Screen.currentResolution : 
			PerformanceManager.OriginalResolution.ResolutionValue;

		//this stops after the screenshot is taken
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator();

		//takes a screenshot in high res
		var photo = new Texture2D(maxRes.width, maxRes.height, TextureFormat.RGB24, false);
		yield return new WaitForEndOfFrame();
		photo.ReadPixels(new Rect(0, 0, maxRes.width, maxRes.height), 0, 0);
		photo.Apply();
		yield return new WaitForEndOfFrame();
		Handheld.StopActivityIndicator();
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DontShow);

		//re-enable bugreporter ui parts
		EnableGameObjectsToTakeScreenshot(objectsToDisable, true);

		//scale the picture to save space
		var ratio = maxRes.width / (float) maxRes.height;
		TextureScale.Bilinear(photo, (int) (ratio * 600), 600);

		//Upload to API
		string api = API_AM_Info.ROOT_URL + "/amapi/uploadImageForSupport";
		WWW w;
		WWWForm f = new WWWForm();
		f.AddField("action", "upload image for support");
		f.AddField("hash", AMTools.HashStringArray(new string[] { "YOUR_API_KEY", "upload image for support" }));
		f.AddBinaryData("file", photo.EncodeToJPG(), "support.jpg", "image/jpg");
		w = new WWW(api, f);
		yield return w;


		//needs to be null if it doesn't work
		if (string.IsNullOrEmpty(w.error))
		{
			//its our return message
			JSONNode data = JSON.Parse(w.text);
			OpenMail(data["status"].AsInt == 1 ? 
					 data["link"].Value : 
					 null, appVersion);
		}
		else
		{
			//if connection couldn't be maintained open mail app anyway
			OpenMail(null, appVersion);
		}
	}

	private static void OpenMail(string screenshotUrl, string appVersion)
	{
		string subject = CustomEscapeURL("Bug Airlines Manager");
		List<SQLiteAPIRow> login = DatabaseHandler.Database.SelectAllFromTable(
			"Parametres", 
			"key = '" + (API_AM_Info.IsSpeed ? "loginSpeed" : "login") + "'");
		var popups = AMPopupManager.instance == null ? null : AMPopupManager.instance.popupOpenList;
		var popupName = AMTools.IsNullEmpty(popups) ? "Homepage" : popups[popups.Count - 1].name;

		string body = CustomEscapeURL(
			"App Version : " + appVersion + "\n" +
			"Mode:" + (APIJSON.USER.AuthenticatedUser.Instance != null ? 
						(API_AM_Info.IsSpeed ? " Tycoon" : " Pro") 
						: " N/A") +
			"\n" +

			I2.Loc.LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message1") + SystemInfo.deviceModel + "\n" +
			I2.Loc.LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message2") + SystemInfo.operatingSystem + "\n" +
			I2.Loc.LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message3") + (login != null && login.Count > 0 ? login[0].FindData("value").ToString() : "") + "\n" +
			I2.Loc.LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message4") + popupName + " \n\n" +

			I2.Loc.LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message5") + " \n\n" +
			I2.Loc.LocalizationManager.GetTermTranslation("BugUI/BackgroundBugButton/Message6"));

		//only add it if it has been inserted properly
		if (screenshotUrl != null)
		{
		   body += CustomEscapeURL("\n\n" + UnityWebRequest.UnEscapeURL(screenshotUrl));
		}
		Application.OpenURL("mailto:" + EmailToReportTo + "?subject=" + subject + "&body=" + body);
	}

    /// Problem with Gmail : space are + instead of %20 and + stays a + in the body
    /// https://answers.unity.com/questions/1056343/open-gmail-through-mailto.html
	public static string CustomEscapeURL(string url)
	{
		return UnityWebRequest.EscapeURL(url).Replace("+", "%20");
	}

	private static void EnableGameObjectsToTakeScreenshot(List<UIPanel> objectsToDisable, bool enable)
	{
		if (AMTools.IsNullEmpty(objectsToDisable))
		{
			return;	
		}
		
		foreach (var uiPanel in objectsToDisable)
		{
			uiPanel.alpha = enable ? 1 : 0;
		}
	}
}

public static class Extensions
{
	public static bool Contains(this IEnumerable<Helper.TextureData> datas, string name)
	{
		return datas.Any(t => t.name == name);
	}
	
	 public static Helper.TextureData GetElement(this IEnumerable<Helper.TextureData> datas, string name){
		return datas.FirstOrDefault(t => t.name == name);
	}
}

[System.Serializable]
public class ListData
{
	public DisplayMode ListDisplayMode;

	public Helper.GridWithScrollView Grid;
	
	public GameObject ItemPrefab;

	public enum DisplayMode
	{
		Horizontal,
		Vertical
	}
}

/// <summary>
/// Loads bar or texture without clipping.
/// Allows use of TextureFX even if the popup is translating.
/// </summary>
public class LoadWithoutClippingHelper : MonoBehaviour
{
	public UIWidget[] widgetsToIgnore;
    private UIWidget[] hiddenWidgets;
	private float[] widgetAlphas;
    void Awake()
    {
		hiddenWidgets = GetComponentsInChildren<UIWidget> (true).Except(widgetsToIgnore).ToArray();
		widgetAlphas = new float[hiddenWidgets.Length];
		for (int i = 0; i < hiddenWidgets.Length; i++) {
			widgetAlphas [i] = hiddenWidgets [i].alpha;
			hiddenWidgets [i].alpha = 0;
		}
    }

	const float fadeDuration = 0.3f;

	public void ShowWidgets()
	{
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(ShowWidgetsAfterDelay());
		}
    }

	IEnumerator ShowWidgetsAfterDelay()
	{
		yield return null;
		yield return null;
		for (int i = 0; i< hiddenWidgets.Length; i++)
		{
			var widget = hiddenWidgets[i];
			if (widget != null)
			{
				DOTween.To(delegate {
					return widget.alpha;
				}, delegate(float x) {
					widget.alpha = x;
				}, widgetAlphas[i], fadeDuration).OnComplete (() => {
					if(widget != null)
					{
						var btnColor = widget.GetComponent<UIButtonColor>();
						if (btnColor != null)
						{
							btnColor.defaultColor = widget.color;
						}
					}
				});
			}
		}
	}
}
