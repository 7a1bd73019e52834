/*
 * Shakes the camera downward with a strength and vibrato divided by a factor picked from the
 * current obstacle hit count; a divisor of 2 halves both, and vibrato 10 over 3 truncates to 3.
 */
using DG.Tweening;
using UnityEngine;

public class CameraShaker : MonoBehaviour
{
    [SerializeField] private float _shakeDuration = 0.2f;
    [SerializeField] private BobShakeData _shakeData;
    [SerializeField] private BobScoreData _scoreData;

    public void Shake()
    {
        var diviser = _shakeData.GetShakeInfo(_scoreData.ObtsaclePoints).Diviser;
        transform.DOShakePosition(_shakeDuration, Vector3.down * (_shakeData.DirectionForce / diviser), (int)((float)_shakeData.Vibrato / diviser));
    }
}
