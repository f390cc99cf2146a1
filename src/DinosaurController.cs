/*
 * Drives a dinosaur's Idle, Walk and Cry animator states and keeps a SplineWalker enabled only
 * while walking. Walk, Idle and Cry set triggers and are ignored while a cry is in progress.
 * Update polls base layer 0 each frame. It clears the cry lock near the end of Cry, resets a
 * trigger once its state is entered, and corrects the walker if a transition leaves it out of
 * step.
 */
using UnityEngine;

public class DinosaurController : BaseSceneController
{
    bool blockCry;
    bool blockIdle;

    public Animator mainAnimator;
    public SplineWalker splineWalker;

    public GameObject btnIdle;
    public GameObject btnWalk;

    private int currentState = -1;

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        splineWalker.enabled = false;
        blockIdle = true;
        blockCry = false;
    }

    void Start()
    {
        splineWalker.enabled = false;

        btnIdle.SetActive(false);
        btnWalk.SetActive(true);
    }

    public override void Update()
    {
        base.Update();

        if (mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("Cry"))
        {
            // Releases the lock once Cry is 95% through, so a new action is accepted just before
            // the clip ends.
            if (mainAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
            {
                blockCry = false;
            }
        }

        if(mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            blockIdle = true;
            // Clears any StartIdle left set, so a stale trigger cannot pull the animator back into
            // Idle later.
            mainAnimator.ResetTrigger("StartIdle");

            if (splineWalker.enabled)
            {
                splineWalker.enabled = false;
            }
        }

        if (mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
        {
            blockIdle = false;
            mainAnimator.ResetTrigger("StartWalk");

            if (!splineWalker.enabled)
            {
                splineWalker.enabled = true;
            }
        }

        if(mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("Cry"))
        {
            if (splineWalker.enabled)
            {
                splineWalker.enabled = false;
            }
        }
    }

    public void Walk()
    {
        if (!blockCry)
        {
            mainAnimator.ResetTrigger("StartIdle");
            // StartIdle is reset first so that a pending idle request cannot override this walk.
            mainAnimator.SetTrigger("StartWalk");
            splineWalker.enabled = true;
            blockIdle = false;
        }
    }

    public void Idle()
    {
        if (!blockCry)
        {
            mainAnimator.ResetTrigger("StartWalk");
            mainAnimator.SetTrigger("StartIdle");
            splineWalker.enabled = false;
            blockIdle = true;
        }
    }

    public void Cry()
    {
        if (!blockCry)
        {
            mainAnimator.SetTrigger("StartCry");
            splineWalker.enabled = false;
            // Every button handler checks this flag, so during a cry, Walk and Idle presses are
            // dropped rather than queued.
            blockCry = true;
        }
    }
}
