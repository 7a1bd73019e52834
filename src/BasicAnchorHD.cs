/*
 * In HD mode, doubles the sibling BasicAnchor's offset once at Awake.
 */
using UnityEngine;

public class BasicAnchorHD : MonoBehaviour
{

	// Use this for initialization
	void Awake () {
		if (AMTools.isHD)
		{
			BasicAnchor anchor = GetComponent<BasicAnchor>();

			// Awake runs once per instance, so the doubling isn't repeated.
			anchor.offset *= 2;
		}
	}
}
