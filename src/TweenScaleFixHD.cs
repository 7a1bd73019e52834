/*
 * At Start, if RootResizer.ForceHeight is set, the TweenScale target becomes uniform
 * scaleHDNotSquare.
 */
using UnityEngine;

public class TweenScaleFixHD : MonoBehaviour {

	public float scaleHDNotSquare;
	// Use this for initialization
	void Start ()
    {
        if (RootResizer.ForceHeight)
        {
            GetComponent<TweenScale>().to = new Vector3(scaleHDNotSquare, scaleHDNotSquare, scaleHDNotSquare);

        }
	}
}
