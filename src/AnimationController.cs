/*
 * Switches two effects on and off: onFly and offFly show or hide every wind particle object
 * together, and onMagic and offMagic start or stop the star's particle system.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour
{
    public GameObject[] particleWind;
    public GameObject particleStar;

    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
	
    }

    public void onFly()
    {
        for (int i = 0; i < particleWind.Length; i++)
        {
            particleWind[i].SetActive(true);
        }
    }

    public void offFly()
    {
        for (int i = 0; i < particleWind.Length; i++)
        {
            particleWind[i].SetActive(false);
        }
    }

    public void onMagic()
    {
        // The ParticleSystem is looked up on each call, so particleStar must carry one.
        particleStar.GetComponent<ParticleSystem>().Play();
    }

    public void offMagic()
    {
        particleStar.GetComponent<ParticleSystem>().Stop();
    }
}
