/*
 * Binds a UISprite to a loaded atlas that holds its sprite name and, on HD devices, rescales it.
 * Awake starts AwakeRoutine, and Start starts it again when no atlas is set yet. The routine waits
 * for RefAtlasTool to report all atlases loaded, searches MainRouter.Atlases and then every
 * UIAtlas in the scene, and applies ratio and gameObjectScale.
 */
using UnityEngine;
using System.Collections;

public class HDAtlasSwitcher : MonoBehaviour 
{
	UISprite sprite;
	public bool makePixelPerfect;
	[HideInInspector]
	public int saveWidth;
	[HideInInspector]
	public int saveHeight;
	public float ratio = 1.0f;

	public float gameObjectScale = 1.0f;

	bool routineRunning;

	IEnumerator AwakeRoutine ()
	{
		routineRunning = true;
		while(!RefAtlasTool.isAllAtlasLoaded)
		{
			yield return null;
		}
		
		if(MainRouter.Atlases[0] != null) {
			for (int i = 0; i  < MainRouter.Atlases.Count; i++) {
				if(MainRouter.Atlases[i].GetSprite(sprite.spriteName) != null) {
					sprite.atlas = MainRouter.Atlases[i];
					break;
				}
			}		
		}


		if (sprite.atlas == null) {
			
			// This is the scene fallback, and the loop has no break, so if several scene atlases
			// hold the name, the last one found is kept.
			foreach (UIAtlas atlas in FindObjectsOfType<UIAtlas> ()) {
				if (atlas.GetSprite (sprite.spriteName) != null) {
					
					sprite.atlas = atlas;
				}

			}
			
		}

		if(AMTools.isHD){

			// MakePixelPerfect runs before the ratio so that the size it resets is then scaled:
			// with ratio 1.5, a 40x20 sprite becomes 60x30.
			if (makePixelPerfect) {
				sprite.MakePixelPerfect();
			}
			sprite.width = Mathf.RoundToInt(sprite.width * ratio);
			sprite.height = Mathf.RoundToInt(sprite.height * ratio);

			transform.localScale = new Vector3(gameObjectScale, gameObjectScale, gameObjectScale);
		}
		routineRunning = false;

	}


	void Awake () {

		if (sprite == null)
		{	sprite = GetComponent<UISprite>();
			saveWidth = sprite.width;
			saveHeight = sprite.height;
		}

		StartCoroutine(AwakeRoutine ());
	}


	// The sprite name changed: find its atlas again.
	public void ForceUpdate() {
		StartCoroutine(AwakeRoutine ());
	}

	void Start() {
		if (sprite == null) {
			sprite = GetComponent<UISprite>(); 
		}
		// routineRunning keeps this from starting a second copy while the routine started in Awake
		// is still waiting for the atlases.
		if (sprite.atlas == null && !routineRunning) {
			saveWidth = sprite.width;
			saveHeight = sprite.height;
			StartCoroutine(AwakeRoutine ());
		}
	}	

	void OnDisable() {
		routineRunning = false;
	}
}
