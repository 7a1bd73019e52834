/*
 * Transition popup with empty Start and Update; otherwise it is TransitionPopup.
 */
using UnityEngine;

public class LiveryManagerTransitionPopup : TransitionPopup
{

	void Start()
	{
	}

	void Update()
	{
	}
}
