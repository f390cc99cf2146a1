/*
 * Spins the object about local Y at magicParticlesRotation degrees per second, holding X at 270
 * and Z at 0.
 */
using UnityEngine;

public class ParticleRotate : MonoBehaviour {

    public float magicParticlesRotation = 10f;

	void Start () {
	

	}

	void Update () {

        transform.localEulerAngles = new Vector3(270f, transform.localEulerAngles.y + magicParticlesRotation * Time.deltaTime, 0f);

	}
}
