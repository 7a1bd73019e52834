/*
 * A tutorial hand that fades in, then moves, and on Stop fades out, returns to its start position
 * and deactivates. On HD displays, Start replaces the two hand textures with same-named ones
 * loaded from the "texturehd" asset bundle. Start also stores this object in the static instance
 * field.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;

public class ProfileTuto : Tuto
{
    //Tuto Hand
    public GameObject Main;
    public UITexture shadowHand;
    public UITexture normalHand;
    public GameObject clicObject;

    //Animation of Hand
    public TweenPosition MainTweenPosition;
    public TweenAlpha MainTweenAlpha;
    public TweenPosition ShadowTweenPosition;
    public TweenAlpha ShadowTweenAlpha;
    public TweenScale ShadowTweenScale;
    public TweenScale ClicTweenScale;

    public static ProfileTuto instance;

    public bool tutoOpen = false;


    //overrides the textures with HD ones, if HD display
    IEnumerator CoroutineHD()
    {
        if(AMTools.IsHd)
        {
            // Both loads are started before either is awaited, so they run at the same time. Each
            // HD texture is found by the name of the texture it replaces.
            AssetBundleLoadAssetOperation ABLAOShadowHand = AssetBundleManager.LoadAssetAsync("texturehd", new AssetData(shadowHand.mainTexture.name, "Texture"));
            AssetBundleLoadAssetOperation ABLAONormalHand = AssetBundleManager.LoadAssetAsync("texturehd", new AssetData(normalHand.mainTexture.name, "Texture"));

            yield return ABLAOShadowHand;
            yield return ABLAONormalHand;

            shadowHand.mainTexture = ABLAOShadowHand.GetAsset<Texture>() as Texture2D;
            normalHand.mainTexture = ABLAONormalHand.GetAsset<Texture>() as Texture2D;
        }
    }

    public void Start()
    {
        clicObject.SetActive(false);

        // HD loading starts only when the object is active itself; the object is then activated
        // either way.
        if (gameObject.activeSelf)    
            StartCoroutine(CoroutineHD());
        
        gameObject.SetActive(true);

        instance = this; 
        

    }

    public override void Display()
    {
        base.Display();
        StartCoroutine(AnimRoutine());
    }

    IEnumerator AnimRoutine()
    {
        MainTweenAlpha.PlayForward();
        ShadowTweenAlpha.PlayForward();
        // The movement tweens start only after the fade-in duration has passed.
        yield return new WaitForSeconds(MainTweenAlpha.duration);

        MainTweenPosition.PlayForward();
        ShadowTweenPosition.PlayForward();

    }


    public void Stop()
    {
        StartCoroutine(StopRoutine());
    }


    public IEnumerator StopRoutine()
    {
        MainTweenAlpha.PlayReverse();
        ShadowTweenAlpha.PlayReverse();
        // Waits for the fade-out before resetting positions.
        yield return new WaitForSeconds(MainTweenAlpha.duration);

        // Both hands are put back at their tween start positions; only the main position tween is
        // disabled.
        MainTweenPosition.enabled = false;
        MainTweenPosition.value = MainTweenPosition.from;
        ShadowTweenPosition.value = ShadowTweenPosition.from;

        gameObject.SetActive(false);
    }
}
