
/*
 * Runs a ballerina's animation and music only while the target is tracked; Bow and Pir each queue
 * one of two dance triggers.
 */
using UnityEngine;

public class BallerinaController : BaseSceneController
{
    public Animator anim;

    public AudioSource audioSource;

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        anim.enabled = true;
        audioSource.Play();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        anim.enabled = false;
        audioSource.Pause();
    }

    public override void Update()
    {
        base.Update();

        // Once either move is playing, both triggers are cleared, so a call made during the move
        // is not replayed after it.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Bow") || anim.GetCurrentAnimatorStateInfo(0).IsName("Pir"))
        {
            anim.ResetTrigger("bow");
            anim.ResetTrigger("pir");
        }
    }

    public void Bow()
    {
        // Clearing the other trigger leaves only the latest choice pending.
        anim.SetTrigger("bow");
        anim.ResetTrigger("pir");
    }

    public void Pir()
    {
        anim.SetTrigger("pir");
        anim.ResetTrigger("bow");
    }
}
