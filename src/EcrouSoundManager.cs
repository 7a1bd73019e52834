/*
 * Plays the FMOD collision event on hitting objects tagged SoundedBobItem, StaticItemBob or
 * BorderBob, while an AudioManager instance exists.
 */
using FMODUnity;
using UnityEngine;

public class EcrouSoundManager : MonoBehaviour
{
    [EventRef] public string collisionSound;
    
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "SoundedBobItem" || coll.gameObject.tag == "StaticItemBob" || coll.gameObject.tag == "BorderBob") {
            if (AudioManager.Instance != null) {
                AudioManager.Instance.PlayOneShot(collisionSound);
            }
        }
    }
}
