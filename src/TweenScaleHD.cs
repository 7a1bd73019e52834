/*
 * In HD mode, sets the TweenScale target to a uniform customScale when that is nonzero, otherwise
 * doubles both ends.
 */
using UnityEngine;

public class TweenScaleHD : MonoBehaviour
{
	private TweenScale tween;
	public float customScale;

	void Awake() 
	{
		if (AMTools.isHD)
		{
			tween = GetComponent<TweenScale>();
			if (customScale != 0)
			{
				tween.to = Vector3.one * customScale;
			} 
			else 
			{
				tween.from = tween.from * 2;
				tween.to = tween.to * 2;
			}
        }
    }
}
