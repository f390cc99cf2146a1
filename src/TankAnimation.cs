/*
 * Boom plays each particle system on the object or its children, inactive ones included; Start and
 * Update are empty.
 */
using UnityEngine;

public class TankAnimation : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    public void Boom()
    {
        ParticleSystem[] particlesArray = GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < particlesArray.Length; i++)
        {
            particlesArray[i].Play();
        }
    }
}
