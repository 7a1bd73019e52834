/*
 * Sets up a tween that moves this object down by ecart from its current position, with ecart
 * doubled when AMTools.isHD.
 */
using UnityEngine;
using System.Collections;

public class BottomHandler : MonoBehaviour {

    /// <summary>
    /// The tweenposition.
    /// </summary>
    public TweenPosition tPosition;
    public int ecart;

	private IEnumerator Start () {

        if(AMTools.isHD)
        {
            ecart *= 2;
        }

        GetComponent<UIAnchor>().enabled = false;

        yield return null;

        tPosition.SetStartToCurrentValue();

        // Example: from y 100 and ecart 20 gives to y 80.
        tPosition.to = tPosition.from - new Vector3(0, ecart, 0);
	}
}
