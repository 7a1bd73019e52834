/*
 * Hides the free-card-holder particle object while a home page block animation plays and shows it
 * again when the animation ends.
 */
using UnityEngine;

public class CardHolderParticleFade : MonoBehaviour
{
    public HomePageBlockAnimation blockAnimation;
    public CardHolderFreeParticleSystem particles;

    /// <summary>
    /// Subscribes once in Awake and unsubscribes in OnDestroy, so blockAnimation holds no handlers
    /// after this component is destroyed.
    /// </summary>
    private void Awake()
    {
        blockAnimation.OnAnimationStart += blockAnimation_OnAnimationStart;
        blockAnimation.OnAnimationEnd += blockAnimation_OnAnimationEnd;
    }

    private void blockAnimation_OnAnimationStart()
    {
        particles.gameObject.SetActive(false);
    }

    private void blockAnimation_OnAnimationEnd()
    {
        // Reactivating triggers the particle component's OnEnable, which restores its particles
        // and trail colors.
        particles.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        blockAnimation.OnAnimationStart -= blockAnimation_OnAnimationStart;
        blockAnimation.OnAnimationEnd -= blockAnimation_OnAnimationEnd;
    }
}
