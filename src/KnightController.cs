/*
 * Runs a tracked scene with an animated character and a voice. Tracking found enables the animator
 * and plays audioSource, and tracking lost disables the animator. Def and Max each set their own
 * trigger and clear the other. Update clears both triggers once the "defence" or "max" state is
 * active, so neither can fire a second time. OnArrow, OffArrow and ArrowSoundOn show or hide
 * arrowObj and play arrowSource.
 */
using UnityEngine;

public class KnightController : BaseSceneController
{
    public Animator anim;
    public AudioSource audioSource;
    public GameObject arrowObj;
    public AudioSource arrowSource;

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        anim.enabled = true;
        audioSource.Play();
    }

    /// <summary>
    /// The voice is paused rather than stopped, so tracking found calls Play, which goes on with the
    /// clip where it was.
    /// </summary>
    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        anim.enabled = false;
        audioSource.Pause();
    }

    public override void Update()
    {
        base.Update();

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("defence") || anim.GetCurrentAnimatorStateInfo(0).IsName("max"))
        {
            anim.ResetTrigger("def");
            anim.ResetTrigger("max");
        }
    }

    public void Def()
    {
        anim.SetTrigger("def");
        anim.ResetTrigger("max");
    }

    public void Max()
    {
        anim.SetTrigger("max");
        anim.ResetTrigger("def");
    }

    public void OnArrow()
    {
        arrowObj.SetActive(true);
    }

    public void OffArrow()
    {
        arrowObj.SetActive(false);
    }

    public void ArrowSoundOn()
    {
        arrowSource.Play();
    }
}
