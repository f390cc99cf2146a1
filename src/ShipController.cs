/*
 * Controls a ship page. Toot and Jump play clips from audioSource on this object, Jump alternates
 * between two dolphin triggers, and the splash methods start and stop the particle systems on the
 * first two splash objects. Losing tracking hides every dolphin object.
 */
using UnityEngine;

public class ShipController : BaseSceneController 
{
    public AudioClip[] audioSource;
    private AudioSource audioControl;
    private Animator anim;
    public GameObject[] splash;
    public GameObject[] dolphinsArray;
    private int currentDolphinJump;

    // Use this for initialization
    void Start ()
    {
        audioControl = GetComponent<AudioSource>();
        anim = GetComponent<Animator>();
    }
	
    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();

    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();

        for (int i = 0; i < dolphinsArray.Length; i++)
        {
            dolphinsArray[i].SetActive(false);
        }
    }

    #region Public Methods
    public void Toot()
    {
        audioControl.clip = audioSource[0];
        audioControl.Play();
    }

    public void Jump()
    {
        // currentDolphinJump cycles 0, 1, 0: the first call fires "jump", the second "jump1", and
        // the third "jump" again. The jump sound plays in both cases.
        switch (currentDolphinJump)
        {
            case 0:
                anim.SetTrigger("jump");
                break;
            case 1:
                anim.SetTrigger("jump1");
                break;
        }
        audioControl.clip = audioSource[1];
        audioControl.Play();

        currentDolphinJump++;
        if (currentDolphinJump > 1) currentDolphinJump = 0;
    }

    public void SplashOn()
    {
        // splash[0] and splash[1] each need a ParticleSystem component.
        splash[0].GetComponent<ParticleSystem>().Play();
    }

    public void SplashOff()
    {
        splash[0].GetComponent<ParticleSystem>().Stop();
    }

    public void Splash1On()
    {
        splash[1].GetComponent<ParticleSystem>().Play();
    }

    public void Splash1Off()
    {
        splash[1].GetComponent<ParticleSystem>().Stop();
    }
    #endregion Public Methods
}
