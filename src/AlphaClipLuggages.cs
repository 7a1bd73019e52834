/*
 * Sizes the attached UIPanel's clip region to the camera's pixel size, in edit mode too.
 */
using UnityEngine;


[ExecuteInEditMode]
public class AlphaClipLuggages : MonoBehaviour
{
	public Camera camera;

	public bool Reposition = false;

	// Use this for initialization
	void Awake()
	{
		GetComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, camera.pixelWidth, camera.pixelHeight);
	}

	void OnValidate()
	{
		Awake();
		// Reset after each inspector edit, so ticking it only reruns the resize.
		this.Reposition = false;
	}
}
