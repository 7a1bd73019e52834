/*
 * Copies alpha onto the referenced widget every frame, overriding other changes.
 */
using UnityEngine;
public class WidgetAlpha : MonoBehaviour
{
	public UIWidget widget;
	public float alpha = 1;
	void Update ()
	{
		widget.alpha = alpha;
	}
}
