/*
 * Button and sound helpers for a dinosaur. CrySound plays the assigned clip once on top of any
 * current sound, and IdleOn and WalkOn swap the idle and walk buttons so only the other action is
 * offered.
 */
using UnityEngine;

public class DinoAnomation : MonoBehaviour
{
    public AudioClip audioClip;
    public AudioSource audioSource;

    public GameObject btnIdle;
    public GameObject btnWalk;

    public void CrySound()
    {
            audioSource.PlayOneShot(audioClip);
    }

    public void IdleOn()
    {
        btnIdle.SetActive(false);
        btnWalk.SetActive(true);
    }

    public void WalkOn()
    {
        btnIdle.SetActive(true);
        btnWalk.SetActive(false);
    }
}
