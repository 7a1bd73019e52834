/*
 * Plays an animated tutorial overlay for the planning screen, with a hand, its shadow, an
 * explanation label and a tip panel driven by NGUI tweens. Start sorts the hands' and parents'
 * TweenPosition components by tweenGroup: group 0 tweens make up the opening hand motion and group
 * 1 tweens a later step. Display runs ShowTuto to fade the overlay in and chain the hand
 * animations. ShowAutoButton masks the text and slides the main panel and tips in. Hide runs
 * Reset, which fades out, rewinds every tween and restores the first label, with tutoOpen keeping
 * Display and Hide from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlanningTuto : Tuto {

	public GameObject Main;
	public UITexture shadowHand;
	public UITexture normalHand;

	TweenPosition[] tutoFirstPart;

	GameObject instance;

	public GameObject clicObject;

	TweenAlpha objTween;
	TweenPosition shadowHandTween;
	TweenPosition textTween;
	TweenPosition parentMainTween;

	public UILabel Explication;

	public TweenPosition tipsTween;

	public bool tutoOpen;

	public TweenAlpha maskTween;

	public GameObject waitObj;
	public GameObject arrowObj;

	/// <summary>
	/// In HD, loads higher-resolution textures with the same names from the "texturehd" bundle and
	/// swaps them onto both hands.
	/// </summary>
	IEnumerator CoroutineHD () {
		if (AMTools.isHD) {
			AssetBundles.AssetBundleLoadAssetOperation assetBundleRequest = AssetBundles.AssetBundleManager.LoadAssetAsync ("texturehd", new AssetBundles.AssetData(shadowHand.mainTexture.name, "Texture"));
			AssetBundles.AssetBundleLoadAssetOperation assetBundleRequest2 = AssetBundles.AssetBundleManager.LoadAssetAsync ("texturehd", new AssetBundles.AssetData(normalHand.mainTexture.name, "Texture"));

			yield return assetBundleRequest;
			yield return assetBundleRequest2;

			shadowHand.mainTexture = assetBundleRequest.GetAsset<UnityEngine.Texture> () as UnityEngine.Texture2D;
			normalHand.mainTexture = assetBundleRequest2.GetAsset<UnityEngine.Texture> () as UnityEngine.Texture2D;
		}
	}

	public void Start() {

		objTween = GetComponent<TweenAlpha>();

		StartCoroutine (CoroutineHD ());

		instance = gameObject;

		// Slot 0 holds the shadow hand's group-0 tween and slot 1 the normal hand's; ShowTuto
		// plays both and times the next step on slot 0.
		tutoFirstPart = new TweenPosition[2];
		foreach(var t in shadowHand.GetComponents<TweenPosition>()) {

			if(t.tweenGroup == 0) {
				tutoFirstPart[0] = t;
			}

			if(t.tweenGroup == 1) {
				shadowHandTween = t;
			}

		}

		foreach(var t in normalHand.GetComponents<TweenPosition>()) {

			if(t.tweenGroup == 0) {
				tutoFirstPart[1] = t;
			}

		}

        foreach(var t in Explication.transform.parent.GetComponents<TweenPosition>()) {
            if(t.tweenGroup == 1) {
            	textTween = t;
            }
        }

        foreach(var t in normalHand.transform.parent.GetComponents<TweenPosition>()) {
            if(t.tweenGroup == 1) {
            	parentMainTween = t;
            }
        }


		// The tip panel tweens upward from its current position by its own sprite height.
		tipsTween.from = tipsTween.transform.localPosition;
		tipsTween.to = tipsTween.transform.localPosition + new Vector3(0, tipsTween.GetComponent<UISprite> ().height, 0);

	}

	public void MoveShadow() {

		shadowHandTween.PlayForward();

	}

	public void Hide() {

		if (tutoOpen) {
			StartCoroutine(Reset());
		}

	}

	/// <summary>
	/// Waits for the fade-out to finish before deactivating, so the overlay disappears only after
	/// it is invisible.
	/// </summary>
	IEnumerator Reset() {

		objTween.PlayReverse();
		yield return new WaitForSeconds(objTween.duration);

		parentMainTween.ResetToBeginning();

		instance.SetActive(false);
		Explication.text = I2.Loc.ScriptLocalization.Get("MenuRoot/TutoPlanning/Label1");

		normalHand.GetComponent<TweenAlpha> ().ResetToBeginning ();

		tipsTween.ResetToBeginning();

		// Disabling each tween before rewinding stops it from playing again when the object is
		// next activated.
		foreach(var t in shadowHand.GetComponents<TweenPosition>()) {

			t.enabled = false;
			t.ResetToBeginning();

		}

		tutoFirstPart[1].ResetToBeginning();

		clicObject.GetComponent<TweenAlpha>().ResetToBeginning();

		foreach (var tweener in instance.GetComponentsInChildren<UITweener>()) {

			tweener.enabled = false;
			tweener.ResetToBeginning ();

		}

		parentMainTween.GetComponent<TweenPosition>().ResetToBeginning();

		tutoOpen = false;

	}

	/// <summary>
	/// A second call while open does nothing; tutoOpen is cleared only at the end of Reset.
	/// </summary>
	public override void Display() {

		if (tutoOpen)
			return;

		tutoOpen = true;

		instance.SetActive(true);

		StartCoroutine(ShowTuto());

	}

	/// <summary>
	/// Each step waits for the previous tween's duration: overlay fade, hands fade, hand motion,
	/// then the click hint.
	/// </summary>
	IEnumerator ShowTuto() {

		objTween.PlayForward ();
		yield return new WaitForSeconds(objTween.duration);
		normalHand.GetComponent<TweenAlpha> ().PlayForward ();
		shadowHand.GetComponent<TweenAlpha> ().PlayForward ();

		yield return new WaitForSeconds(normalHand.GetComponent<TweenAlpha> ().duration);
		tutoFirstPart [0].PlayForward ();
		tutoFirstPart[1].PlayForward ();

		yield return new WaitForSeconds(tutoFirstPart [0].duration);
		clicObject.GetComponent<TweenAlpha> ().PlayForward ();

	}

	public void TextSwitch() {
		Explication.text = I2.Loc.ScriptLocalization.Get("MenuRoot/TutoPlanning/Label2");
	}

	public void ShowAutoButton() {

		StartCoroutine (MoveHandToAutoButton ());

	}

	/// <summary>
	/// After a one-second pause, fades the mask in and rewinds the explanation tweens and hint
	/// objects, then waits for the mask before sliding the main panel and tips.
	/// </summary>
	IEnumerator MoveHandToAutoButton() {

		yield return new WaitForSeconds(1F);

		maskTween.PlayForward ();

		foreach (var tweener in Explication.transform.parent.GetComponentsInChildren<UITweener>()) {

			tweener.enabled = false;
			tweener.ResetToBeginning ();

		}

		waitObj.GetComponent<TweenAlpha> ().ResetToBeginning ();
		arrowObj.GetComponent<TweenAlpha> ().ResetToBeginning ();
		clicObject.GetComponent<TweenAlpha> ().ResetToBeginning ();
		clicObject.GetComponent<TweenScale> ().ResetToBeginning ();

		yield return new WaitForSeconds (maskTween.duration);

		parentMainTween.PlayForward ();

		tipsTween.PlayForward();

		yield return new WaitForSeconds(3F);

	}

}
