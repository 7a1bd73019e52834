/*
 * When the listener is clicked, reverses the messages panel tween, moves the read-message panel
 * back and plays its fade forward.
 */
using UnityEngine;

public class SoloMailHandler : MonoBehaviour {

	public UIEventListener listener;

	public GameObject panelMessages;
	public GameObject panelMessageReaded;

	void Start () {
		listener.onClick += delegate (GameObject go) {
			panelMessages.GetComponent<UITweener> ().PlayReverse ();
			panelMessageReaded.GetComponent<TweenPosition> ().PlayReverse ();
			panelMessageReaded.GetComponent<TweenAlpha> ().PlayForward ();
		};
	}

	void Update () {

	}
}
