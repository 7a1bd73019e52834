/*
 * In HD mode, sets each anchored side's absolute offset to twice the matching inspector value;
 * sides without a target keep theirs.
 */
using UnityEngine;

public class WidgetAnchorHD : MonoBehaviour {

    private UIWidget widget;

    public int left, right, bottom, top;
	// Use this for initialization
	void Awake () 
    {
        if (AMTools.isHD)
        {
            widget = GetComponent<UIWidget>();
            // e.g. top = 10 gives topAnchor.absolute 20, replacing any offset the anchor already
            // had.
            if (widget.topAnchor.target != null)
                widget.topAnchor.absolute = top * 2;
            if (widget.bottomAnchor.target != null)
                widget.bottomAnchor.absolute = bottom * 2;
            if (widget.rightAnchor.target != null)
                widget.rightAnchor.absolute = right * 2;
            if (widget.leftAnchor.target != null)
                widget.leftAnchor.absolute = left * 2;
        }
	}
}
