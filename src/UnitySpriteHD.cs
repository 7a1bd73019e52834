/*
 * When AMTools.IsHd is set, swaps a UI2DSprite's sprite for the same-named sprite from the
 * "texturehd" bundle once bundles are initialized, then adjusts its border. Reload simply reruns
 * Awake.
 */
using UnityEngine;
using AssetBundles;
using System.Collections;

public class UnitySpriteHD : MonoBehaviour
{
	public string path = "UITexture";
	UI2DSprite texture;
	Sprite sprite;
	string assetBundleName = "texturehd";
	string textureName;

	void Awake ()
	{
		texture = GetComponent<UI2DSprite> ();
		if (texture.sprite2D != null) {
			textureName = texture.sprite2D.name;
		}
		if (AMTools.IsHd) {
			StartCoroutine (LoadAsset ());
		}
	}
		
	IEnumerator LoadAsset ()
	{
		// Yields once per frame until the loading screen reports the bundles are ready.
		while (!LoadingScreen.BundleInitialized) {
			yield return false;
		}
		// Nothing is loaded for a widget without a main texture.
		if (texture.mainTexture == null) {
			yield break;
		}
		AssetBundleLoadAssetOperation operation = AssetBundleManager.LoadAssetAsync (assetBundleName, new AssetData (texture.sprite2D.name, "Sprite"));
		yield return operation;
		sprite = operation.GetAsset<Sprite> ();
		if(sprite != null) {
			texture.sprite2D = sprite;
			if (AMTools.IsHd) {
				// Swaps the z and w components, then doubles all four for Sliced or Tiled sprites,
				// e.g. (1,2,3,4) becomes (1,2,4,3), then (2,4,8,6).
				Vector4 border = new Vector4 (texture.border.x, texture.border.y, texture.border.w, texture.border.z);
				texture.border = border;
				if (texture.type == UIBasicSprite.Type.Sliced || texture.type == UIBasicSprite.Type.Tiled) {
					texture.border *= 2;
				}
			}
		}
		texture.MarkAsChanged ();
	}

	public void Reload ()
	{
		Awake ();
	}
}
