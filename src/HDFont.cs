/*
 * At Awake, reassigns the label's bitmap font and reprocesses its text when both font kinds are
 * set, then on HD doubles its font size plus its width, height or both, depending on the overflow
 * mode.
 */
using UnityEngine;

public class HDFont : MonoBehaviour
{

	void Awake () {
		UILabel label = GetComponent<UILabel>();

		if (label.trueTypeFont != null && label.bitmapFont != null) 
		{
			label.bitmapFont = label.bitmapFont;
			label.MarkAsChanged ();
			label.ProcessText ();
		}
	
		if (AMTools.isHD)
		{
			// A label with any other overflow mode keeps its size unchanged.
			if (label.overflowMethod == UILabel.Overflow.ResizeFreely )
			{
				label.fontSize *= 2;
			}
			else if (label.overflowMethod == UILabel.Overflow.ShrinkContent )
			{
				label.width *= 2;
				label.height *= 2;
				label.fontSize *= 2;
			}
			else if (label.overflowMethod == UILabel.Overflow.ResizeHeight )
			{
				label.width *= 2;
				label.fontSize *= 2;
			}
			else if (label.overflowMethod == UILabel.Overflow.ClampContent )
			{
				label.width *= 2;
				label.height *= 2;
				label.fontSize *= 2;
			}
			
		}
	}
}
