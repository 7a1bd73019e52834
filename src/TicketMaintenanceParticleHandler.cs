/*
 * Starts the particle system on the same object when Play is called.
 */
using System.Collections;
using UnityEngine;

public class TicketMaintenanceParticleHandler : MonoBehaviour
{
    public void Play()
    {
        GetComponent<ParticleSystem>().Play();
    }

    private IEnumerator Destroy()
    {
        yield return new WaitForSeconds(1.0f);
        Destroy(gameObject);
    }
}
