/*
 * Shows the plane purchase celebration, applying the bought plane's texture to every listed
 * UITexture. Pop resets the scale tween and delays the shared opening by half a second through
 * Invoke, which finds DelayedPop by its name. In the tutorial the planning button is rewired to
 * Close, and Close then hands control to the tutorial step instead of running the full closing.
 */
using UnityEngine;

public class BuyPlaneCongrats : CongratsAnimations
{
	public Texture2D	texture;
	public UITweener[]	tweens;
	public UITexture[]	textures;
	public UIWidget		airportBuilding;

	public void Pop (Texture2D texture)
	{
		if (API_AM_Info._isInTuto) {
			TutoManager.CloseCurrent();
			transform.Find ("Panel/WaitingRating/Woman/Sprite/BtnOk").gameObject.SetActive (true);
			transform.Find ("Panel/WaitingRating/Woman/Sprite/BtnPlaning").GetComponent<UIEventTrigger> ().onClick.Clear ();
			EventDelegate.Add (transform.Find ("Panel/WaitingRating/Woman/Sprite/BtnPlaning").GetComponent<UIEventTrigger> ().onClick, Close);
		}
		this.texture = texture;
		tweenScale.ResetToBeginning ();
		Invoke ("DelayedPop", 0.5f);
	}

	private void DelayedPop ()
	{
		PopBase();
		StartAnimations (texture);
	}
	
	public void Close()
	{
		AudioManager.Instance.StopSound("event:/Specials/fleet_grow");
		if (API_AM_Info._isInTuto) {
			GetComponent<TutoElement20>().Action();
			CloseWithoutFadeBars();
		} else {
			CloseBase();
		}
	}

	public void CloseNoFadeBars()
	{
		AudioManager.Instance.StopSound("event:/Specials/fleet_grow");
		CloseWithoutFadeBars();
	}

	public void StartAnimations(Texture2D texture)
	{
		AnimateText(I2.Loc.ScriptLocalization.Get("Prefab/IllustrationAchatAvion/Panel/WomanRating/Label"));

		if (texture != null)
		{
			this.texture=texture;
		}

		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].ResetToBeginning();
			tweens[i].PlayForward();
		}

		AudioManager.Instance.PlaySound("event:/Specials/fleet_grow");
		AudioManager.Instance.SetSoundParam("event:/Specials/fleet_grow", "planeType", 2);

		// The Panel collider is enabled only when tweens[1] finishes, so tweens needs at least two
		// entries and the panel cannot be clicked before then.
		tweens[1].AddOnFinished(new EventDelegate.Callback(ReadyToClose));

		for (int i=0; i<textures.Length; i++)
		{
			textures[i].mainTexture=this.texture;
		}
	}

	private void ReadyToClose()
	{
		transform.Find("Panel").GetComponent<BoxCollider>().enabled=true;
	}
}
