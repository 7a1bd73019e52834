/*
 * On HD, doubles the attached BoxCollider's center and size at Awake, skipping objects without
 * one.
 */
using UnityEngine;

public class BoxColliderHD : MonoBehaviour
{
	BoxCollider collider;
	// Use this for initialization
	void Awake () {
		if (AMTools.isHD)
		{
			collider = GetComponent<BoxCollider>();
			if(collider != null)
			{
				collider.center = collider.center*2;
				collider.size = collider.size*2;
			}
		}
	}
}
