/*
 * Reward popup variant that plays its own Animator states for opening and closing and shows or
 * hides the close widget alongside them; DisableReward hides it outright, and NotifyButtonWidget
 * forces the button's sprite and child widgets to redraw.
 */
using UnityEngine;

public class BigRewardPopup : RewardPopup
{
	/// <summary>
	/// Reward popup Animator
	/// </summary>
	public Animator BigRewardAnimator;

    /// <summary>
    /// AnimationStates
    /// </summary>
    private const string _AnimationOpening = "BigReward";

    private const string _AnimationClose = "BigRewardClose";

	protected override void AnimatePopupOpening()
	{
		if (CloseWidget)
		{
			CloseWidget.gameObject.SetActive(true);
		}
		BigRewardAnimator.Play(_AnimationOpening);
	}

    protected override void AnimatePopupClosing()
    {
		BigRewardAnimator.Play(_AnimationClose);
		
		if (CloseWidget)
		{
			CloseWidget.gameObject.SetActive(false);
		}
		
		// Drops this popup from the base class's list of current popups as soon as the close
		// animation starts.
		_currentPopups.RemoveAll(x => x.microPopup == this);
	}

	public void DisableReward()
	{
		if (CloseWidget)
		{
			CloseWidget.gameObject.SetActive(false);
		}
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Notify button widget (avoid UI bug)
	/// </summary>
	public void NotifyButtonWidget()
	{
		button.GetComponent<UISprite>().MarkAsChanged();
		
		for (int i = 0; i < button.transform.childCount; i++)
		{
			// Each child of the button must carry a UIWidget, since the result is used without a
			// null check.
			button.transform.GetChild(i).GetComponent<UIWidget>().MarkAsChanged();
		}
	}
}
