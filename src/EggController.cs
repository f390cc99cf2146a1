/*
 * Runs an egg-hatching page whose buttons follow the animator: layer 0 holds the egg states and
 * layer 1 the hatched dinosaur. Go starts hatching from idleEgg, DinoOn swaps the whole egg for
 * the dinosaur and the split shell halves and plays the sound, and Again restores the unhatched
 * objects and sets start to replay.
 */
using UnityEngine;

public class EggController : BaseSceneController
{
    public Animator anim;

    public GameObject dinoObj;
    public GameObject eggObj;
    public GameObject eggObjLeft;
    public GameObject eggObjRight;

    public GameObject btnGo;
    public GameObject btnAgain;

    public GameObject shadObj1;
    public GameObject shadObj2;

    public AudioSource audioSrc;

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        anim.enabled = true;
        if (Singleton<ComponentGetter>.Instance.bookMainThemeSource)
            Singleton<ComponentGetter>.Instance.bookMainThemeSource.Play();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        anim.enabled = false;
        if (Singleton<ComponentGetter>.Instance.bookMainThemeSource)
            Singleton<ComponentGetter>.Instance.bookMainThemeSource.Pause();
    }

    public override void Update()
    {
        base.Update();
        // Once the dinosaur settles in idle or eat on layer 1, Again is offered instead of Go.
        if (anim.GetCurrentAnimatorStateInfo(1).IsName("idle") || anim.GetCurrentAnimatorStateInfo(1).IsName("eat"))
        {
            if (!anim.IsInTransition(1))
            {
                btnAgain.SetActive(true);
                btnGo.SetActive(false);
            }
        }

        // This runs after the layer 1 check, so idleEgg on layer 0 decides the buttons in that
        // frame; it also clears start once the egg is idle again.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("idleEgg"))
        {
            btnAgain.SetActive(false);
            btnGo.SetActive(true);
            anim.SetBool("start", false);
        }
        else if (anim.GetCurrentAnimatorStateInfo(0).IsName("egg"))
        {
            // Clearing go once hatching has begun stops the trigger from firing a second time.
            btnGo.SetActive(false);
            anim.ResetTrigger("go");
        }
    }

    public void Go()
    {
        // Presses are ignored outside idleEgg.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("idleEgg"))
        {
            anim.SetTrigger("go");
            btnGo.SetActive(false);
        }
    }

    public void Again()
    {
        anim.SetBool("start", true);
        dinoObj.SetActive(false);
        eggObj.SetActive(true);
        eggObjLeft.SetActive(false);
        eggObjRight.SetActive(false);
        shadObj1.SetActive(true);
        shadObj2.SetActive(false);
        btnGo.SetActive(true);
        btnAgain.SetActive(false);
    }

    public void DinoOn()
    {
        dinoObj.SetActive(true);
        eggObj.SetActive(false);
        eggObjLeft.SetActive(true);
        eggObjRight.SetActive(true);
        shadObj1.SetActive(false);
        shadObj2.SetActive(true);
        audioSrc.Play();
    }
}
