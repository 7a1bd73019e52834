// Slides an AMPopup between its three places (behind on the left, in the middle, out on the right), written from its
// callers with the popup's own position tweens: the first moves it between middle and forward, the second between
// middle and backward. Without tweens the popup moves at once.
using UnityEngine;

public class PopupMovement : MonoBehaviour
{
	private AMPopup _popup;

	public void SetAMPopup(AMPopup popup)
	{
		_popup = popup;
	}

	private TweenPosition Tween(int index)
	{
		TweenPosition[] tweens = GetComponents<TweenPosition>();
		return index < tweens.Length ? tweens[index] : null;
	}

	public void FromMidleToForward()
	{
		Play(Tween(0), true);
	}

	public void FromForwardToMidle()
	{
		Play(Tween(0), false);
	}

	public void FromMidleToBackward()
	{
		Play(Tween(1), true);
	}

	public void FromBackwardToMidle()
	{
		Play(Tween(1), false);
	}

	public float GetForwardTweenDuration()
	{
		TweenPosition tween = Tween(0);
		return tween != null ? tween.duration : 0f;
	}

	public float GetBackwardTweenDuration()
	{
		TweenPosition tween = Tween(1);
		return tween != null ? tween.duration : 0f;
	}

	private void Play(TweenPosition tween, bool forward)
	{
		if (tween == null)
		{
			return;
		}
		if (forward)
		{
			tween.PlayForward();
		}
		else
		{
			tween.PlayReverse();
		}
	}
}
