// Members of the newer AMPopup that its callers use: the retry action shown by the connection-error popup, the back key.
using System.Collections;
using System.Collections.Generic;
public partial class AMPopup
{
	private EventDelegate.Callback _retryAction;

	// What the error popup's "Retry" replays when this popup's request fails (HandleOnBadConnection).
	public EventDelegate.Callback RetryAction => _retryAction;

	public void SetRetryAction(EventDelegate.Callback retryAction)
	{
		_retryAction = retryAction;
	}

	// The guided-tour screen of this popup (a popup with categories answers its current category's).
	protected virtual GuidedTourScreen GetCurrentGuidedTourScreen()
	{
		return GetComponent<GuidedTourScreen>();
	}

	// The back key on this popup: closes it (popups with their own back behaviour override this).
	public virtual void ReturnButtonUse()
	{
		AMPopupManager.ClosePopup();
	}

	// The newer code names the middle place "CENTER".
	public static class PopupPositioning
	{
		public const Position CENTER = Position.Middle;
	}

	// The footer buttons this popup's footer shows (kept from the footer loaded for it).
	protected List<FooterButtonBehaviour> savedFooter = new List<FooterButtonBehaviour>();

	public List<FooterButtonBehaviour> GetFooters()
	{
		return savedFooter;
	}

	protected void UpdateSavedFooters(List<FooterButtonBehaviour> footers)
	{
		savedFooter = new List<FooterButtonBehaviour>(footers);
	}

	private PopupAnimation _animation;

	// The newer sliding animation of this popup: its categories listen to where it stands.
	public PopupAnimation _popupAnimation
	{
		get
		{
			if (_animation == null)
			{
				_animation = new PopupAnimationSliding(gameObject);
			}
			return _animation;
		}
	}
}

public partial class AMPopupCat
{
	// The header that the menu bar shows while this category is displayed.
	public Header.HeaderMenuInfo HeaderMenuInfo;

	// The newer form: displays the category in its popup and answers it; without loading no loading indicator shows.
	public virtual AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams = null, bool withLoading = true)
	{
		if (withLoading)
		{
			Display((AMPopup)parent, catParams);
			return this;
		}
		this.parent = parent;
		isActive = true;
		SetParams();
		DisplayCategory();
		return this;
	}

	public GuidedTourScreen GetCurrentGuidedTourScreen()
	{
		return rootObject != null ? rootObject.GetComponent<GuidedTourScreen>() : null;
	}

	// A category's request is retried through its popup.
	public void SetRetryAction(EventDelegate.Callback retryAction)
	{
		parent.SetRetryAction(retryAction);
	}
}
