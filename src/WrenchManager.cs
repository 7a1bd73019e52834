/*
 * Holds the nut at a starting point until release. While the nut is held, its rigidbody is not
 * simulated and Update copies the start point's position to it each frame while the position tween
 * is enabled. Release stops the tween and turns simulation back on.
 */
using UnityEngine;

public class WrenchManager : MonoBehaviour
{
    [SerializeField]
    private Transform _startingPoint;
    [SerializeField]
    private Transform _nut;
    [SerializeField]
    private TweenPosition _tweenPosition;

    private Rigidbody2D _nutRb;
    private bool _nutHolded = true;
    
    private void Awake()
    {
        _nutRb = _nut.GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
        if (_nutHolded)
            _nut.position = _startingPoint.position;
    }

    public void Init()
    {
        HoldNut();
        StartMoving();
    }

    public void ReleaseNut()
    {
        StopMoving();
        _nutHolded = false;
        _nutRb.simulated = true;
    }

    private void StartMoving()
    {
        _tweenPosition.enabled = true;
    }

    private void StopMoving()
    {
        _tweenPosition.enabled = false;
    }

    private void HoldNut()
    {
        _nutHolded = true;
        _nutRb.isKinematic = false;
        _nutRb.simulated = false;
    }
}
