/*
 * Turns this object every frame to face LookAtTransform.
 */
using UnityEngine;

public class LookAtCameraMap : MonoBehaviour
{
    public Transform LookAtTransform;

    private void Update()
    {
        base.transform.LookAt(LookAtTransform);
    }
}
