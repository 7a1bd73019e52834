/*
 * Drives a congratulation popup. PopBase blocks other popups, fades the bars in and scales the
 * popup open. AnimateText uppercases the text and replays the label tweens. Closing reverses the
 * scale tween and destroys the object when it ends.
 */
using UnityEngine;

public class CongratsAnimations : MonoBehaviour
{
	public TweenScale			tweenScale;			// popup animation, to disable on Disapears/real close. Need to put it in children
	public UITweener[]			labelToDisplayTweens;	// object of popup animation, to disable in the second disappears. Need to put it in children

	public UILabel				labelToDisplay;
	private FadeBars			fadeBars;
	
	void Start()
	{
		if (fadeBars == null)
		{
			fadeBars = FindObjectOfType<FadeBars>();
		}
	}

	protected virtual void PopBase()
	{
		API_AM_Info.readyToOpenPopup = false;

		if (fadeBars == null)
		{
			fadeBars = FindObjectOfType<FadeBars>();
		}

		if (fadeBars != null) 
		{
			fadeBars.PlayTweenForward();
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}
	}
	
	public void AnimateText(string content)
	{
		labelToDisplay.text = content.ToUpperInvariant();

		for (int i = 0; i < labelToDisplayTweens.Length; i++)
		{
			labelToDisplayTweens[i].ResetToBeginning();
			labelToDisplayTweens[i].PlayForward();
		}
	}

	public void CloseBase()
	{
		API_AM_Info.readyToOpenPopup = true;

		if (fadeBars == null)
		{
			fadeBars = FindObjectOfType<FadeBars>();
		}

		// The bars fade back out only when no other popup is current, so the bars stay shown for a
		// following popup.
		if (API_AM_Info._currentPopup == null && fadeBars != null)
		{
			fadeBars.PlayTweenReverse(false);
		}

		// DestroyMe runs as the finish callback, so the object is removed only once the reverse
		// scale ends.
		tweenScale.AddOnFinished(new EventDelegate(DestroyMe));
		tweenScale.PlayReverse();
		AMPopupManager.ClosePopup();
	}

	public void CloseWithoutFadeBars()
	{
		tweenScale.AddOnFinished(new EventDelegate(DestroyMe));
		tweenScale.PlayReverse();
	}
	
	protected void DestroyMe()
	{
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
	}
}
