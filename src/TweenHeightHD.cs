/*
 * In HD mode, doubles the TweenHeight ends, e.g. 40→80 becomes 80→160.
 */
using UnityEngine;

public class TweenHeightHD : MonoBehaviour
{
    private TweenHeight tween;

    void Awake()
    {
        if (AMTools.isHD)
        {
            tween = GetComponent<TweenHeight>();
            tween.from = tween.from * 2;
            tween.to = tween.to * 2;
        }
    }
}
