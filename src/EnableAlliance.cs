/*
 * Each frame, shows this object's children only while API_AM_Info._id_alliance is not -1.
 */
using UnityEngine;

public class EnableAlliance : MonoBehaviour {
	void Update() {
		SetChildrenActive(API_AM_Info._id_alliance != -1);
	}

	private void SetChildrenActive(bool active) {
		foreach (Transform child in transform) {
			if (child.gameObject.activeSelf != active) {
				child.gameObject.SetActive(active);
			}
		}
	}
}
