// The legacy connection-error handler (MainRouter.ErrorHandler), written from its callers: OpenError shows the
// connection-error popup; its "Retry" replays the failed request through the retry action that the popup on screen
// registered (AMPopup.SetRetryAction), and the failure is reported with the request's name and parameters.
using System.Collections;

public class ErrorHandler
{
	private static ErrorHandler _instance;

	public static ErrorHandler Instance => _instance ?? (_instance = new ErrorHandler());

	// The last failure shown: "Request" is the name of the failed request, the other entries its parameters.
	public Hashtable LastError { get; private set; }

	public void OpenError(Hashtable hash)
	{
		LastError = hash ?? new Hashtable();
		string request = LastError.ContainsKey("Request") ? LastError["Request"] as string : null;
		AM.RequestFailed(string.IsNullOrEmpty(request) ? "Unknown" : request, "Bad connection", LastError);

		AMPopup current = AMPopupManager.instance != null ? AMPopupManager.instance.GetCurrentPopup() : null;
		ErrorPopup.DisplayConnectionError(current != null ? current.RetryAction : null);
	}
}
