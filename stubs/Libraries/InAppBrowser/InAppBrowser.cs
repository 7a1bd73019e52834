// Stand-in for the InAppBrowser plug-in: no browser here; the page asked for and its options are kept and logged, and the
// page is among the addresses the game opened (Application.openedURLs).
using UnityEngine;

public static class InAppBrowser
{
    public class DisplayOptions
    {
        public string pageTitle;
        public string backButtonText;
        public string barBackgroundColor;
        public string textColor;
        public bool displayURLAsPageTitle = true;
    }

    static string openedURL;
    static DisplayOptions openedOptions;

    public static void OpenURL(string url) => OpenURL(url, new DisplayOptions());

    public static void OpenURL(string url, DisplayOptions displayOptions)
    {
        openedURL = url;
        openedOptions = displayOptions;
        Debug.Log("InAppBrowser: open " + url);
        Application.OpenURL(url);
    }
}
