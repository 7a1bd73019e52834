/*
 * Plays the collision sound when this object hits one tagged as a sounded item, static item or
 * border; other tags stay silent.
 */
using UnityEngine;

public class NutSoundManager : MonoBehaviour
{
    [SerializeField]
    private BobAudioManager _audioManager;

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag.Equals("SoundedBobItem") || coll.gameObject.tag.Equals("StaticItemBob") || coll.gameObject.tag.Equals("BorderBob"))
            _audioManager.PlayCollisionSound();
    }
}
