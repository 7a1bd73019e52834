/*
 * Slides a banner in to show a success or failure object. After 2 seconds it slides the banner
 * back and hides it. Start first stores the anchored position as the tween's end point, then
 * resets the tween.
 */
using UnityEngine;
using System.Collections;

public partial class InGameNotifHandler : MonoBehaviour {

	public TweenPosition tween;
	public GameObject SuccessObject, FailObject;

	IEnumerator Start()
	{
		yield return new WaitForSeconds(0.1f);
		tween.GetComponent<UIAnchor>().enabled = false;
		// After the 0.1 second wait the anchor has placed the banner, so that spot becomes the
		// shown position. The anchor is turned off so it no longer moves the banner.
		tween.SetEndToCurrentValue();
		tween.ResetToBeginning();
	}

	public virtual void NotifySuccess()
	{
		tween.gameObject.SetActive(true);
		SuccessObject.SetActive(true);
		FailObject.SetActive(false);

		tween.PlayForward();

		StartCoroutine(WaitToReturn(2.0f));
	}

	public virtual void NotifyFailed()
	{
		tween.gameObject.SetActive(true);
		SuccessObject.SetActive(false);
		FailObject.SetActive(true);

		tween.PlayForward();

		StartCoroutine(WaitToReturn(2.0f));
	}

	IEnumerator WaitToReturn(float seconds)
	{
		yield return new WaitForSeconds(seconds);

		tween.PlayReverse();

		yield return new WaitForSeconds(tween.duration);

		tween.gameObject.SetActive(false);
	}
}
