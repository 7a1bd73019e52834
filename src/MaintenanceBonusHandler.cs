/*
 * Bonus pickups register themselves in a static list while they are alive. The first time the
 * _ecrou object enters a pickup's trigger, the pickup hides, plays particles at its position,
 * raises BonusTakenEvent and plays the collect sound; Init re-arms it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MaintenanceBonusHandler : MonoBehaviour 
{
	private static List<MaintenanceBonusHandler> _instances = new List<MaintenanceBonusHandler>();

	[SerializeField] private GameObject _ecrou;
	[SerializeField] private TicketMaintenanceParticleHandler _particleHandler;
    [SerializeField] private BobAudioManager _audioManager;

    public UnityEvent BonusTakenEvent;

	private bool _alreadyTouched;

	public static List<MaintenanceBonusHandler> GetInstances()
    {
		return _instances;
    }

	private void Awake()
    {
		_instances.Add (this);
    }

	private void OnDestroy()
    {
		_instances.Remove (this);
    }

	public void Init()
    {
		_alreadyTouched = false;
        this.gameObject.SetActive(true);
    }

	private void OnTriggerEnter2D(Collider2D col)
    {
		if (col.gameObject == _ecrou && !_alreadyTouched) {

            // Hiding the pickup and setting _alreadyTouched keep a single pickup from firing twice
            // until Init re-arms it.
            this.gameObject.SetActive(false);
			_particleHandler.transform.position = this.transform.position;
			_particleHandler.Play ();

            BonusTakenEvent.Invoke();

			_alreadyTouched = true;

            _audioManager.PlayCollectSound();
		}
    }
}
