/*
 * Briefly speeds up the assigned animator when asked. A tween sequence bounces its playback speed
 * up to 4 over 1.5 s, then eases it back to 1 over 3 s.
 */
using UnityEngine;
using DG.Tweening;

public class AircraftInteraction : MonoBehaviour
{
    public Animator animator;
    public Camera camera;

    /// <summary>
    /// Set before the sequence starts and cleared only in its completion callback, so calls made
    /// during the 4.5 s run are ignored.
    /// </summary>
    bool running;
    public void StartAnimation()
    {
        if (!running)
        {
            running = true;
            Sequence s = DOTween.Sequence();
            s.Append(DOTween.To((() => { return animator.speed; }), x => animator.speed = x, 4f, 1.5f).SetEase(Ease.OutBounce));
            s.Append(DOTween.To((() => { return animator.speed; }), x => animator.speed = x, 1.0f, 3f));
            s.OnComplete(() => { running = false; });
        }
    }

    void Update()
    {
        
    }
}
