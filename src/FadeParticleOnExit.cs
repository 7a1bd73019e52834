/*
 * Handles particle trigger events by shortening particles that leave or stay outside the trigger
 * volume to a lifetime of fadeDuration, so they expire within that time. The two lists are fields
 * reused on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class FadeParticleOnExit : MonoBehaviour 
{
	public ParticleSystem ps;
    public float fadeDuration;

    List<ParticleSystem.Particle> exit = new List<ParticleSystem.Particle>();  
    List<ParticleSystem.Particle> outside = new List<ParticleSystem.Particle>();  
    void OnParticleTrigger()
    {
        // get
        int numExit = ps.GetTriggerParticles(ParticleSystemTriggerEventType.Exit, exit);        
        int numOutside = ps.GetTriggerParticles(ParticleSystemTriggerEventType.Outside, outside);        

        // iterate
        for (int i = 0; i < numExit; i++)
        {
            ParticleSystem.Particle p = exit[i];
            // Setting both start and remaining lifetime to fadeDuration puts the particle's
            // normalized age back at zero, so over-lifetime curves play across the fade.
            p.startLifetime = fadeDuration;
            p.remainingLifetime = fadeDuration; 
            exit[i] = p;
        }

        bool changedParticles = false;
        for (int i = 0; i < numOutside; i++)
        {
            ParticleSystem.Particle p = outside[i];
            // Outside particles already at fadeDuration are skipped, so they are not reset on
            // every call, and the list is written back only if at least one changed.
            if (p.startLifetime != fadeDuration)
            {
                p.startLifetime = fadeDuration;
                p.remainingLifetime = fadeDuration;

                outside[i] = p;

                changedParticles = true;
            }
        }

        // set
        if (numExit > 0)
		{
			// The particles are struct copies, so edits take effect only once the list is written
			// back to the system.
			ps.SetTriggerParticles(ParticleSystemTriggerEventType.Exit, exit);
		}
    
        if (changedParticles)
        {
            ps.SetTriggerParticles(ParticleSystemTriggerEventType.Outside, outside);
        }
    }
}
