/*
 * While the body is simulated, clamps each velocity axis to plus or minus the limit every frame;
 * with the default 1.8, a velocity of (3, -0.5) becomes (1.8, -0.5).
 */
using UnityEngine;

public class EcrouVelocityLimiter : MonoBehaviour
{
    [SerializeField] private float _speedLimit = 1.8f;
    [SerializeField] public Rigidbody2D _rb;

    void Update()
    {
        if (_rb.simulated)
        {
            var velocity = _rb.velocity;
            velocity.x = Mathf.Clamp(velocity.x, -(_speedLimit), _speedLimit);
            velocity.y = Mathf.Clamp(velocity.y, -(_speedLimit), _speedLimit);
            _rb.velocity = velocity;
        }
    }
}
