// Members of the newer AMPopup that its callers use: the retry action shown by the connection-error popup, the back key.
public partial class AMPopup
{
	private EventDelegate.Callback _retryAction;

	// What the error popup's "Retry" replays when this popup's request fails (HandleOnBadConnection).
	public EventDelegate.Callback RetryAction => _retryAction;

	public void SetRetryAction(EventDelegate.Callback retryAction)
	{
		_retryAction = retryAction;
	}

	// The back key on this popup: closes it (popups with their own back behaviour override this).
	public virtual void ReturnButtonUse()
	{
		AMPopupManager.ClosePopup();
	}
}

public partial class AMPopupCat
{
	// A category's request is retried through its popup.
	public void SetRetryAction(EventDelegate.Callback retryAction)
	{
		parent.SetRetryAction(retryAction);
	}
}
