// Stand-in for the asset-store ParticlesAttractor script: a particle effect on its object whose particles fly to a target
// (the wheel's won travel cards to the header's counter). Nothing is drawn here: it keeps its target and plays its object's
// particle system.
using UnityEngine;

public class ParticlesAttractor : MonoBehaviour
{
    public Transform particlesAttractor;

    ParticleSystem particles;

    public void Init()
    {
        particles = GetComponent<ParticleSystem>();
    }

    public void playParticle()
    {
        if (particles != null) particles.Play();
    }
}
