/*
 * Plays a money delivery sound and forward tweens. A localized message is animated only when the
 * type is "loan", and other types show no new text. Close stops that sound before the shared
 * closing.
 */
using UnityEngine;

public class BuyLoanCongrats : CongratsAnimations
{
	public UITweener[] 	objectsToAnimate;
	
	public void Pop(string type)
	{
		PopBase();
		StartAnimations(type);
	}

	public void Close()
	{
		AudioManager.Instance.StopSound("event:/Specials/anime_truck_dollars");
		CloseBase();
	}

	public void StartAnimations(string type)
	{
		AudioManager.Instance.PlayOneShot("event:/Specials/anime_truck_dollars", 2.0f);

		if (type == "loan")
		{
			AnimateText(I2.Loc.ScriptLocalization.Get("Prefab/IllustrationLivraisonBanque/Panel/WaitingRating/Woman/Sprite/Label"));
		}

		for (int i = 0; i < objectsToAnimate.Length; i++)
		{
			objectsToAnimate[i].PlayForward();
		}
	}
}
