/*
 * Plays the "react" animation and a particle burst when a collider tagged Player enters this
 * trigger.
 */
using UnityEngine;

public class GreenHillsReactionScript : MonoBehaviour
{

    private Animator animator;

    private ParticleSystem particles;
    private ParticleSystem.EmissionModule emissionModule;

    //count of particles to emit
    public int emission = 10;

    // Use this for initialization
    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        particles = GetComponentInChildren<ParticleSystem>();
        // The particle system is optional; without one, only the animation plays.
        if (particles != null)
            emissionModule = particles.emission;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            
            // Blends into the react state over 0.1 normalized time.
            animator.CrossFade("react",0.1f);
            if (particles != null)
            {
                //restart emmiting
                emissionModule.enabled = false;
                emissionModule.enabled = true;
                //settting maxPartilce for emit
                particles.maxParticles = emission;
                particles.Emit(emission);
            }
        }
    }
}
