/*
 * On HD, doubles the local position on the chosen axes or replaces it with customHdPos; Process
 * reruns the same step.
 */
using UnityEngine;

public class PositionHD : MonoBehaviour
{
	public enum Side{
		Both,
		Horizontal,
		Vertical,
		Custom
	}
	public Side side;
	public Vector3 customHdPos;
	public bool processed = false;

	void Awake () {
		if (AMTools.isHD && !processed)
		{
			Vector3 newPos = transform.localPosition;
			if(side == Side.Both)
				newPos *= 2;
			else if(side == Side.Horizontal)
				newPos.x *= 2;
			else if(side == Side.Vertical)
				newPos.y *= 2;
			else
				newPos = customHdPos;

			transform.localPosition = newPos;
		}
		// Set even off HD, so later Process calls do nothing.
		processed = true;
	}

	public void Process()
	{
		Awake();
	}
}
