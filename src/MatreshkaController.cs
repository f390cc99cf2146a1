/*
 * Animates an object on a tracked page that opens and closes. Tracking found enables the animator
 * and plays the sound, and tracking lost disables and pauses them. Open and Close each set one
 * trigger and clear the other. Update, once the "open" or "close" state is current, clears the
 * used triggers and shows only the button for the opposite action.
 */
using UnityEngine;

public class MatreshkaController : BaseSceneController
{
    public Animator anim;
    public GameObject btnOpen;
    public GameObject btnClose;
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

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("open"))
        {
            anim.ResetTrigger("open");
            btnOpen.SetActive(false);
            btnClose.SetActive(true);
        }
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("close"))
        {
            anim.ResetTrigger("close");
            anim.ResetTrigger("open");
            btnOpen.SetActive(true);
            btnClose.SetActive(false);
        }
    }

    public void Open()
    {
        anim.SetTrigger("open");
        anim.ResetTrigger("close");
    }

    public void Close()
    {
        anim.SetTrigger("close");
        anim.ResetTrigger("open");
    }
}
