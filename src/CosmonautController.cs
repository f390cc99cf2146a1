/*
 * Drives a tracked scene's animated character and its two sounds. Tracking found turns on the
 * animator, resumes audioSource and starts audioBack, and tracking lost reverses each step. Jump
 * and Hero each set one trigger and clear the other. Update clears both triggers once the Jump or
 * Hero state is reached, so a stale trigger cannot fire again.
 */
using UnityEngine;

public class CosmonautController : BaseSceneController
{
    public Animator anim;
    public GameObject btnJump;
    public GameObject btnHero;
    public AudioSource audioSource;
    public AudioSource audioBack;

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        anim.enabled = true;
        // Only resumes a source that tracking loss paused mid-play; starting the sound is left to
        // SoundOn.
        audioSource.UnPause();
        audioBack.Play();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        anim.enabled = false;
        if (audioSource.isPlaying)
        {
            audioSource.Pause();
        }
        audioBack.Stop();
    }

    public override void Update()
    {
        base.Update();

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Jump") || anim.GetCurrentAnimatorStateInfo(0).IsName("Hero"))
        {
            anim.ResetTrigger("jump");
            anim.ResetTrigger("stand");
        }
    }

    public void Jump()
    {
        anim.SetTrigger("jump");
        anim.ResetTrigger("stand");
    }

    public void Hero()
    {
        anim.SetTrigger("stand");
        anim.ResetTrigger("jump");
    }

    public void SpeedUp()
    {
        anim.SetFloat("speed", 3);
    }

    public void SpeedDown()
    {
        anim.SetFloat("speed", 1);
    }

    public void SoundOn()
    {
        audioSource.Play();
    }
}
