/*
 * On HD, a non-children anchor doubles its UIAnchor pixel offset on the chosen axes and enables
 * the anchor, then does the same for each listed dependant flagged as children.
 */
using UnityEngine;

public class AnchorHD : MonoBehaviour
{
	public enum Side{
		Both,
		Vertical,
		Horizontal
	}


	public AnchorHD[] anchorsDependant;
	private UIAnchor anchor;
	public Side side;
	public bool children;
	// Use this for initialization
	void Awake () {
		if (AMTools.isHD && !children)
		{
			RepositionNow();
			foreach(AnchorHD child in anchorsDependant)
				if(child.children)
			{
				child.RepositionNow();
			}

		}
	}

	public void RepositionNow()
	{
		anchor = GetComponent<UIAnchor>();
		// Horizontal turns an offset of (10, 5) into (20, 5).
		if(side == Side.Both)
			anchor.pixelOffset *= 2;
		else if(side == Side.Horizontal)
			anchor.pixelOffset.x *= 2;
		else if(side == Side.Vertical)
			anchor.pixelOffset.y *= 2;
		
		anchor.enabled = true;
	}
}
