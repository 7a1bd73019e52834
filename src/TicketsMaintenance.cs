/*
 * When a collider named "Ecrou" enters its trigger, it plays the collect sound if an audio manager
 * exists and adds a ticket. It then hides itself and replays the shared particle object at its
 * position.
 */
using UnityEngine;

public class TicketsMaintenance : MonoBehaviour {
    [SerializeField]
    private GameObject prefabParticle;

    [FMODUnity.EventRef]
    public string collectSound;

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.name == "Ecrou")
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot(collectSound);
            }

            MaintenanceGameMaster.AddTicket();
            gameObject.SetActive(false);

            prefabParticle.transform.position = transform.position;
            prefabParticle.GetComponent<TicketMaintenanceParticleHandler>().Play();
        }
    }
}
