/*
 * In HD mode, doubles the TweenWidth ends, e.g. 50→120 becomes 100→240.
 */
using UnityEngine;

public class TweenWidthHD : MonoBehaviour
{

    private TweenWidth tween;

    void Awake()
    {
        if (AMTools.isHD)
        {
            tween = GetComponent<TweenWidth>();
            tween.from = tween.from * 2;
            tween.to = tween.to * 2;            
        }
    }
}
