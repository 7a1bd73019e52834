/*
 * Shows a popup for a newly gained star level. SetTypeStars picks the big star texture and the
 * particle texture for a type index, then the popup scales in after a delay, a sound plays and the
 * particles start. In HD mode, Start first replaces the three big and three small textures with
 * versions loaded from the "texturehd" asset bundle, looking up each asset by the name of the
 * serialized texture. Start also finds the sibling particle system and ties its render queue to
 * the BackgroundPopup widget. ClosePanel scales the popup out and destroys the object.
 */
using System.Collections;
using AssetBundles;
using UnityEngine;

public class GainStars : MonoBehaviour
{
    [SerializeField]
    Texture[] bigStars;
    [SerializeField]
    Texture[] smallStars;

    [SerializeField]
    UITexture bigStar;

    GameObject particleObject;

	string assetBundleName = "texturehd";

    IEnumerator Start()
    {
        if ( AMTools.isHD )
        {
          // Only indices 0 to 2 are replaced, so both arrays need at least three entries.
          for ( uint i = 0; i < 3; i++ )
		 {
			AssetBundleLoadAssetOperation operation = AssetBundleManager.LoadAssetAsync( assetBundleName, 
			                                                                            new AssetBundles.AssetData( bigStars[i].name, "Texture" ) );
 
			yield return operation;
		 	// The as-cast gives null if the loaded asset is not a Texture2D.
		 	bigStars[i] = operation.GetAsset<Texture>() as Texture2D;

		 	operation = AssetBundleManager.LoadAssetAsync( assetBundleName, 
			                                                     new AssetBundles.AssetData( smallStars[i].name, "Texture" ) );            
			yield return operation;
		 	smallStars[i] = operation.GetAsset<Texture>() as Texture2D;
		 }
        }
        // The parent must have a child named "Particle System Stars", and this object must have a
        // "BackgroundPopup" child.
        particleObject = transform.parent.Find("Particle System Stars").gameObject;
        particleObject.GetComponent<RenderQueueModifier>().widget = transform.Find("BackgroundPopup").GetComponent<UIWidget>();
    }

    public IEnumerator SetTypeStars(int type, float timeToWait)
    {
        // particleObject is only set at the end of Start, so null means Start has not finished
        // yet; running it here makes the textures ready first.
        if (particleObject == null)
            yield return StartCoroutine(Start());
        // This sets the shared material, so every renderer using that material gets the new
        // texture.
        particleObject.GetComponent<ParticleSystemRenderer>().sharedMaterial.mainTexture = smallStars[type];
        bigStar.mainTexture = bigStars[type];

        StartPopup(timeToWait);
    }

    void StartPopup(float timeToWait)
    {
        // Resetting lets the scale-in play from the start even if the tween has run before.
        GetComponent<TweenScale>().ResetToBeginning();
        StartCoroutine(Open(timeToWait));
    }

    IEnumerator Open(float timeToWait)
    {
        yield return new WaitForSeconds(timeToWait);
        GetComponent<TweenScale>().PlayForward();

        // Waiting the tween duration starts the sound and particles when the scale-in ends.
        yield return new WaitForSeconds(GetComponent<TweenScale>().duration);

        AudioManager.Instance.PlayOneShot("event:/Specials/starDrop");
        particleObject.GetComponent<ParticleSystem>().Play();
    }

    public void ClosePanel()
    {
        StartCoroutine(Close());
    }

    IEnumerator Close()
    {
        GetComponent<TweenScale>().PlayReverse();

        // The object is destroyed only after the scale-out has had its full duration.
        yield return new WaitForSeconds(GetComponent<TweenScale>().duration);

        Destroy(gameObject);
    }
}
