/*
 * On HD, doubles the attached UIPanel's clip offset and base clip region at Awake.
 */
using UnityEngine;

public class ClippingHD : MonoBehaviour
{
	UIPanel panel;
	// Use this for initialization
	void Awake () {
		if (AMTools.isHD)
		{
			panel = GetComponent<UIPanel>();
			panel.clipOffset = panel.clipOffset * 2;
			panel.baseClipRegion = panel.baseClipRegion*2;
		
		}
	}
}
