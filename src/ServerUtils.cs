using System;
using UnityEngine.Networking;

public static class ServerUtils
{
    /// <summary>
    /// Indiquer si une requête web a été aborté
    /// </summary>
    public static bool IsAborted(this UnityWebRequest webRequest)
    {
        var error = webRequest.error;
        return !error.IsNullEmpty() && error.Equals("Request aborted");
    }
}
