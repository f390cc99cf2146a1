/*
 * Drives a dinosaur page. Finding the page enables the animator and plays the shared book theme,
 * and losing it freezes the animator and pauses the theme. Public methods set the eat trigger and
 * toggle the tree, the leaf particles and the bush sound.
 */
using UnityEngine;

public class DiplodockController : BaseSceneController
{
    public Animator anim;

    public GameObject treeObj;

    public ParticleSystem leafSystem;

    public AudioSource audioSrcForBush;

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        anim.enabled = true;

        // The shared source is optional and is used only when ComponentGetter provides one.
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
        // Clearing the trigger once eat has begun stops an extra press from replaying it.
        if(anim.GetCurrentAnimatorStateInfo(0).IsName("eat"))
        {
            anim.ResetTrigger("eat");
        }
    }

    public void Eat()
    {
        // Eat requests are ignored unless the dinosaur is idle.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("idle"))
            anim.SetTrigger("eat");
    }

    public void TreeOn()
    {
        treeObj.SetActive(true);
    }

    public void TreeOff()
    {
        treeObj.SetActive(false);
    }

    public void LeafsOn()
    {
        leafSystem.Play();
    }

    public void LeafsOff()
    {
        leafSystem.Stop();
    }

    public void PlayBushSound()
    {
        audioSrcForBush.Play();
    }
}
