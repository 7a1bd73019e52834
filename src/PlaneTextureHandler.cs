/*
 * Fills a list entry with a model's label, count and category sprite, then shows its texture from
 * CacheHandler, either at once if already cached or later when OnTextureCached fires for the same
 * name. On devices with 512 MB or less of system memory the texture is resized first.
 */
using UnityEngine;

public class PlaneTextureHandler : MonoBehaviour {

	#region MonoBehavior

	#endregion MonoBehavior

	#region Public methods
	public void		LoadTexture(string model, string category, string url, string name, int nbOfThis)																																																																																					{
		this.model = model;
		this.url = url;
		this.name = name;
		this.nbOfThis = nbOfThis;

		transform.FindChild("Count").GetComponent<UILabel>().text = "x" + nbOfThis;
		transform.FindChild("Model").GetComponent<UILabel>().text = this.model;
		transform.Find("Model/Sprite").GetComponent<UISprite>().spriteName = "cat" + category;
		
		Texture2D		tex;
		// At 512 MB or below the resizing lookup is used, matching the resize in CheckForTexture.
		bool			res = (SystemInfo.systemMemorySize > 512 ? CacheHandler.IsItemExisting(this.name, out tex) : CacheHandler.IsItemExistingThenResize(this.name, out tex));

		if (res) {
			GetComponent<UITexture>().mainTexture = tex;
		}
		else {
				// The event is static, so every waiting entry hears every cached texture and
				// filters by name.
				CacheHandler.OnTextureCached += new CacheHandler.OnTextureCachedHandler(CheckForTexture);
				CacheHandler.AddToCache(url, this.name, false, true);
		}
	}
	#endregion Public methods

	#region Private methods
	private void	OnDestroy()																																																																																																															{
		// Unsubscribing keeps the static event from calling a destroyed object; removing an absent
		// handler does nothing.
		CacheHandler.OnTextureCached -= new CacheHandler.OnTextureCachedHandler(CheckForTexture);
	}

	private void	CheckForTexture(string itemName, Texture2D texture2D)																																																																																												{
		// Handles only this entry's texture, then unsubscribes.
		if (itemName == name) {
			if (SystemInfo.systemMemorySize <= 512) {
				AMTools.ResizeTexture(ref texture2D);
			}
			texture = texture2D;
			GetComponent<UITexture>().mainTexture = texture;
			CacheHandler.OnTextureCached -= new CacheHandler.OnTextureCachedHandler(CheckForTexture);
		}
	}
	#endregion Private methods

	#region Private members
	private Texture2D									texture;
	private string										url;
	private string										name;
	private int											nbOfThis;
	private string										model;
	#endregion Private members
}
