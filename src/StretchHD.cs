/*
 * Doubles the UIStretch border padding in HD mode, once at Awake.
 */
using UnityEngine;

public class StretchHD : MonoBehaviour
{
    private UIStretch stretch;

    void Awake()
    {
        if (AMTools.isHD)
        {
            stretch = GetComponent<UIStretch>();
            stretch.borderPadding = stretch.borderPadding * 2.0f;            
        }
    }
}
