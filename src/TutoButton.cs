/*
 * Slides a tutorial button in when a Tuto is assigned and slides it out, then deactivates it, when
 * the assignment is cleared, cancelling any pending deactivation if a new one arrives first.
 */
using UnityEngine;
using System.Collections;



public class TutoButton : MonoBehaviour {

	public TweenPosition tween;

	private Tuto m_tuto;
	private IEnumerator Routine;
	public Tuto tuto {
		get {
			return m_tuto;
		}
		set {
			m_tuto = value;

			if(m_tuto == null) {
				tween.PlayReverse();

				if (gameObject.activeInHierarchy) {
					Routine = Disable (tween.duration);
					StartCoroutine(Routine);
				}
			}
			else {

				if(Routine != null) {
					StopCoroutine(Routine);
					Routine = null;
				}

				gameObject.SetActive(true);
				tween.PlayForward();
			}

		}
	}

	public void Start() {
		
		tween.SetEndToCurrentValue ();
		tween.SetStartToCurrentValue ();
		// The slide starts 400 units (200 in HD) left of the button's resting position.
		tween.from.x = tween.to.x - (AMTools.isHD ? 200 : 400);
		tween.ResetToBeginning ();

	}

	public void DisplayTuto() {

		m_tuto.Display ();

	}

	IEnumerator Disable(float duration) {

		yield return new WaitForSeconds (duration);

		gameObject.SetActive (false);

	}

}
