/*
 * Plays one of two gesture animations, Circle or Hand, on request. A block flag makes it ignore a
 * second request until Update sees the current gesture state 95% complete, or until tracking is
 * lost.
 */
using UnityEngine;


public class GirlController : BaseSceneController
{
    private Animator anim;

    private bool block;

    void Start()
    {
        // Takes the Animator from this object or its children. Update and both gesture methods use
        // it, so one must be found.
        anim = GetComponentInChildren<Animator>();
    }

    public override void Update()
    {
        base.Update();
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Circle"))
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
            {
                block = false;
            }
        }

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Hand"))
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
            {
                block = false;
            }
        }
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        block = false;
    }

    public override void OnObjectDestroy()
    {
        base.OnObjectDestroy();
    }

    public void Circle()
    {
        if (!block)
        {
            // The trigger names are lowercase while the checked state names are capitalised. Both
            // must match the animator controller.
            anim.SetTrigger("circle");
            block = true;
        }
    }

    public void Hand()
    {
        if (!block)
        {
            anim.SetTrigger("hand");
            block = true;
        }
    }
}
