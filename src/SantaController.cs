/*
 * Runs a Santa scene on a tracked target. The first tracking plays a three-second intro before the
 * gesture triggers are accepted. An ice effect on a shared image rises, holds and falls through
 * the shader's _Progress value. Public calls such as magicOn, Boom and Posox drive particles,
 * sounds and the ice, and Update advances the ice while go or goDown is set. Tracking loss pauses
 * all three audio sources and hides the ice image.
 */
using System.Collections;


using CrazyMinnow.SALSA;

using UnityEngine;
using UnityEngine.UI;

public class SantaController : BaseSceneController
{
    public GameObject objHlop;

    public Animator anim;

    public ParticleSystem prtBoom, prtMagic, prtShow;

    public GameObject dedObj;

    public float speed;

    public bool isPlayMagic;

    private bool go, goDown;
    private float progress;
    public AudioSource ambientSource, voiceSource, effectsSource;
    public AudioClip bangSound;
    public SkinnedMeshRenderer meshRender;
    private bool firstStart = true;

    void Start()
    {
        // Starts the shared ice shader at 0 and points the Salsa3D component at voiceSource.
        Singleton<ComponentGetter>.Instance.imgIce.material.SetFloat("_Progress", 0);
        progress = 0;
        GetComponent<Salsa3D>().audioSrc = voiceSource;
    }

    public void PlayBangSound()
    {
        effectsSource.PlayOneShot(bangSound);
    }

    public override void Update()
    {
        base.Update();

        // Outside the idle state all three gesture triggers are cleared, so calls made during
        // another animation are dropped.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("idle"))
        {
            anim.ResetTrigger("hlop");
            anim.ResetTrigger("hi");
            anim.ResetTrigger("posox");
        }

        if (go)
        {
            if (!prtMagic.isPlaying)
            {
                prtMagic.Play();
            }

            // Progress climbs by speed per second: with speed 0.5 it passes 1 after 2 seconds.
            // iceOff then holds the ice for 7 seconds before goDown lowers it at the same rate.
            progress += Time.deltaTime * speed;
            Singleton<ComponentGetter>.Instance.imgIce.material.SetFloat("_Progress", progress);

            if (progress > 1.0f)
            {
                go = false;
                StartCoroutine(iceOff());
            }
        }

        if (goDown)
        {
            progress -= Time.deltaTime * speed;
            Singleton<ComponentGetter>.Instance.imgIce.material.SetFloat("_Progress", progress);

            if (progress < 0.0f)
            {
                goDown = false;
            }
        }
    }

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        anim.enabled = true;
        Singleton<ComponentGetter>.Instance.imgIce.enabled = true;

        if (firstStart)
        {
            dedObj.SetActive(false);
            StartCoroutine(Show());
        }

        Singleton<ComponentGetter>.Instance.sceneLight.enabled = true;
        ambientSource.UnPause();
        voiceSource.UnPause();
        effectsSource.UnPause();
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        anim.enabled = false;

        // Unless the ice is rising, losing the page resets the ice and stops coroutines. This also
        // cancels an unfinished Show, leaving firstStart true, so the intro plays again on the
        // next tracking.
        if (!go)
        {
            Singleton<ComponentGetter>.Instance.imgIce.material.SetFloat("_Progress", 0);
            progress = 0;
            StopAllCoroutines();
        }

        Singleton<ComponentGetter>.Instance.imgIce.enabled = false;

        ambientSource.Pause();
        voiceSource.Pause();
        effectsSource.Pause();
    }

    public void objOn()
    {
        objHlop.SetActive(true);
    }

    public void objOff()
    {
        objHlop.SetActive(false);
    }

    public void Hlop()
    {
        // Gesture calls are ignored until Show has finished and cleared firstStart.
        if (!firstStart)
        {
            anim.SetTrigger("hlop");
        }
    }

    public void Hi()
    {
        if (!firstStart)
        {
            anim.SetTrigger("hi");
        }
    }

    public void Posox()
    {
        if (!firstStart)
        {
            anim.SetTrigger("posox");

            // If the ice is not rising, Posox resets it to 0, shows the image again and cancels
            // any lowering or waiting iceOff.
            if (!go)
            {
                Singleton<ComponentGetter>.Instance.imgIce.material.SetFloat("_Progress", 0);
                Singleton<ComponentGetter>.Instance.imgIce.enabled = true;
                progress = 0;
                goDown = false;
                StopAllCoroutines();
            }
        }
    }

    public void Boom()
    {
        prtBoom.Play();
        PlayBangSound();
    }

    public void magicOn()
    {
        prtMagic.Play();
        effectsSource.Play();
        // Setting go makes Update raise the ice from its current progress.
        go = true;
    }

    public void magicOff()
    {
        prtMagic.Stop();
        effectsSource.Stop();
    }

    IEnumerator iceOff()
    {
        yield return new WaitForSeconds(7.0f);
        goDown = true;
    }

    IEnumerator Show()
    {
        prtShow.Play();
        yield return new WaitForSeconds(3.0f);
        anim.SetTrigger("start");
        dedObj.SetActive(true);
        prtShow.Stop();
        firstStart = false;
    }

    public void SayCongratulation()
    {
        voiceSource.Play();
    }
}
