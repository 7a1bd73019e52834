/*
 * Lets each obstacle react to the nut once per round: the first hit swaps its sprites to a lit
 * material and raises an event. A static list tracks live instances for the round setup, which
 * calls Init to restore the material, scale, collider and flags captured in Awake. Disable shrinks
 * the obstacle away with a tween and plays smoke, once until the next Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class ObstacleHandler : MonoBehaviour
{
    private const float DisableFadeDuration = 0.2f;

    public UnityEvent ObstacleCollidedEvent;

    [SerializeField]
    private GameObject _ecrou;
    [SerializeField]
    private Material _lightedMaterial;
    [SerializeField]
    private ParticleSystem _smokeFX;

    private bool _alreadyTouched = false;
    private SpriteRenderer[] _spriteRenderers;
    private Collider2D _collider;
    /// <summary>
    /// Materials captured in Awake through .material, one per sprite renderer in the same order, so
    /// Init can undo the lit material.
    /// </summary>
    private Material[] _savedMaterials;
    private Vector3 _savedScale;
    private bool _obstacleDisabled;
    
    private int NSprites => _spriteRenderers.Length;

    #region Unity functions

    /// <summary>
    /// Instances add themselves in Awake and remove themselves in OnDestroy.
    /// </summary>
    private static List<ObstacleHandler> _instances = new List<ObstacleHandler>();

    public static List<ObstacleHandler> GetInstances()
    {
        return _instances;
    }

    private void Awake()
    {
        _instances.Add(this);
        _collider = GetComponent<Collider2D>();
        _spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

        _savedMaterials = new Material[NSprites];

        for(int i = 0; i < NSprites; ++i)
        {
            _savedMaterials[i] = _spriteRenderers[i].material;
        }

        _savedScale = transform.localScale;
    }

    private void OnDestroy()
    {
        _instances.Remove(this);
    }

    #endregion

    #region Public methods

    public void Init()
    {
        gameObject.SetActive(true);
        _alreadyTouched = false;
        _obstacleDisabled = false;
        _collider.enabled = true;
        // The scale saved in Awake undoes the shrink to zero left by Disable.
        transform.localScale = _savedScale;

        for (int i = 0; i < NSprites; ++i)
        {
            _spriteRenderers[i].material = _savedMaterials[i];
        }
    }

    public void Disable()
    {
        if(!_obstacleDisabled)
        {
            _collider.enabled = false;
            // The collider goes off at once, so nothing hits the obstacle during the 0.2 second
            // shrink.
            transform.DOScale(Vector3.zero, DisableFadeDuration).SetEase(Ease.InQuad);
            _obstacleDisabled = true;

            PlayDestroyEffect();
        }
    }

    #endregion

    #region Private methods

    private void OnCollisionEnter2D(Collision2D col)
    {
        // Only the nut object counts, and only its first hit, so the event fires once until Init
        // clears the flag.
        if(col.gameObject == _ecrou && !_alreadyTouched)
        {
            foreach(SpriteRenderer spriteRenderer in _spriteRenderers)
                spriteRenderer.material = _lightedMaterial;

            ObstacleCollidedEvent.Invoke(); 
            _alreadyTouched = true;
        }
    }

    private void PlayDestroyEffect()
    {
        _smokeFX.transform.position = transform.position;

        Vector3 tmp = _smokeFX.transform.localPosition;
        tmp.z = -10;
        _smokeFX.transform.localPosition = tmp;

        _smokeFX.Play();
    }

    #endregion
}
