using UnityEngine;

public class EnableAlliance : MonoBehaviour {
	void Update() {
		if (API_AM_Info._id_alliance == -1 && gameObject.activeSelf) {
			gameObject.SetActive(false);
		} else
		if (!gameObject.activeSelf && API_AM_Info._id_alliance != -1) {
			gameObject.SetActive(true);
		}
	}
}
