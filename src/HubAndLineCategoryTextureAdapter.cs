// Shows the illustration of an airport category (1 to 5) on its UITexture, written from its callers.
using UnityEngine;

public class HubAndLineCategoryTextureAdapter : MonoBehaviour
{
	// One texture a category, the first for category 1.
	public Texture[] categoryTextures = new Texture[0];

	public void SetCategoryTexture(int category)
	{
		UITexture uiTexture = GetComponent<UITexture>();
		if (uiTexture != null && category >= 1 && category <= categoryTextures.Length)
		{
			uiTexture.mainTexture = categoryTextures[category - 1];
		}
	}
}
