/*
 * Copies fill onto the referenced UITexture's fillAmount every frame.
 */
using UnityEngine;

public class TextureFill : MonoBehaviour 
{
	public UITexture texture;
	public float fill = 1;
	
	void Update () 
	{
		texture.fillAmount = fill;
	}
}
