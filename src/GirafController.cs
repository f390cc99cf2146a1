/*
 * Plays a giraffe's dance (with music) or eat animation on button press, one at a time. Dance or
 * Eat sets a block flag that rejects further presses until Update sees the Dance or Eat state 95%
 * done, or until tracking is lost. Ending the dance also stops its music.
 */
using UnityEngine;


public class GirafController : BaseSceneController
{
    private Animator anim;

    private bool block;

    public AudioSource audioSource;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    public override void  OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        // Resets the lock so that a gesture interrupted by losing the target does not leave both
        // buttons ignored.
        block = false;
    }

    public override void OnObjectDestroy()
    {
        base.OnObjectDestroy();
    }

    public void Dance()
    {
        if (!block)
        {
            anim.SetTrigger("dance");
            audioSource.Play();
            block = true;
        }
    }

    public void Eat()
    {
        if (!block)
        {
            anim.SetTrigger("takeWood");
            block = true;
        }
    }

    public override void Update()
    {
        base.Update();
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Eat"))
        {
            // The threshold is 0.95 rather than 1, so the lock clears just before the clip ends.
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
            {
                block = false;
            }
        }

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Dance"))
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
            {
                block = false;
                // The music is tied to the dance, so it stops at the same point the lock is
                // released.
                audioSource.Stop();
            }
        }
    }
}
