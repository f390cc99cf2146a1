/*
 * Plays a robot page. Fly starts a flight animation with its sound and every child particle
 * system, Box stops the particles and starts the box animation, and TakeBox plays the second
 * sound. block stops a new Fly or Box while a flight or box state runs, and Update keeps it in
 * step with the animator.
 */
using UnityEngine;
using DG.Tweening;

public class RobotController : BaseSceneController 
{
    private Animator anim;
    private ParticleSystem[] particlesArray;
    /// <summary>
    /// Index 0 is the flight sound and index 1 is the box sound, so the array needs at least two
    /// clips.
    /// </summary>
    public AudioClip[] audioSource;
    private bool block;
    private AudioSource audioControl;

    // Use this for initialization
    void Start ()
    {
        anim = GetComponent<Animator>();
        // Passing true includes inactive children, so systems under hidden objects are collected
        // too.
        particlesArray = GetComponentsInChildren<ParticleSystem>(true);
        audioControl = GetComponent<AudioSource>();
    }

    #region Public Methods
    public override void Update ()
    {
        base.Update();

        // In Fly and boxReverse, block holds until the state passes 0.96. In box it is set every
        // frame with no release, so only boxReverse nearing its end or a tracking event frees it.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Fly"))
        {
            block = true;
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.96f)
            {
                block = false;
            }
        }

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("box"))
        {
            block = true;          
        }

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("boxReverse"))
        {
            block = true;
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.96f)
            {
                block = false;
            }
        }
	}

    #region Trackable Behaviours
    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

        // Tracking found and tracking lost both clear block, so the controls respond after the
        // page returns.
        block = false;
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        block = false;
    }
    #endregion Trackable Behaviours
    #endregion Public Methods

    #region Robot methods
    public void Fly()
    {
        if (!block)
        {
            block = true;
            anim.SetTrigger("fly");

            audioControl.clip = audioSource[0];
            audioControl.Play();

            for (int i = 0; i < particlesArray.Length; i++)
            {
                particlesArray[i].Play();
            }
        }        
    }

    public void Box()
    {
        if (!block)
        {
            for (int i = 0; i < particlesArray.Length; i++)
            {
                particlesArray[i].Stop();
            }
            anim.SetTrigger("box");
            block = true;
        }        
    }

    public void TakeBox()
    {
        audioControl.clip = audioSource[1];
        audioControl.Play();
    }

    public void StopBox()
    {
        for(int i = 0; i < particlesArray.Length; i++)
        {
            particlesArray[i].Stop();
        }
    }
    #endregion // Robot methods
}
