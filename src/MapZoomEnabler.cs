/*
 * Map zoom is forbidden through the shared static flag while this component is enabled.
 */
using UnityEngine;

public class MapZoomEnabler : MonoBehaviour
{
    public static bool AllowZoomOnMap;

    void OnEnable()
    {
        AllowZoomOnMap = false;
    }

    void OnDisable()
    {
        AllowZoomOnMap = true;
    }
}
